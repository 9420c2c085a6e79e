/// <summary>
/// The phases of a touch that the handlers filter on and compare against.
/// </summary>
public enum MTouchState
{
	Press,
	Hold,
	Release,
	Touch
}
