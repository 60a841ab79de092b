/*
 * Raises the object by verticalDistance, then moves it back down over speed seconds, with a cubic
 * ease-in when isEasing is set. On landing it fires the trigger event and shakes the camera. The
 * sprite then narrows from 280 to 80 wide while fading out, and the object switches itself off one
 * second later.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class QueenUnlockEffect : VisualEffect
{
    public tk2dSlicedSprite sprite;
    public float verticalDistance;
    public float speed;
    public bool isEasing;

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        // With a resting y of 0 and verticalDistance 200, the drop starts at 200, and the relative
        // move lands it back at 0.
        transform.SetLocalPositionY(transform.localPosition.y + verticalDistance);
        
        sprite.SetDimensionX(280f);
        sprite.SetAlpha(1f);

        gameObject.SetActive(true);

        DOTween.Sequence()
               .Append(transform.DOLocalMoveY(-verticalDistance, speed).SetEase(isEasing ? Ease.InCubic : Ease.Linear).SetRelative())
               .AppendCallback(() =>
                               {
                                   InvokeTriggerEvent();

                                   MonoSingleton<GameManager>.Instance.ShakeCamera(0.2f, 15, 20, 40, 2);
                               })
               .Append(DOTween.To(() => sprite.dimensions.x,
                                  x => sprite.dimensions = new Vector2(x, sprite.dimensions.y),
                                  80f,
                                  0.3f))
               .Join(sprite.DOToAlpha(0f, 0.3f))
               .AppendInterval(1f)
               .AppendCallback(() =>
                               {
                                   gameObject.SetActive(false);
                               });
    }
}
