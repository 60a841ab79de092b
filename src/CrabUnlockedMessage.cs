/*
 * Shows a banner: the background fades to 0.4 alpha over 0.2 s, the message slides from x 2500 to
 * x -2500 over 3 s on the given curve, the background fades out, and the object deactivates after
 * 3.4 s in all.
 */
using DG.Tweening;
using UnityEngine;

public class CrabUnlockedMessage : MonoBehaviour {
    // object reference
    public tk2dTextMesh messageText;
    public tk2dBaseSprite background;
    public Transform messageTransform;
    public tk2dBaseSprite crabSprite;
    public AnimationCurve easingCurve;

    public void Show(string message, tk2dSpriteData crab) {
        messageText.SetText(message);

        crabSprite.SetSprite(crab);

        background.SetAlpha(0f);
        messageTransform.SetPositionX(2500f);

        gameObject.SetActive(true);

        var sequence = DOTween.Sequence();

        sequence.Append(background.DOToAlpha(0.4f, 0.2f))
            .Append(messageTransform.DOMoveX(-2500f, 3f).SetEase(easingCurve))
            .Append(background.DOToAlpha(0f, 0.2f))
            .OnComplete(() => gameObject.SetActive(false));

    }
}
