/*
 * Defines a circular area in one 2D plane of world space, chosen by view, for picking random
 * points and testing membership. The radius is used as is, with no transform scale applied.
 */
using UnityEngine;

public class CircleArea : Area
{
    public View2D view;
    public float radius = 1f;

    public override Vector3 GetRandomPosition()
    {
        // insideUnitCircle gives a point within distance 1 of the origin, so the offset is at most
        // radius from the centre.
        Vector2 random = Random.insideUnitCircle * radius;
        return this.transform.position + random.ToVector3(view);
    }

    public override bool IsPointInsideArea(Vector3 point)
    {
        Vector3 areaPosition = this.transform.position;
		
        // A point must lie on the circle's plane, within 1e-06 on the axis that view leaves out,
        // or it is rejected before any distance check.
        if (view == View2D.XY && !(Mathf.Abs(areaPosition.z - point.z) < 1e-06f))
        {
            return false;
        }

        if (view == View2D.XZ && !(Mathf.Abs(areaPosition.y - point.y) < 1e-06f))
        {
            return false;
        }

        if (view == View2D.YZ && !(Mathf.Abs(areaPosition.x - point.x) < 1e-06f))
        {
            return false;
        }

        Vector2 point2D = point.ToVector2(view);
        Vector2 center2D = areaPosition.ToVector2(view);
       
        // Compares squared distances so no square root is needed, and a point on the rim counts as
        // inside. For example, with radius 2 and offset (1, 1), 1 + 1 = 2 <= 4, so the point is
        // inside.
        return (point2D.x - center2D.x) * (point2D.x - center2D.x) + (point2D.y - center2D.y) * (point2D.y - center2D.y) <= radius * radius;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        GizmosEx.DrawWireCircle(this.transform.position, this.radius, MathUtils.View2DToVector3Normal(view));
    }
}
