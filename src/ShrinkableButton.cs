using DG.Tweening;
using UnityEngine;

/// <summary>
/// Tab button that shrinks while not selected and grows back when chosen. Disabling the component
/// (enabled = false) makes it ignore taps.
/// </summary>
public class ShrinkableButton : SpriteButton
{
    public Transform scaleTransform;
    public tk2dTextMesh label;
    public Color selectedColor = Color.white;
    public Color unselectedColor = Color.gray;
    public float shrinkScale = 0.85f;
    public float duration = 0.15f;

    private Transform Target { get { return scaleTransform != null ? scaleTransform : transform; } }

    protected override void UIItemClickHandler(tk2dUIItem item)
    {
        if (!enabled)
        {
            return;
        }
        base.UIItemClickHandler(item);
    }

    public void Shrink()
    {
        Target.DOKill();
        Target.DOScale(new Vector3(shrinkScale, shrinkScale, 1f), duration);
    }

    public void GrowBack()
    {
        Target.DOKill();
        Target.DOScale(Vector3.one, duration);
    }

    public void SetLabelColor(Color color)
    {
        if (label != null)
        {
            label.color = color;
            label.Commit();
        }
    }
}
