/*
 * Computes the world-unit height and width visible to an orthographic camera; the MonoBehaviour
 * class is empty.
 */
using UnityEngine;

public class CoopAttackUtil : MonoBehaviour
{
       

}
public class TileSystem {
    private float height;
    private float width;

    public void Init(Camera camera)
    {
        // Perspective cameras leave both fields unchanged, which is zero if they were never set.
        if (camera.orthographic)
        {
            // orthographicSize is half the view height, so size 5 gives height 10; with aspect
            // 1.6, width is 16.
            height = camera.orthographicSize * 2;
            width = height * camera.aspect;
        }
    }
}
