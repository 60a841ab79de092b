/*
 * Shows the watch-ads mission from MissionManager as a claimable row: a progress bar with count
 * text, an alert icon, and a claim button that is enabled only at full progress. Init wires the
 * button, the alert icon and the mission's target-complete event, then refreshes the row. Claiming
 * grants each mission reward and sends any crystals from those rewards flying as pooled particles
 * toward the settings menu button. It then completes the mission and redraws the row.
 */
using UnityEngine;
using System;
using Evmevan;

public class AdsAchievementListItem : MonoBehaviour
{
	public tk2dUIProgressBar progressBar;
	public tk2dTextMesh progressBarText;
	public SpriteButton claimButton;
	public AlertIcon alertIcon;

	private bool isInit = false;

	#region Rewards
	private float explosionForce = 1300;
	private float explosionForceVariance = 400;
	private float startAngle = -60;
	private float endAngle = 60;
	#endregion

	public void Init()
	{
		if (isInit)
		{
			return;
		}

		claimButton.OnClick += ClaimButtonClickHandler;

		MenuPopUp menu = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU) as MenuPopUp;
		menu.achievementButtonAlertIcon.AddChild(alertIcon);

		MonoSingleton<MissionManager>.Instance.WatchAdMission.OnTargetComplete += MissionManagerWatchAdTargetCompleteHandler;

		// isInit is set before UpdateProgress because UpdateProgress calls Init again. Setting it
		// afterwards would make the two calls recurse without end.
		isInit = true;
		UpdateProgress();
	}

	private void MissionManagerWatchAdTargetCompleteHandler()
	{
		UpdateProgress();
	}

	private void ClaimButtonClickHandler()
	{
		Init();
		if (MonoSingleton<MissionManager>.Instance.WatchAdMission.IsTargetComplete)
		{
			CrystalData[] crystals = new CrystalData[0];
			for (int i = 0; i < MonoSingleton<MissionManager>.Instance.WatchAdMission.Rewards.Length; i++)
			{
				RewardData data = MonoSingleton<RewardManager>.Instance.GiveReward(MonoSingleton<MissionManager>.Instance.WatchAdMission.Rewards[i]);
				if (data.type == RewardItemData.RewardType.Crystal)
				{
					// If more than one reward is a crystal reward, the particles show only the
					// list from the last one.
					crystals = (data as CrystalRewardData).crystalDataList;
				}
			}

			for (int i = 0; i < crystals.Length; i++)
			{
				GameObject crystalParticleObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CrystalParticle").RequestObject();
				CrystalParticle crystalParticle = crystalParticleObject.GetComponent<CrystalParticle>();
				ExplosionParticle explosionParticle = crystalParticle.explosionParticle;
				crystalParticle.SetCrystal(crystals[i]);
				explosionParticle.transform.position = progressBarText.transform.position;
				explosionParticle.transform.SetPositionZ(-300);
				explosionParticle.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButton.transform);
				// A random angle from -60 to 60 degrees about the z axis tilts the up vector, so
				// the particles fan out across a 120-degree arc above the bar.
				Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
				Vector3 direction = rotation * Vector3.up;
				// Speed is half the base force plus a spread of half the variance: 650 plus a
				// value from -200 to 200, so between 450 and 850.
				explosionParticle.SetExplosion(direction, explosionForce / 2 + UnityEngine.Random.Range(-explosionForceVariance / 2, explosionForceVariance / 2));
				crystalParticleObject.SetActive(true);
			}

			// Complete runs only after every reward is given. UpdateProgress then reads the
			// mission's new ratio to reset the button and text.
			MonoSingleton<MissionManager>.Instance.WatchAdMission.Complete();
			UpdateProgress();
		}
	}

	public void UpdateProgress()
	{
		Init();
		float progress = MonoSingleton<MissionManager>.Instance.WatchAdMission.ProgressRatio;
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
			UpdateProgressBar(progress);
			UpdateProgressBarText(string.Format("{0} / {1}", MonoSingleton<MissionManager>.Instance.WatchAdMission.CurrentProgress, MonoSingleton<MissionManager>.Instance.WatchAdMission.Target));
			alertIcon.SetActive(false);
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
}
