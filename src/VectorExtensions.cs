/*
 * Converts between 3D vectors and 2D vectors on the plane a View2D value selects. One component is
 * dropped going down, and zero is written back into that axis going up.
 */
using UnityEngine;

public static class VectorExtensions  {

    public static Vector2 ToVector2(this Vector3 vector3, View2D view) {
        Vector2 vector2 = Vector2.zero;
        // Any View2D value other than XY, XZ or YZ falls through and returns the zero vector.
        if (view == View2D.XY) {
            vector2 = new Vector2(vector3.x, vector3.y);
        } else if (view == View2D.XZ) {
            vector2 = new Vector2(vector3.x, vector3.z);
        } else if (view == View2D.YZ) {
            vector2 = new Vector2(vector3.y, vector3.z);
        }
        return vector2;
    }

    public static Vector3 ToVector3(this Vector2 vector2, View2D view) {
        Vector3 vector3 = Vector3.zero;
        if (view == View2D.XY) {
            vector3 = new Vector3(vector2.x, vector2.y, 0f);
        } else if (view == View2D.XZ) {
            // A round trip loses the dropped axis: (1,2,3) with XZ becomes (1,3) and then (1,0,3).
            vector3 = new Vector3(vector2.x, 0f, vector2.y);
        } else if (view == View2D.YZ) {
            vector3 = new Vector3(0f, vector2.x, vector2.y);
        }
        return vector3;
    }
}
