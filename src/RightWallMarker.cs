/*
 * Marks a vertical line at the object's x plus offset, exposed through the shared instance as X
 * and drawn red in the editor.
 */
using UnityEngine;

public class RightWallMarker : Singleton<RightWallMarker>
{
    public float offset;

    [HideInInspector]
    public float X
    {
        get
        {
            // With the object at x=5 and offset 2, X returns 7; y and z are ignored.
            return this.transform.position.x + this.offset;
        }
    }

    private void OnDrawGizmos()
    {
        Vector3 pointA = this.transform.position;
        pointA.y -= 1000;
        pointA.x += this.offset;

        Vector3 pointB = this.transform.position;
        pointB.y += 1000;
        pointB.x += this.offset;


        Gizmos.color = Color.red;
        Gizmos.DrawLine(pointA, pointB);
    }

}
