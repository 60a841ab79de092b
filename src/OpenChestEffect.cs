/*
 * Plays a chest-opening reward animation as one DOTween sequence. The chest shakes and shrinks
 * while its glow fades, then bursts into fragments. All reward parts fly out together to their
 * slots and are then revealed one at a time. A skip button is wired once in Awake and shown only
 * while an effect runs. It works only between the 0.5 second mark and the callback after the last
 * reveal. The two flags are shared by the sequence callbacks and SkipEffect, so that a skipped run
 * reports completion through SkipEffect's delayed call and not through OnComplete.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class OpenChestEffect : VisualEffect
{
    public tk2dBaseSprite chestSprite;
    public ParticleSystem chestFragmentsParticleSystem;
    public AlphaLoopTween glowLoopTween;
    public tk2dBaseSprite glowSprite;
    public ChestCustomCreaturePartUI[] parts;
    public Transform[] partPositions;
    public tk2dUIItem skipButton;

    private Sequence sequence;
    private bool isAnimSkippable;
    private bool isSkippingAnim;

    private void Awake()
    {
        if (skipButton != null)
        {
            skipButton.OnClick += SkipEffect;
            skipButton.gameObject.SetActive(false);
        }
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        // Parts start stacked on the effect's own local position with hidden text, so they appear
        // to come out of the chest.
        foreach (var part in parts)
        {
            part.transform.localPosition = transform.localPosition;
            part.SetTextAlpha(0f);
        }
        
        sequence = DOTween.Sequence();
        // Kills tweens that use the glow loop object as target or id, so the looping alpha does
        // not fight the fade joined below.
        DOTween.Kill(glowLoopTween);

        if (skipButton != null)
        {
            skipButton.gameObject.SetActive(true);
        }

        sequence.InsertCallback(0.5f, () => 
        {
            isAnimSkippable = true;
        });

        sequence.AppendCallback(() =>
                                {
                                    MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_SHAKE);
                                });
        sequence.Append(chestSprite.transform.DOShakePosition(1f, new Vector3(40f, 40f, 0f), 30));
        sequence.Join(chestSprite.transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 1f));
        sequence.Join(glowSprite.DOToAlpha(0f, 1f));
        sequence.AppendCallback(() =>
                                {
                                    chestSprite.transform.localScale = Vector3.zero;
                                    
                                    chestFragmentsParticleSystem.Play();
                                    
                                    MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_BURST);
                                });
        
        // This is read after the burst callback is appended, so every launch below is inserted at
        // the moment of the burst and all parts fly out at once.
        float sequenceDuration = sequence.Duration();

        for (int i = 0; i < parts.Length; i++)
        {
            var part = parts[i];
            // partPositions is paired with parts by index and needs at least as many entries.
            var position = partPositions[i].localPosition;
            
            sequence.InsertCallback(sequenceDuration, () =>
            {
                part.gameObject.SetActiveWithCheck(true); 
                
                part.HideItem();
            });
            
            sequence.Insert(sequenceDuration, part.transform.DOLocalMove(position, 0.3f).SetEase(Ease.OutQuad));
        }
        
        sequence.AppendInterval(0.5f);

        // Reveals are appended, so parts appear one after another in array order, each preceded by
        // the item sound.
        foreach (var part in parts)
        {
            sequence.AppendCallback(() =>
                                    {
                                        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_ITEM);
                                    });
            
            sequence.Append(part.RevealItem(0.7f));
            sequence.Join(part.FadeInText(0.7f, 0.3f));
            
            sequence.AppendInterval(0.3f);
        }

        sequence.AppendCallback(() => { isAnimSkippable = false; });

        sequence.OnComplete(() =>
        {
            // This flag is true only while SkipEffect forces completion, and returning here leaves
            // the complete event to SkipEffect's delayed call.
            if (isSkippingAnim)
            {
                return;
            }
            
            OnEffectComplete();
        });
    }

    private void OnEffectComplete()
    {
        InvokeCompleteEvent();
        
        if (skipButton != null)
        {
            skipButton.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Ignored outside the skippable window. Complete(true) jumps to the end state and fires the
    /// sequence callbacks, including OnComplete, which returns early. The flag is then cleared, and
    /// a separate half-second sequence calls OnEffectComplete.
    /// </summary>
    private void SkipEffect()
    {
        if (!isAnimSkippable)
        {
            return;
        }
        
        isAnimSkippable = false;
        isSkippingAnim = true;
        
        if (sequence.IsPlaying())
        {
            sequence.Complete(true);
        }

        float delay = 0.5f;
        
        DOTween.Sequence()
               .InsertCallback(delay, () =>
                                      { 
                                          OnEffectComplete();
                                      });

        isSkippingAnim = false;
    }
}
