/*
 * Launches a formation of crabs upward from below the view and splits gemAmount among them. As
 * each crab finishes rising it is hidden, and a gem explosion and a pearl particle burst play at
 * its UI position. A wing sound loops from the start until every crab has arrived. An achievement
 * sound then plays, and the object switches itself off two seconds later.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PearlCrabEffect : VisualEffect
{
    public int gemAmount;
    public Transform[] crabTransforms;
    public ParticleSystem[] pearlExplodeParticleSystems;
    public AnimationCurve verticalPositiveEasingCurve;
    public AnimationCurve verticalNegativeEasingCurve;

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        int[] gemAmounts = new int[crabTransforms.Length];

        // crabTransforms must not be empty, since its length is the divisor. Leftover gems go to
        // the first crabs: 10 gems over 3 crabs gives 4, 3, 3.
        int gemRemainder = gemAmount % crabTransforms.Length;
        
        for (int i = 0; i < crabTransforms.Length; i++)
        {
            gemAmounts[i] = gemAmount / crabTransforms.Length;

            if (i < gemRemainder)
            {
                gemAmounts[i]++;
            }
        }

        Sequence pearlCrabSequence = DOTween.Sequence();
        float crabHeight = -1300f;

        for (int i = 0; i < crabTransforms.Length; i++)
        {
            var pearlExplodeParticleSystem = pearlExplodeParticleSystems[i];
            var crabTransform = crabTransforms[i];
            
            crabTransform.gameObject.SetActive(true);

            int gemAmountForCurrentCrab = gemAmounts[i];

            if (i == 0)
            {
                crabTransform.localPosition = new Vector3(0, crabHeight, 0);
            }
            else
            {
                // Crab 0 leads at the centre, and later crabs pair off left then right, each pair
                // 150 further out and lower. For example, i = 1 gives (-150, -1450), i = 2 gives
                // (150, -1450), and i = 3 gives (-300, -1600).
                int x = ((i - 1) / 2) + 1;
                int xSign = (i % 2 * -2) + 1;

                crabTransform.localPosition = new Vector3(150 * x * xSign, (-150 * x) + crabHeight, 0);
            }

            // Every rise is inserted at time zero, so the crabs fly together, each moving 1600 up
            // from its start over 2.5 seconds.
            pearlCrabSequence.Insert(0f,
                                     crabTransform.DOLocalMoveY(1600, 2.5f)
                                                  .SetRelative()
                                                  .SetEase(Ease.OutQuad)
                                                  .OnComplete(() =>
                                                  {
                                                      MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(gemAmountForCurrentCrab, 5, MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(crabTransform.position), -40f);
                                                      
                                                      crabTransform.gameObject.SetActive(false);

                                                      pearlExplodeParticleSystem.transform.position = MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(crabTransform.position);
                                                      pearlExplodeParticleSystem.Play();
                                                  }));
        }
        
        // This is appended after the inserted rises, so it runs only once every crab has arrived.
        pearlCrabSequence.AppendCallback(() =>
                                         {
                                             MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.PEARL_CRAB_WINGS_LOOP);

                                             MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLLECT_ACHIEVEMENT);
                                         });
        pearlCrabSequence.AppendInterval(2f);
        
        pearlCrabSequence.OnComplete(() =>
        {
            gameObject.SetActive(false);
        });

        gameObject.SetActive(true);

        MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.PEARL_CRAB_WINGS_LOOP);
    }
}
