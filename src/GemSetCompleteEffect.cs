/*
 * Plays a 'new set' banner: a background fades in, and the text and optional shadow spring to full
 * size while particles run. From 2.5 seconds everything fades out over one second, then the object
 * hides and reports completion. The trigger event fires right after the sequence starts.
 */
using UnityEngine;
using UnityEngine.Serialization;
using DG.Tweening;

public class GemSetCompleteEffect : VisualEffect
{
	public tk2dBaseSprite background;
	public tk2dTextMesh textMesh;
    public tk2dTextMesh textMeshShadow;
    [FormerlySerializedAs("particleSystem")]
    public ParticleSystem effectsParticleSystem;
    public tk2dBaseSprite[] sprites;

    public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler)
    {
		base.PlayEffect(onCompleteHandler, onTriggerHandler);

		// These resets are needed because the previous play ended with the text, shadow and
		// sprites faded to zero.
		background.SetAlpha(0);
		textMesh.transform.localScale = Vector3.zero;
		textMesh.SetAlpha(1);
        if (textMeshShadow != null)
        {
            textMeshShadow.transform.localScale = Vector3.zero;
            textMeshShadow.SetAlpha(1);
        }
        if (sprites != null)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].SetAlpha(1);
            }
        }
        // Animation of 'new set!'
        Sequence seq = DOTween.Sequence()
			.Insert(0, background.DOToAlpha(1, 0.3f))
			.Insert(0.2f, textMesh.transform.DOScale(1, 0.5f).SetEase(Ease.OutElastic))
            .InsertCallback(0.2f, ()=> { effectsParticleSystem.Play(); })
			.InsertCallback(2, ()=> { effectsParticleSystem.Stop(); })
			.Insert(2.5f, textMesh.DOToAlpha(0, 1))
			.Insert(2.5f, background.DOToAlpha(0, 1))
            .OnComplete(()=> {
                gameObject.SetActive(false);
                InvokeCompleteEvent();
            })
        ;

        // The optional shadow and sprites join the same timeline afterwards, at the same 0.2 and
        // 2.5 second marks as the main text.
        if (textMeshShadow != null)
        {
            seq.Insert(0.2f, textMeshShadow.transform.DOScale(1, 0.5f).SetEase(Ease.OutElastic));
            seq.Insert(2.5f, textMeshShadow.DOToAlpha(0, 1));
        }
        if (sprites != null)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                seq.Insert(2.5f, sprites[i].DOToAlpha(0, 1));
            }
        }
        gameObject.SetActive(true);
        InvokeTriggerEvent();
    }
}
