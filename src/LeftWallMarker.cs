// The left wall's x for spawn clamping, the mirror of RightWallMarker.

public class LeftWallMarker : Singleton<LeftWallMarker>
{
	public float offset;

	public float X
	{
		get
		{
			return this.transform.position.x - this.offset;
		}
	}
}
