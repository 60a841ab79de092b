using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// Integer power by squaring, e.g. IntPow(2, 3) = 8. Overflow wraps like int arithmetic.
    /// </summary>
    public static int IntPow(int baseValue, uint exponent)
    {
        int result = 1;
        while (exponent > 0)
        {
            if ((exponent & 1) != 0)
            {
                result *= baseValue;
            }
            baseValue *= baseValue;
            exponent >>= 1;
        }
        return result;
    }

    /// <summary>
    /// The normal of the plane the view lies in: XY faces along z, XZ along y, YZ along x.
    /// </summary>
    public static Vector3 View2DToVector3Normal(View2D view)
    {
        switch (view)
        {
            case View2D.XZ:
                return Vector3.up;
            case View2D.YZ:
                return Vector3.right;
            default:
                return Vector3.forward;
        }
    }

    /// <summary>
    /// The point at height y on the line through origin along direction. A direction with no y
    /// part never reaches y, so the origin's x and z are kept.
    /// </summary>
    public static Vector3 CalculateLinearPositionAtY(Vector3 origin, Vector3 direction, float y)
    {
        if (Mathf.Abs(direction.y) < 1e-6f)
        {
            return new Vector3(origin.x, y, origin.z);
        }
        float t = (y - origin.y) / direction.y;
        return new Vector3(origin.x + direction.x * t, y, origin.z + direction.z * t);
    }
}
