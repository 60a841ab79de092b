using DG.Tweening;
using UnityEngine;

/// <summary>
/// Plays a monster's clips (idle, hit, death) on its animator and gives the point that things
/// attached to the monster follow. Hit clips are picked at random; each hit also gives the body a
/// short squash so it reads as a hit even without clips.
/// </summary>
public class MonsterAnimationController : MonoBehaviour
{
    public tk2dSpriteAnimator animator;
    /// <summary>Point on the body that attached objects (the golden leech) follow.</summary>
    public Transform centerVertexController;
    public Transform bodyTransform;

    public string idleAnimationName = "idle";
    public string[] hitAnimationNames = new string[] { "hit" };
    public string deathAnimationName = "death";

    public float hitPunchScale = 0.05f;
    public float hitPunchDuration = 0.15f;

    void Awake()
    {
        if (centerVertexController == null)
        {
            centerVertexController = transform;
        }
        if (bodyTransform == null)
        {
            bodyTransform = transform;
        }
    }

    public void PlayIdleAnimation()
    {
        Play(idleAnimationName);
    }

    public void PlayRandomHitAnimation()
    {
        if (hitAnimationNames != null && hitAnimationNames.Length > 0)
        {
            Play(hitAnimationNames[Random.Range(0, hitAnimationNames.Length)]);
        }

        // A running squash is finished first so repeated hits never shrink the body for good.
        Transform body = bodyTransform != null ? bodyTransform : transform;
        body.DOComplete();
        body.DOPunchScale(new Vector3(hitPunchScale, -hitPunchScale, 0f), hitPunchDuration, 1, 0f);
    }

    public void PlayDeathAnimation()
    {
        Play(deathAnimationName);
    }

    void Play(string clipName)
    {
        if (string.IsNullOrEmpty(clipName))
        {
            return;
        }
        if (animator != null)
        {
            animator.Play(clipName);
        }
    }
}
