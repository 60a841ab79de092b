using DG.Tweening;
using UnityEngine;

/// <summary>
/// The monster's tongue on the loading and introduction screens. At rest it is drawn in (no
/// height); an attack shoots it out, holds it a moment and pulls it back.
/// </summary>
public class Tongue : MonoBehaviour
{
    /// <summary>The tongue, pivoted at the monster's mouth so scaling its height extends it.</summary>
    public Transform tongueTransform;
    public tk2dSpriteAnimator tipAnimator;
    public string tipAttackClipName = "tongue_attack";

    public float extendedScaleY = 1f;
    public float extendDuration = 0.2f;
    public float holdDuration = 0.15f;
    public float retractDuration = 0.35f;

    private Sequence attackSequence;

    private void Awake()
    {
        if (tongueTransform == null)
        {
            tongueTransform = transform;
        }
        SetScaleY(0f);
    }

    /// <summary>
    /// Shoots the tongue out and back. An attack still running is cut off and restarted from the
    /// drawn-in state.
    /// </summary>
    public void StartTongueAttack()
    {
        if (tongueTransform == null)
        {
            tongueTransform = transform;
        }

        if (attackSequence != null)
        {
            attackSequence.Kill();
        }

        SetScaleY(0f);

        if (tipAnimator != null && !string.IsNullOrEmpty(tipAttackClipName))
        {
            tipAnimator.Play(tipAttackClipName);
        }

        Vector3 scale = tongueTransform.localScale;
        attackSequence = DOTween.Sequence();
        attackSequence
            .Append(tongueTransform.DOScale(new Vector3(scale.x, extendedScaleY, scale.z), extendDuration).SetEase(Ease.OutQuad))
            .AppendInterval(holdDuration)
            .Append(tongueTransform.DOScale(new Vector3(scale.x, 0f, scale.z), retractDuration).SetEase(Ease.InQuad))
            .OnComplete(() =>
            {
                attackSequence = null;
            });
    }

    private void SetScaleY(float y)
    {
        Vector3 scale = tongueTransform.localScale;
        tongueTransform.localScale = new Vector3(scale.x, y, scale.z);
    }
}
