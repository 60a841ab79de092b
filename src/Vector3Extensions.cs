using UnityEngine;

public static class Vector3Extensions
{
    /// <summary>
    /// Distance between two points seen on the XY plane: depth (z) is ignored.
    /// </summary>
    public static float CalculateXYDistance(this Vector3 from, Vector3 to)
    {
        float dx = to.x - from.x;
        float dy = to.y - from.y;
        return Mathf.Sqrt(dx * dx + dy * dy);
    }
}
