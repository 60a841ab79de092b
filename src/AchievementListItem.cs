/*
 * Drives one row of an achievement list. It shows the assigned Achievement's name, stars,
 * description, progress and reward, and lets the player claim the reward once progress is full.
 * Init runs at most once, and each entry point calls it first, so the claim handler and alert icon
 * are wired before anything is shown. A claim pays gems, plays effects, raises the achievement
 * level and redraws the row.
 */
using UnityEngine;
using Evmevan;

public class AchievementListItem : MonoBehaviour
{
	public tk2dUILayout uiLayout;
	public tk2dTextMesh nameText;
	public tk2dTextMesh descriptionText;
	public ToggleSprite[] starSprites;
	public tk2dUIProgressBar progressBar;
	public tk2dTextMesh progressBarText;
	public SpriteButton claimButton;
	public tk2dTextMesh rewardText;
	public GameObject incompleteGroup;
	public GameObject completedGroup;
	public AlertIcon alertIcon;

	private Achievement currentAchievement;
	/// <summary>
	/// Guards Init so the click handler is subscribed and the alert icon is registered only once,
	/// however many entry points call Init.
	/// </summary>
	private bool isInit = false;

	private void Awake()
	{
		Init();
	}

	public void Init()
	{
		if (isInit)
		{
			return;
		}

		claimButton.OnClick += ClaimButtonClickHandler;

		MenuPopUp menu = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU) as MenuPopUp;
		// Registers this row's alert icon with the menu's achievement-button alert icon.
		menu.achievementButtonAlertIcon.AddChild(alertIcon);

		isInit = true;
	}

	private void ClaimButtonClickHandler()
	{
		Init();
		if (currentAchievement != null)
		{
			// Only a full bar pays out, and UpdateProgress also disables the button below 1.
			if (currentAchievement.ProgressPercentage >= 1f)
			{
				PlayerSystem.Instance.AddGems(currentAchievement.NextReward);

				ClaimAchievementGemEffect effect = MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.Achievement_CollectGem).GetComponent<ClaimAchievementGemEffect>();
				effect.gemAmount = currentAchievement.NextReward;
				effect.gemCount = 10;
				Vector3 gemEffectTargetPosition = claimButton.transform.position + new Vector3(177, -37, -50);
				MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Achievement_CollectGem, gemEffectTargetPosition, null, null, transform, false);

				// The star effect plays at the index equal to the level before IncreaseLevel,
				// which is the star about to light. At level 0 that is star 0, which UpdateStars
				// turns on once the level becomes 1.
				MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Achievement_CollectStar, starSprites[currentAchievement.CurrentLevel].transform.position, null, null, starSprites[currentAchievement.CurrentLevel].transform, false);

				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLLECT_ACHIEVEMENT);

				AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", currentAchievement.NextReward, "Achievements", currentAchievement.ShortKey);
				// The level must rise before the redraw so the stars, description and bar show the
				// next target rather than the one just claimed.
				currentAchievement.IncreaseLevel();
				UpdateDisplayInfo();
				UpdateProgress();
			}
		}
	}

	public void AssignAchievement(Achievement achievement)
	{
		Init();
		currentAchievement = achievement;
		// From here on the row redraws its progress whenever this achievement reports reaching its
		// target.
		currentAchievement.OnTargetReached += AchievementTargetReachedHandler;
		UpdateDisplayInfo();
		UpdateProgress();
	}

	private void AchievementTargetReachedHandler(Achievement achievement)
	{
		Init();
		UpdateProgress();
	}

	public void UpdateDisplayInfo()
	{
		if (currentAchievement != null)
		{
			UpdateNameText(currentAchievement.Name);
			UpdateStars(currentAchievement.CurrentLevel);

			// With no next level the row switches to the completed group and describes the last
			// target reached. The reward text keeps whatever it last showed.
			if (currentAchievement.HasNextLevel)
			{
				UpdateDescriptionText(string.Format(currentAchievement.DescriptionFormat, currentAchievement.NextTarget.ToGameDisplayString()));
				UpdateRewardText(currentAchievement.NextReward);
				incompleteGroup.SetActive(true);
				completedGroup.SetActive(false);
			}
			else
			{
				UpdateDescriptionText(string.Format(currentAchievement.DescriptionFormat, currentAchievement.PreviousTarget.ToGameDisplayString()));
				incompleteGroup.SetActive(false);
				completedGroup.SetActive(true);
			}
		}
	}

	public void UpdateProgress()
	{
		Init();
		if (currentAchievement != null)
		{
			float progress = currentAchievement.ProgressPercentage;
			// At full progress the bar shows the localized claim label instead of the
			// current/target numbers, and the alert icon turns on.
			if (progress >= 1f)
			{
				claimButton.IsEnabled = true;
				UpdateProgressBar(1f);
				UpdateProgressBarText(Language.Get("ui_popup_achievements_claim", "Game"));
				alertIcon.SetActive(true);
			}
			else
			{
				claimButton.IsEnabled = false;
				UpdateProgressBar(currentAchievement.ProgressPercentage);
				UpdateProgressBarText(string.Format("{0} / {1}", currentAchievement.CurrentProgress.ToGameDisplayString(), currentAchievement.NextTarget.ToGameDisplayString()));
				alertIcon.SetActive(false);
			}
		}
	}

	public void UpdateNameText(string name)
	{
		nameText.SetText(name);
	}

	public void UpdateDescriptionText(string description)
	{
		descriptionText.SetText(description);
	}

	public void UpdateStars(int level)
	{
		for (int i = 0; i < starSprites.Length; i++)
		{
			// Stars below the level light up. For example, level 2 with three sprites lights
			// indices 0 and 1 and clears index 2.
			if (level > i)
			{
				starSprites[i].IsEnabled = true;
			}
			else
			{
				starSprites[i].IsEnabled = false;
			}
		}
	}

	public void UpdateProgressBar(float value)
	{
		progressBar.Value = value;
	}

	public void UpdateProgressBarText(string progressText)
	{
		progressBarText.SetText(progressText);
	}

	public void UpdateRewardText(int reward)
	{
		rewardText.SetText(reward.ToString());
	}
}
