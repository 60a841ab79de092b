/*
 * Drops the object from local y 1750 to -75 in 0.3s. On landing it fires the trigger, enables the
 * particles and shakes the camera. It then narrows the sprite from 280 to 80 wide while fading it
 * out over 0.3s, and deactivates the object 1s later.
 */
using UnityEngine;
using UnityEngine.Serialization;
using DG.Tweening;

public class RefreshSkillEffect : VisualEffect
{
    public tk2dSlicedSprite sprite;
    /// <summary>
    /// Keeps references that were saved under the previous field name in scenes and prefabs.
    /// </summary>
    [FormerlySerializedAs("particleSystem")]
    public GameObject effectsParticleSystem;

    public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        transform.SetLocalPositionY(1750f);
        // The width and alpha are restored on every play, because the previous play left the
        // sprite narrowed and transparent.
        sprite.dimensions = new Vector2(280f, sprite.dimensions.y);
        sprite.SetAlpha(1f);

        gameObject.SetActive(true);

        DOTween.Sequence()
            .Append(
                transform.DOLocalMoveY(-75f, 0.3f)
            )
            .AppendCallback(delegate()
            {
                InvokeTriggerEvent();
                effectsParticleSystem.SetActive(true);
                MonoSingleton<GameManager>.Instance.ShakeCamera(0.2f, 15f, 20, 40f);
            })
            .Append(
                DOTween.To(() => sprite.dimensions.x, (float x) => sprite.dimensions = new Vector2(x, sprite.dimensions.y), 80f, 0.3f)
            )
            .Join(
                sprite.DOToAlpha(0f, 0.3f)
            )
            .AppendInterval(1f)
            .AppendCallback(
                delegate()
                {
                    gameObject.SetActive(false);
                }
            );
    }
}
