/*
 * Spins a flower part endlessly from a random starting angle and keeps a reusable grow-and-shrink
 * attack tween for its owner to replay.
 */
using DG.Tweening;
using DOTweenExtension;
using UnityEngine;

public class BossObstacleParts : MonoBehaviour
{
    public Transform targetTransform;

    public float rotateSpeedMin;
    public float rotateSpeedMax;

    private Tween attackTween;
    private Vector3 startingScale;

    private void Start()
    {
        targetTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));

        // Each 1 second loop adds a random rotation between the min and max, so these values are
        // degrees per second.
        targetTransform
            .DOLocalRotate(new Vector3(0, 0, Random.Range(rotateSpeedMin, rotateSpeedMax)), 1f, RotateMode.FastBeyond360).SetRelative(true).SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Incremental);

        startingScale = targetTransform.localScale;
        
        // Turning auto-kill off keeps this 0.8 second pulse to 1.5x scale alive so it can be
        // restarted.
        attackTween = DOTween.Sequence()
            .Append(targetTransform.DOScale(startingScale * 1.5f, 0.2f).SetEase(Ease.InOutElastic))
            .Append(targetTransform.DOScale(startingScale, 0.6f).SetEase(Ease.Linear))
            .SetAutoKill(false);
    }

    public void PlayAttackAnimation()
    {
        if (attackTween != null)
            attackTween.Restart(true);
    }

    public Tween GetAttackAnimation()
    {
        attackTween.Rewind(true);
        return attackTween;
    }
}
