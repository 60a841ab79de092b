/*
 * Announces a newly found artifact: the icon scales up while its name fades in, the trigger event
 * fires, the pair holds for displayDuration, then both fade out over 0.3 seconds before the object
 * hides and the complete event fires. PlayEffect replays an active object directly and only
 * activates an inactive one, so OnEnable starts that run and each call plays once.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Announces a newly found artifact: its icon pops in with its name, stays for displayDuration
/// (a tap skips the wait) and fades out. Enabling the object plays it, so AssignArtifact comes
/// first.
/// </summary>
public class NewArtifactEffect : VisualEffect
{
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh nameText;
    public tk2dUIItem skipButton;
    public float displayDuration = 2f;

    private Sequence sequence;

    private void Awake()
    {
        if (skipButton != null)
        {
            skipButton.OnClick += Skip;
        }
    }

    public void AssignArtifact(Artifact artifact)
    {
        if (artifact == null)
        {
            return;
        }
        iconSprite.SetSprite(artifact.Icon);
        nameText.SetText(artifact.Name);
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
        if (gameObject.activeSelf)
        {
            Play();
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    private void OnEnable()
    {
        Play();
    }

    private void Play()
    {
        // Killing the running sequence first lets a replay restart from a zero-scale icon without
        // the old sequence reaching its OnComplete.
        sequence.Kill();
        iconSprite.transform.localScale = Vector3.zero;
        iconSprite.SetAlpha(1f);
        nameText.SetAlpha(0f);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_ITEM);
        sequence = DOTween.Sequence()
            .Append(iconSprite.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack))
            .Join(nameText.DOToAlpha(1f, 0.4f))
            .AppendCallback(InvokeTriggerEvent)
            .AppendInterval(displayDuration)
            .Append(iconSprite.DOToAlpha(0f, 0.3f))
            .Join(nameText.DOToAlpha(0f, 0.3f))
            .OnComplete(() =>
            {
                gameObject.SetActiveWithCheck(false);
                InvokeCompleteEvent();
            });
    }

    private void Skip()
    {
        // The 0.3 matches the fade-out length, so Goto lands where the fade begins and keeps
        // playing. A tap during the fade does nothing.
        if (sequence.IsPlaying() && sequence.Elapsed() < sequence.Duration() - 0.3f)
        {
            // Jumps to the fade-out.
            sequence.Goto(sequence.Duration() - 0.3f, true);
        }
    }
}
