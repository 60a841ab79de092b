using DG.Tweening;
using UnityEngine;

/// <summary>
/// A button pressed by sliding its knob: press, drag the knob along x up to slideDistance, and
/// release. Released fully slid (SlideValue reaches launchThreshold) it clicks like a SpriteButton;
/// otherwise, and after a click, the knob slides back. A plain tap does nothing.
/// </summary>
public class SlideButton : SpriteButton
{
    public Transform knob;
    public float slideDistance = 400f;
    [Range(0f, 1f)]
    public float launchThreshold = 1f;
    public float returnDuration = 0.3f;
    public Camera inputCamera;

    private bool isDragging;
    private float pressPointerX;
    private float knobStartX;
    private float slideValue;

    /// <summary>How far the knob is slid, 0 (rest) to 1 (slideDistance).</summary>
    public float SlideValue { get { return slideValue; } }

    protected override void Awake()
    {
        base.Awake();
        if (knob == null)
        {
            knob = transform;
        }
        knobStartX = knob.localPosition.x;
        GetUIItem().OnDown += UIItemDownHandler;
        GetUIItem().OnRelease += UiItemReleaseHandler;
    }

    protected virtual void Update()
    {
        if (isDragging)
        {
            UIItemDragHandler();
        }
    }

    /// <summary>A tap alone never clicks; only a full slide does.</summary>
    protected override void UIItemClickHandler(tk2dUIItem uiItem)
    {
    }

    protected virtual void UIItemDownHandler()
    {
        knob.DOKill();
        isDragging = true;
        pressPointerX = PointerX() - (knob.localPosition.x - knobStartX);
    }

    /// <summary>Follows the pointer along x, clamped between rest and slideDistance.</summary>
    protected virtual void UIItemDragHandler()
    {
        float offset = Mathf.Clamp(PointerX() - pressPointerX, 0f, slideDistance);
        SetSlideValue(slideDistance > 0f ? offset / slideDistance : 1f);
    }

    protected virtual void UiItemReleaseHandler()
    {
        if (!isDragging)
        {
            return;
        }
        isDragging = false;
        if (slideValue >= launchThreshold)
        {
            if (isEnabled)
            {
                TriggerClick();
                PlayClickAudio();
            }
            else
            {
                PlayDisabledAudio();
            }
        }
        // The knob returns, with SlideValue following it down to 0.
        DOTween.To(() => slideValue, SetSlideValue, 0f, returnDuration * slideValue).SetTarget(knob).SetEase(Ease.OutQuad);
    }

    protected void SetSlideValue(float value)
    {
        slideValue = Mathf.Clamp01(value);
        knob.SetLocalPositionX(knobStartX + slideValue * slideDistance);
    }

    private float PointerX()
    {
        Camera cam = inputCamera != null ? inputCamera : Camera.main;
        Vector3 screen = Input.mousePosition;
        if (cam == null)
        {
            return screen.x;
        }
        Vector3 world = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
        Transform parent = knob.parent;
        return parent != null ? parent.InverseTransformPoint(world).x : world.x;
    }
}
