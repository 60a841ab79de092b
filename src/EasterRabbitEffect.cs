/*
 * Plays a timed reward animation in which three rabbits rise from below the screen on growing
 * rainbow strips, while their ears flap. PlayEffect builds the combined sequence from RabbitMove,
 * starts endless ear tweens, and adds a closing pause. When the sequence ends, the completion
 * callback stops the ear tweens, hides the object and raises the complete event. Each rabbit makes
 * five stops, and each stop fires a reward explosion, a particle burst and a sound at the rabbit's
 * UI position.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class EasterRabbitEffect : VisualEffect
{
	public int gemAmount;

	public Transform[] crabTransforms;

	public ParticleSystem[] pearlExplodeParticleSystems;

	public ParticleSystem[] snowParticleSystems;

	public tk2dSlicedSprite[] rainbowSprites;

	public tk2dSlicedSprite[] rainbowAddSprites;

	public Transform[] leftEarTransforms;

	public Transform[] rightEarTransforms;

	/// <summary>
	/// Holds the combined rabbit sequence; PlayEffect replaces it with a new one from RabbitMove on
	/// each play.
	/// </summary>
	private Sequence sequence;

	private void Awake()
	{
		sequence = DOTween.Sequence();
	}

	/// <summary>
	/// The total runtime is about 7.2 s: each rabbit chain lasts 1.6 + 4 × 0.4 + 2 = 5.2 s, and 2 s
	/// more are appended here.
	/// </summary>
	public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		base.gameObject.SetActive(value: true);
		sequence = RabbitMove();
		// Each ear angle is set to an absolute value first because the rotation is relative, so
		// every play starts from the same pose. For example, a left ear swings between -50 and -8
		// degrees, and a right ear between 50 and 8, every 0.2 s.
		foreach (Transform leftEar in leftEarTransforms)
		{
			leftEar.localEulerAngles = new Vector3(0f, 0f, -50f);
			leftEar.DOLocalRotate(new Vector3(0f, 0f, 42f), 0.2f).SetRelative(isRelative: true).SetLoops(-1, LoopType.Yoyo);
		}
		foreach (Transform rightEar in rightEarTransforms)
		{
			rightEar.localEulerAngles = new Vector3(0f, 0f, 50f);
			rightEar.DOLocalRotate(new Vector3(0f, 0f, -42f), 0.2f).SetRelative(isRelative: true).SetLoops(-1, LoopType.Yoyo);
		}
		sequence.AppendInterval(2f);
		// Ear tweens loop forever (-1), so they must be killed here, or they would keep running
		// after the effect ends.
		sequence.OnComplete(delegate
		{
			foreach (Transform target in leftEarTransforms)
			{
				target.DOKill();
			}
			foreach (Transform target2 in rightEarTransforms)
			{
				target2.DOKill();
			}
			base.gameObject.SetActive(value: false);
			InvokeCompleteEvent();
		});
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.EASTER_SPECIAL_FLY);
	}

	private Sequence RabbitMove()
	{
		// Splits gemAmount across the crabs, with the remainder going to the first entries. For
		// example, 10 gems over 3 crabs gives [4, 3, 3]. An empty crabTransforms throws
		// DivideByZeroException.
		int[] gemAmounts = new int[crabTransforms.Length];
		int remainder = gemAmount % crabTransforms.Length;
		for (int i = 0; i < crabTransforms.Length; i++)
		{
			gemAmounts[i] = gemAmount / crabTransforms.Length;
			if (i < remainder)
			{
				gemAmounts[i]++;
			}
		}
		Sequence sequence = DOTween.Sequence();
		// The loop runs exactly three times, so every array field needs at least three entries.
		for (int j = 0; j < 3; j++)
		{
			ParticleSystem pearlExplodeParticleSystem = pearlExplodeParticleSystems[j];
			Transform transform = crabTransforms[j];
			tk2dSlicedSprite rainbowSprite = rainbowSprites[j];
			tk2dSlicedSprite rainbowAddSprite = rainbowAddSprites[j];
			Transform rainbowTransform = rainbowSprites[j].GetComponent<Transform>();
			transform.gameObject.SetActive(value: true);
			if (j == 0)
			{
				transform.localPosition = new Vector3(0f, -1300f, 0f);
			}
			else
			{
				// Places the rabbits at staggered starts. For j=1, row=1 and offset=-1, giving
				// (-300, -1450). For j=2, row=1 and offset=1, giving (300, -1450). j=0 sits
				// centred at (0, -1300).
				int row = (j - 1) / 2 + 1;
				int offset = (j % 2 * -2 + 1) * row;
				transform.localPosition = new Vector3(300 * offset, -150 * row - 1300, 0f);
			}
			snowParticleSystems[j].gameObject.SetActive(value: true);
			// Resets the rainbow size and position so that repeated plays grow from the same base
			// height of 172.
			rainbowSprite.dimensions = new Vector2(77f, 172f);
			rainbowAddSprite.dimensions = new Vector2(77f, 172f);
			rainbowTransform.localPosition = new Vector3(0f, 0f, 0.02f);
			// The rabbit rises 1200 units and then makes four hops of 300 units each. Each leg is
			// joined with equal relative height growth on both rainbow sprites, so the rainbows
			// track the rabbit. The final 1500-unit climb shrinks the rainbows by 2400, which is
			// the sum of all the growth, bringing them back to the base height.
			Sequence rabbitSequence = DOTween.Sequence().Insert(0f, transform.DOLocalMoveY(1200f, 1.6f).SetRelative(isRelative: true).OnComplete(delegate
			{
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(2000, 20, MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(transform.position), -40f);
				// The burst particles are moved to the UI-space position of the rabbit at this
				// moment, because the rabbit keeps moving between stops.
				pearlExplodeParticleSystem.transform.position = MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(transform.position);
				pearlExplodeParticleSystem.Play();
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.EASTER_SPECIAL_BURST);
			}))
				.Join(rainbowSprite.DODimensionsY(1200f, 1.6f).SetRelative(isRelative: true))
				.Join(rainbowAddSprite.DODimensionsY(1200f, 1.6f).SetRelative(isRelative: true))
				.Append(transform.DOLocalMoveY(300f, 0.4f).SetRelative(isRelative: true).OnComplete(delegate
				{
					// Draws 15 independent random crystals from CrystalManager for this stop's
					// explosion.
					List<CrystalData> list = new List<CrystalData>();
					for (int k = 0; k < 15; k++)
					{
						CrystalData randomNewCrystal = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
						list.Add(randomNewCrystal);
					}
					MonoSingleton<UIManager>.Instance.ShowCrystalExplosionEffect(list, MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(transform.position), -40f);
					pearlExplodeParticleSystem.transform.position = MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(transform.position);
					pearlExplodeParticleSystem.Play();
					MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.EASTER_SPECIAL_BURST);
				}))
				.Join(rainbowSprite.DODimensionsY(300f, 0.4f).SetRelative(isRelative: true))
				.Join(rainbowAddSprite.DODimensionsY(300f, 0.4f).SetRelative(isRelative: true))
				.Append(transform.DOLocalMoveY(300f, 0.4f).SetRelative(isRelative: true).OnComplete(delegate
				{
					MonoSingleton<UIManager>.Instance.ShowSkillPointExplosionEffect(20, MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(transform.position), -40f);
					pearlExplodeParticleSystem.transform.position = MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(transform.position);
					pearlExplodeParticleSystem.Play();
					MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.EASTER_SPECIAL_BURST);
				}))
				.Join(rainbowSprite.DODimensionsY(300f, 0.4f).SetRelative(isRelative: true))
				.Join(rainbowAddSprite.DODimensionsY(300f, 0.4f).SetRelative(isRelative: true))
				.Append(transform.DOLocalMoveY(300f, 0.4f).SetRelative(isRelative: true).OnComplete(delegate
				{
					MonoSingleton<UIManager>.Instance.ShowConchExplosionEffect(6, isLegendary: false, MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(transform.position), -40f);
					pearlExplodeParticleSystem.transform.position = MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(transform.position);
					pearlExplodeParticleSystem.Play();
					MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.EASTER_SPECIAL_BURST);
				}))
				.Join(rainbowSprite.DODimensionsY(300f, 0.4f).SetRelative(isRelative: true))
				.Join(rainbowAddSprite.DODimensionsY(300f, 0.4f).SetRelative(isRelative: true))
				.Append(transform.DOLocalMoveY(300f, 0.4f).SetRelative(isRelative: true).OnComplete(delegate
				{
					MonoSingleton<UIManager>.Instance.ShowConchExplosionEffect(2, isLegendary: true, MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(transform.position), -40f);
					pearlExplodeParticleSystem.transform.position = MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(transform.position);
					pearlExplodeParticleSystem.Play();
					MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.EASTER_SPECIAL_BURST);
				}))
				.Join(rainbowSprite.DODimensionsY(300f, 0.4f).SetRelative(isRelative: true))
				.Join(rainbowAddSprite.DODimensionsY(300f, 0.4f).SetRelative(isRelative: true))
				.Append(transform.DOLocalMoveY(1500f, 2f).SetRelative(isRelative: true).OnComplete(delegate
				{
					// Hides the rabbit once its last climb finishes. PlayEffect reactivates it
					// when the effect plays again.
					transform.gameObject.SetActive(value: false);
				}))
				.Join(rainbowSprite.DODimensionsY(-2400f, 1.6f).SetRelative(isRelative: true))
				.Join(rainbowAddSprite.DODimensionsY(-2400f, 1.6f).SetRelative(isRelative: true));
			// Join adds every rabbit chain at time 0, so all three rabbits run in parallel, not
			// one after another.
			sequence.Join(rabbitSequence);
		}
		return sequence;
	}
}
