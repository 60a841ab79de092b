using UnityEngine;

/// <summary>
/// Auto fit the transform based on the width or height
/// </summary>
public class AutoFitCameraArea : RectangleArea
{
    public enum AutoFitType
    {
        None,
        FitWidth,
        FitHeight
    }

    public AutoFitType type;

    public tk2dCamera baseCamera;

    public float margin;

    /// <summary>
    /// Hides Area.Awake, so this area is never added to the registry and GetArea cannot find it.
    /// </summary>
    void Awake()
    {
        AutoFit();
    }

    /// <summary>
    /// Runs in Awake, so the camera extents must already be valid; repositions along one axis and
    /// sets that dimension to the screen size less margins.
    /// </summary>
    void AutoFit()
    {
        Transform baseTransform = transform;
        Rect screenExtend = baseCamera.ScreenExtents;

        //Stretch it to fit the screen width
        if (type == AutoFitType.FitWidth)
        {
            float newWidth = screenExtend.width;
			
			baseTransform.position = new Vector3(screenExtend.center.x, baseTransform.position.y, baseTransform.position.z);

            //Subtract the margin on both sides
            width = newWidth - (2 * margin);
        }
        else if (type == AutoFitType.FitHeight)
        {
            float newHeight = screenExtend.height;
            baseTransform.position = new Vector3(baseTransform.position.x, screenExtend.center.y, baseTransform.position.z);

            //Subtract the margin on both sides
            height = newHeight - (2 * margin);
        }
    }
}
