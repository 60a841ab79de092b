/*
 * Builds a crab from the player's custom creature data and loops its two claw animations one after
 * the other. Init subscribes to the manager's update event and assembles right away, so each later
 * data change re-places the parts, swaps sprites and rebuilds the claw loop. A DOTween sequence
 * drives the loop and reads the claws' current clips when it is built.
 */
using DG.Tweening;
using UnityEngine;

public class KingMountKingCrab : MonoBehaviour
{
    public tk2dBaseSprite bodySprite;
    public tk2dSpriteAnimator leftClawAnimator;
    public tk2dSpriteAnimator rightClawAnimator;

    public tk2dBaseSprite leftLegSprite;
    public tk2dBaseSprite rightLegSprite;

    public Transform[] clawTransforms;
    public Transform[] legTransforms;

    public float legsAnimationTime = 0.1f;

    private bool isAnimating;
    /// <summary>
    /// Cached once in Init, which must run before any assembly that reaches the position lookup.
    /// </summary>
    private CustomCreatureManager.CustomCrabPoint customCrabPoint;
    private Sequence crabClawSequence;
    /// <summary>
    /// Shared by GetClipTime and the claw Play calls, so each wait lasts exactly as long as one
    /// play of its clip.
    /// </summary>
    private float overridedFPS = 5f;

    public void Init()
    {
        MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureUpdated += PlayerCustomCreatureUpdateHandler;

        customCrabPoint = MonoSingleton<CustomCreatureManager>.Instance.GetCustomCrabPoint;

        PlayerCustomCreatureUpdateHandler();
    }

    private void PlayerCustomCreatureUpdateHandler()
    {
        AssembleCustomCreature(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData);
    }

    public void AssembleCustomCreature(CustomCreatureData customCreatureData)
    {
        // On null data the earlier parts and claw loop are left untouched.
        if (customCreatureData == null)
        {
            return;
        }

        // Kills the old loop first, because its waits were sized for the previous clips.
        DisableAnimation();

        var clawPosition = customCrabPoint.amethystClawsPosition;
        var legPosition = customCrabPoint.amethystLegsPosition;
        // Any family not listed keeps the amethyst positions set above.
        switch (customCreatureData.bodyPartSettings.family)
        {
            case Creature.Family.Krill:
                clawPosition = customCrabPoint.amethystClawsPosition;
                legPosition = customCrabPoint.amethystLegsPosition;
                break;
            case Creature.Family.Crab:
                clawPosition = customCrabPoint.emeraldClawsPosition;
                legPosition = customCrabPoint.emeraldLegsPosition;
                break;
            case Creature.Family.Lobster:
                clawPosition = customCrabPoint.garnetClawsPosition;
                legPosition = customCrabPoint.garnetLegsPosition;
                break;
        }

        clawTransforms[0].localPosition = clawPosition;
        // The right side mirrors the left by negating x, e.g. a claw at (1.2, 0.5, 0) gives (-1.2,
        // 0.5, 0).
        clawTransforms[1].localPosition = new Vector3(-clawPosition.x, clawPosition.y, clawPosition.z);

        legTransforms[0].transform.localPosition = legPosition;
        legTransforms[1].transform.localPosition = new Vector3(-legPosition.x, legPosition.y, legPosition.z);

        bodySprite.SetSprite(customCreatureData.bodyPartSettings.sprite);
        leftLegSprite.SetSprite(customCreatureData.legsPartSettings.sprite);
        rightLegSprite.SetSprite(customCreatureData.legsPartSettings.sprite);

        // Playing here sets CurrentClip, which CrabClawSequence then reads to size its waits.
        leftClawAnimator.Play(customCreatureData.leftClawPartSettings.animationClip);
        rightClawAnimator.Play(customCreatureData.rightClawPartSettings.animationClip);

        if (!isAnimating)
        {
            EnableAnimation();
        }
    }

    public void EnableAnimation()
    {
        isAnimating = true;
        crabClawSequence = CrabClawSequence();
    }

    public void DisableAnimation()
    {
        isAnimating = false;

        // Passing false stops the loop without first jumping it to its end, so no pending
        // callbacks fire.
        crabClawSequence.Kill(false);

        if (leftClawAnimator != null)
        {
            leftClawAnimator.StopAndResetFrame();
        }

        if (rightClawAnimator != null)
        {
            rightClawAnimator.StopAndResetFrame();
        }
    }

    /// <summary>
    /// One cycle: left claw plays, it is reset, then a half-second pause, and the same for the
    /// right claw. SetLoops(-1) repeats it forever. With 10-frame clips, one cycle lasts 2 + 0.5 +
    /// 2 + 0.5 = 5 seconds.
    /// </summary>
    private Sequence CrabClawSequence()
    {
        const float intervalTime = 0.5f;

        var sequence = DOTween.Sequence();

        sequence.AppendCallback(() => { PlayLeftClawAnim(); })
            .AppendInterval(GetClipTime(leftClawAnimator.CurrentClip))
            .AppendCallback(() => { leftClawAnimator.StopAndResetFrame(); })
            .AppendInterval(intervalTime)
            .AppendCallback(() => { PlayRightClawAnim(); })
            .AppendInterval(GetClipTime(rightClawAnimator.CurrentClip))
            .AppendCallback(() => { rightClawAnimator.StopAndResetFrame(); })
            .AppendInterval(intervalTime)
            .SetLoops(-1);

        return sequence;
    }

    private float GetClipTime(tk2dSpriteAnimationClip clip)
    {
        // Frame count over the fixed rate, e.g. 10 frames at 5 fps gives 2 seconds.
        return clip.frames.Length / overridedFPS;
    }

    private void PlayLeftClawAnim()
    {
        if (leftClawAnimator != null)
        {
            // Restarts from time 0 at the overriding rate.
            leftClawAnimator.Play(leftClawAnimator.CurrentClip, 0f, overridedFPS);
        }
    }

    private void PlayRightClawAnim()
    {
        if (rightClawAnimator != null)
        {
            rightClawAnimator.Play(rightClawAnimator.CurrentClip, 0f, overridedFPS);
        }
    }
}
