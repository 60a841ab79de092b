/*
 * Draws wire circles and cylinders as gizmo line segments around an arbitrary normal. It forwards
 * its colour to Gizmos.color, so it must run where Gizmos drawing is allowed.
 */
using UnityEngine;

public static class GizmosEx
{
    /// <summary>
    /// Passes straight through to Gizmos.color, so setting it affects every later Gizmos call too.
    /// </summary>
    public static Color color
    {
        get { return Gizmos.color; }
        set { Gizmos.color = value; }
    }

    public static void DrawWireCircle(Vector3 center, float radius, Vector3 normal)
    {
        // Fifty segments give 7.2 degrees per step.
        int segments = 50;
        float step_angle = 360f / segments;
        Vector3 perpendicularVector = Vector3.Cross(Vector3.forward, normal).normalized * radius;
        // The cross product is zero when the normal is parallel to forward, so up is used as the
        // fallback reference. The radius vector is normalised before scaling, so its length is the
        // radius whatever the normal's length.
        if (perpendicularVector.sqrMagnitude == 0)
        {
            perpendicularVector = Vector3.Cross(Vector3.up, normal).normalized * radius;
        }
        Vector3 pos_prev, pos;

        // Each segment's end points are rotated copies of the radius vector. The last segment ends
        // at 360 degrees, which closes the circle onto the first point.
        for (var i = 0; i < segments; i++)
        {
            pos_prev = center + Quaternion.AngleAxis(step_angle * i, normal) * perpendicularVector;
            pos = center + Quaternion.AngleAxis(step_angle * (i + 1), normal) * perpendicularVector;
            Gizmos.DrawLine(pos_prev, pos);
        }
    }

    /// <summary>
    /// The normal is normalised first, so the two end circles sit exactly height/2 along the axis
    /// on either side of center.
    /// </summary>
    public static void DrawWireCylinder(Vector3 center, float radius, float height, Vector3 normal)
    {
        normal.Normalize();
        DrawWireCircle(center + normal * height / 2f, radius, normal);
        DrawWireCircle(center - normal * height / 2f, radius, normal);

        int vectors = 8;
        float step_angle = 360f / vectors;
        Vector3 perpendicularVector = Vector3.Cross(Vector3.forward, normal).normalized * radius;
        if (perpendicularVector.sqrMagnitude == 0)
        {
            // This branch runs only when the unit normal lies along forward, so its cross with up
            // already has unit length.
            perpendicularVector = Vector3.Cross(Vector3.up, normal) * radius;
        }
        Vector3 pos_top, pos_bottom;
        // Eight side lines, 45 degrees apart, join matching points on the top and bottom rims.
        for (var i = 0; i < vectors; i++)
        {
            pos_top = center + normal * height / 2f + Quaternion.AngleAxis(step_angle * i, normal) * perpendicularVector;
            pos_bottom = center - normal * height / 2f + Quaternion.AngleAxis(step_angle * i, normal) * perpendicularVector;
            Gizmos.DrawLine(pos_top, pos_bottom);
        }
    }
}
