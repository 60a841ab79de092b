/*
 * Pulses the alpha of an optional sprite and text mesh between minAlpha and maxAlpha while
 * enabled, stopping on disable or destroy.
 */
using DG.Tweening;
using UnityEngine;
using DOTweenExtension;

public class AlphaLoopTween : MonoBehaviour
{
	public tk2dBaseSprite sprite;
	public tk2dTextMesh textMesh;
	public float minAlpha;
	public float maxAlpha;
	public float tweenDuration;
 
	void OnEnable ()
	{
		StartTween();
	}

	void OnDisable ()
	{
		if (this.IsTweening())
            this.DOKill();
	}

	void OnDestroy ()
	{
		this.DOKill();
	}

	public void StartTween ()
	{
		// Kills any running pulse so repeated calls never stack; both tweens use this component as
		// id so these kill calls find them.
		if (this.IsTweening())
            this.DOKill();
		
		if (sprite != null)
		{
			sprite.SetAlpha(minAlpha);
			sprite.DOToAlpha(maxAlpha, tweenDuration)
				.SetEase(Ease.InOutSine)
				.SetLoops(-1, LoopType.Yoyo)
				.SetRecyclable(true)
				.SetId(this);
		}

		if (textMesh != null)
		{
			textMesh.SetAlpha(minAlpha);
			textMesh.DOToAlpha(maxAlpha, tweenDuration)
				.SetEase(Ease.InOutSine)
				.SetLoops(-1, LoopType.Yoyo)
				.SetRecyclable(true)
				.SetId(this);
		}
	}
}
