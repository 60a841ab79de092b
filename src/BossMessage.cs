/*
 * Plays a boss banner: the background fades in, the sprite slides in from the right, holds 1s,
 * slides out left, the background fades out, and the object deactivates.
 */
using UnityEngine;
using DG.Tweening;

public class BossMessage : MonoBehaviour {
    public tk2dBaseSprite background;
    public Transform bossMessageSpriteTransform;

    public void Show() {
        // Ends any earlier run of this banner, tagged by SetId(this), before restarting it.
        DOTween.Complete(this, false);

        background.SetAlpha(0);
        bossMessageSpriteTransform.SetPositionX(1500f);

        gameObject.SetActive(true);
        DOTween.Sequence()
            .Append(background.DOToAlpha(0.4f, 0.2f))
            .Append(bossMessageSpriteTransform.DOMoveX(0, 0.4f).SetEase(Ease.InCubic))
            .AppendInterval(1f)
            .Append(bossMessageSpriteTransform.DOMoveX(-1500f, 0.4f).SetEase(Ease.OutCubic))
            .Append(background.DOToAlpha(0f, 0.2f))
            .OnComplete(() => gameObject.SetActive(false))
        .SetId(this);
    }
}
