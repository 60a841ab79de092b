/*
 * Pulses a shield sprite's alpha endlessly from minAlpha to maxAlpha and back whenever enabled,
 * stopping on disable.
 */
using DOTweenExtension;
using DG.Tweening;
using UnityEngine;

public class BubbleShield : MonoBehaviour
{
	public tk2dSprite sprite;
	public float minAlpha;
	public float maxAlpha;
	public float tweenDuration;

    void OnEnable ()
	{
		// Resetting to minAlpha makes each enable start the same way.
		sprite.SetAlpha(minAlpha);
		sprite.DOToAlpha(maxAlpha, tweenDuration)
			.SetEase(Ease.InOutSine)
			.SetLoops(-1, LoopType.Yoyo)
			.SetRecyclable(true)
			.SetId(this);
	}

	void OnDisable ()
	{
		if (this.IsTweening())
            this.DOKill();
	}
}
