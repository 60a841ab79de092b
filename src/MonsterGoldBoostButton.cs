/*
 * Keeps a sprite button in step with the monster gold boost power-up. Awake hides both groups,
 * syncs the button once, then subscribes to activation, deactivation and the end of the shine
 * clip. Both power-up events just re-run UpdateButton. When active, the button shows the level's
 * percentage, its icons and pulsing lights. When inactive, it shows the idle group and a shine
 * that replays every three seconds.
 */
using DG.Tweening;
using UnityEngine;

public class MonsterGoldBoostButton : SpriteButton
{
	public MonsterGoldBoostSpecialPowerUp powerUp;

	public GameObject activeGroup;

	public GameObject inactiveGroup;

	public GameObject specialGroup;

	public GameObject abyssIcon;

	public tk2dSpriteAnimator reflectObject;

	public tk2dTextMesh boostText;

	public GameObject[] boostIcons;

	public tk2dSlicedSprite[] boostLights;

	protected override void Awake()
	{
		base.Awake();
		activeGroup.SetActive(false);
		inactiveGroup.SetActive(false);
		UpdateButton();
		powerUp.OnActivated += PowerUpActivatedHandler;
		powerUp.OnDeactivated += PowerUpDeactivatedHandler;
		reflectObject.AnimationCompleted += ToggleReflection;
	}

	private void Update()
	{
	}

	private void PowerUpActivatedHandler()
	{
		UpdateButton();
	}

	private void PowerUpDeactivatedHandler()
	{
		UpdateButton();
	}

	private void UpdateButton()
	{
		if (powerUp.IsActive)
		{
			activeGroup.SetActive(true);
			inactiveGroup.SetActive(false);
			reflectObject.gameObject.SetActive(false);
			// DOKill stops pulses left from an earlier update before alpha is reset, so new loops
			// don't stack on old ones.
			for (int i = 0; i < boostLights.Length; i++)
			{
				boostLights[i].DOKill();
				boostLights[i].SetAlpha(1f);
			}
			// Level 3 pulses every light, level 2 the first four and any other level the first
			// two.
			if (powerUp.level == 3)
			{
				if (PlayerSystem.Instance.PrestigeCount > 0)
				{
					abyssIcon.SetActive(true);
				}
				boostText.SetText("150%");
				boostIcons[0].SetActiveWithCheck(true);
				boostIcons[1].SetActiveWithCheck(true);
				boostIcons[2].SetActive(true);
				for (int j = 0; j < boostLights.Length; j++)
				{
					// Loop count -1 with Yoyo fades to 0.2 alpha over one second and back,
					// repeating until DOKill.
					boostLights[j].DOToAlpha(0.2f, 1f).SetLoops(-1, LoopType.Yoyo);
				}
			}
			else
			{
				abyssIcon.SetActive(false);
				if (powerUp.level == 2)
				{
					boostText.SetText("100%");
					boostIcons[0].SetActiveWithCheck(true);
					boostIcons[1].SetActive(true);
					boostLights[0].DOToAlpha(0.2f, 1f).SetLoops(-1, LoopType.Yoyo);
					boostLights[1].DOToAlpha(0.2f, 1f).SetLoops(-1, LoopType.Yoyo);
					boostLights[2].DOToAlpha(0.2f, 1f).SetLoops(-1, LoopType.Yoyo);
					boostLights[3].DOToAlpha(0.2f, 1f).SetLoops(-1, LoopType.Yoyo);
				}
				else
				{
					boostText.SetText("50%");
					boostIcons[0].SetActive(true);
					boostLights[0].DOToAlpha(0.2f, 1f).SetLoops(-1, LoopType.Yoyo);
					boostLights[1].DOToAlpha(0.2f, 1f).SetLoops(-1, LoopType.Yoyo);
				}
			}
			specialGroup.SetActive(true);
			return;
		}
		activeGroup.SetActive(false);
		inactiveGroup.SetActive(true);
		specialGroup.SetActive(false);
		GameObject[] array = boostIcons;
		foreach (GameObject gameObject in array)
		{
			gameObject.SetActive(false);
		}
		PlayReflectionAnimation();
	}

	private void ToggleReflection(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		reflectObject.gameObject.SetActive(false);
		// If the power-up turns active during this delay, the replay leaves the shine hidden and
		// the loop stops until UpdateButton runs while inactive.
		DOVirtual.DelayedCall(3f, PlayReflectionAnimation);
	}

	private void PlayReflectionAnimation()
	{
		if (powerUp.IsActive)
		{
			reflectObject.gameObject.SetActiveWithCheck(false);
		}
		else if (!reflectObject.IsPlaying("ui_reflect"))
		{
			reflectObject.gameObject.SetActiveWithCheck(true);
			reflectObject.Play("ui_reflect");
		}
	}
}
