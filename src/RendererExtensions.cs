/*
 * Tests whether a renderer lies in a camera's view and rescales a renderer to fill the camera's
 * visible world area. Also sets a sprite's alpha.
 */
using UnityEngine;

public static class RendererExtensions  {

    /// <summary>
    /// Selects which axes FitToCamera rescales. With None, nothing changes.
    /// </summary>
    public enum CameraFitMode {
        None,
        StretchHorizontal,
        StretchVertical,
        StretchBoth,
    }

    public static bool IsVisibleFrom(this Renderer renderer, Camera camera) {
        // The layer must be in the culling mask (layer 8 tests bit 256) and the camera active and
        // enabled. Only then is the bounding box tested against the frustum planes. Occlusion is
        // not considered.
        if ((camera.cullingMask & (1 << renderer.gameObject.layer)) != 0
                && camera.gameObject.activeInHierarchy
                && camera.enabled) {
            var planes = GeometryUtility.CalculateFrustumPlanes(camera);
            return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
        } else {
            return false;
        }
    }

    public static void FitToCamera(this Renderer renderer,
                                   Camera camera,
                                   CameraFitMode fitMode = CameraFitMode.StretchBoth) {
        // The camera area comes from mapping viewport corners at depth 0, which yields a non-zero
        // size only for an orthographic camera.
        Vector3 topLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 bottomRight = camera.ViewportToWorldPoint(new Vector3(1, 1, 0));
        float cameraWidth = bottomRight.x - topLeft.x;
        float cameraHeight = bottomRight.y - topLeft.y;

        var bounds = renderer.bounds;

        float rendererWidth = bounds.size.x;
        float rendererHeight = bounds.size.y;

        var transform = renderer.transform;
        var localScale = transform.localScale;
        
        switch (fitMode) {
            case CameraFitMode.None:
                break;
            case CameraFitMode.StretchBoth:
                // The factor is camera size over current world size, applied to the current scale.
                // A camera 10 wide, a renderer 2 wide and scale x 1 give 5. A zero renderer size
                // produces infinity or NaN instead of an exception.
                transform.localScale = new Vector3(cameraWidth / rendererWidth * localScale.x,
                                                   cameraHeight / rendererHeight * localScale.y,
                                                   localScale.z);
                break;
            case CameraFitMode.StretchHorizontal:
                transform.localScale = new Vector3(cameraWidth / rendererWidth * localScale.x,
                                                   localScale.y,
                                                   localScale.z);
                break;
            case CameraFitMode.StretchVertical:
                transform.localScale = new Vector3(localScale.x,
                                                   cameraHeight / rendererHeight * localScale.y,
                                                   localScale.z);
                break;
            default:
                break;
        }
    }

    public static void SetAlpha(this SpriteRenderer renderer, float alpha) {
        // Color is a struct, so it is copied, changed and written back. Changing renderer.color.a
        // directly would not compile.
        var color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }

}
