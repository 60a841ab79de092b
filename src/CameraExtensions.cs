/*
 * Measures the world-space area a camera shows by mapping the viewport corners (0,0) and (1,1) at
 * depth 0 to world points and subtracting them.
 */
using UnityEngine;

public static class CameraExtensions  {

    public static Vector2 GetViewportSize(this Camera camera) {
        // Unity's viewport origin is the bottom-left, so topLeft actually holds the lower-left
        // corner. Depth 0 gives a useful size for an orthographic camera. With a perspective
        // camera, both corners land at the camera position and the size is zero.
        Vector3 topLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 bottomRight = camera.ViewportToWorldPoint(new Vector3(1, 1, 0));
        float cameraWidth = bottomRight.x - topLeft.x;
        float cameraHeight = bottomRight.y - topLeft.y;

        return new Vector2(cameraWidth, cameraHeight);
    }

    public static Rect GetViewportRect2D(this Camera camera) {
        Vector3 topLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 bottomRight = camera.ViewportToWorldPoint(new Vector3(1, 1, 0));
        float cameraWidth = bottomRight.x - topLeft.x;
        float cameraHeight = bottomRight.y - topLeft.y;

        // The Rect starts at the lower-left world corner and grows upward along y.
        return new Rect(topLeft.x, topLeft.y, cameraWidth, cameraHeight);
    }
}
