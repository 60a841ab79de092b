/*
 * Runs a two-step rate-the-app prompt. Each showing puts the rate-app reward amount on both labels
 * and shows only the yes and no buttons. Yes records that rating was asked, grants the reward,
 * opens the rating URL and swaps in the collect button. Collect then plays a gem effect for that
 * amount and hides the popup. No only records that rating was asked.
 */
using DG.Tweening;
using Parse;

using UnityEngine;

public class RateAppPopUp : OptionPopUp {

	public SpriteButton collectButton;

	public IconText rewardText;
	public IconText collectRewardText;

	public override bool Init() {

		if (base.Init()) {

			// The collect handler is attached only when the base Init succeeds.
			this.collectButton.OnClick += this.CollectButtonClickHandler;

			return true;
		}

		return false;
	}

	protected override void PrepareBeforeShowPopUp() {

		base.PrepareBeforeShowPopUp();

		this.rewardText.SetText(Evmevan.Language.Get("ui_text_reward", "Game") + " " + MonoSingleton<RewardManager>.Instance.RateAppReward.GetRewardAmount().ToString(), true, false);
		this.collectRewardText.SetText(Evmevan.Language.Get("ui_text_collectreward", "Game") + " " + MonoSingleton<RewardManager>.Instance.RateAppReward.GetRewardAmount().ToString(), true, false);

		this.yesButton.gameObject.SetActive(true);
		this.noButton.gameObject.SetActive(true);
		this.collectButton.gameObject.SetActive(false);
	}

	private void CollectButtonClickHandler() {

		// The reward was already granted on yes, so this only plays the effect.
		MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.RateAppReward.GetRewardAmount(), 10, null, -40f);

		HidePopUp();
	}

	protected override void YesButtonClickHandler() {

		base.YesButtonClickHandler();

		MonoSingleton<RewardManager>.Instance.HasAskedForRating = true;

		MonoSingleton<RewardManager>.Instance.GiveRateAppReward();
		MonoSingleton<UIManager>.Instance.OpenRateAppUrl();

		this.yesButton.gameObject.SetActive(false);
		this.noButton.gameObject.SetActive(false);
		this.collectButton.gameObject.SetActive(true);
	}

	protected override void NoButtonClickHandler() {

		base.NoButtonClickHandler();

		MonoSingleton<RewardManager>.Instance.HasAskedForRating = true;
	}
}
