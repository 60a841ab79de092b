/*
 * Shows four social follow buttons (Facebook, Twitter, Instagram, YouTube). Each button has a
 * label with the follow reward amount, shown while that network's reward is still unclaimed. Init
 * writes the amount into every label once, and PrepareBeforeShowPopUp hides the labels of networks
 * already rewarded and clears the pending flags. A button handler asks RewardManager to grant the
 * reward, sets a pending flag if it was granted, then opens the network's URL. When the app
 * resumes with the popup active, OnApplicationPause hides each flagged label, plays a gem effect
 * at its position and clears the flag.
 */
using UnityEngine;

public class FollowUsPopUp : PopUp
{
	/// <summary>
	/// Label format, e.g. a reward amount of 50 becomes "x50".
	/// </summary>
	private const string FREE_GEM_TEXT_FORMAT = "x{0}";
	public IconText facebookFreeGemText;
	public IconText twitterFreeGemText;
	public IconText instagramFreeGemText;
	public IconText youtubeFreeGemText;

	/// <summary>
	/// Pending flags: an Open*Url handler sets one only when its reward was granted, and
	/// OnApplicationPause consumes it on resume, so the effect plays after the user comes back from
	/// the external link.
	/// </summary>
	private bool isPressingFacebook;
	private bool isPressingTwitter;
	private bool isPressingInstagram;
	private bool isPressingYoutube;

	public override bool Init()
	{
		// Labels are filled only when base initialisation succeeds, and the base result is passed
		// on so callers still see a failure.
		if (base.Init())
		{
			// One reward amount is shared by all four networks, so it is read once and formatted
			// into each label.
			var gemAmount = MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount();

			facebookFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, gemAmount), isLocalized: true, callRefresh: false);
			twitterFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, gemAmount), isLocalized: true, callRefresh: false);
			instagramFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, gemAmount), isLocalized: true, callRefresh: false);
			youtubeFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, gemAmount), isLocalized: true, callRefresh: false);

			return true;
		}
		else
		{
			return false;
		}
	}

	/* Virtual methods */
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();

		// A label stays visible only while its network's follow reward is unclaimed, so claimed
		// networks show no amount.
		facebookFreeGemText.gameObject.SetActiveWithCheck(! MonoSingleton<RewardManager>.Instance.IsFollowFacebookRewarded);
		twitterFreeGemText.gameObject.SetActiveWithCheck(! MonoSingleton<RewardManager>.Instance.IsFollowTwitterRewarded);
		instagramFreeGemText.gameObject.SetActiveWithCheck(! MonoSingleton<RewardManager>.Instance.IsFollowInstagramRewarded);
		youtubeFreeGemText.gameObject.SetActiveWithCheck(! MonoSingleton<RewardManager>.Instance.IsFollowYoutubeRewarded);

		// Cleared on each showing, so a flag left over from an earlier showing cannot fire an
		// effect on the next resume.
		isPressingFacebook = false;
		isPressingTwitter = false;
		isPressingInstagram = false;
		isPressingYoutube = false;
	}

	/* MonoBehaviour methods */
	private void OnApplicationPause(bool isPause)
	{
		// isPause is false when the app resumes. If the popup is not active then, the flags stay
		// set until the next PrepareBeforeShowPopUp clears them, and no effect plays.
		if (this.isActiveAndEnabled && !isPause)
		{
			if (isPressingFacebook)
			{
				facebookFreeGemText.gameObject.SetActiveWithCheck(false);
				// The reward amount is read again from FollowReward, and the effect is placed at
				// the label that was just hidden.
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount(), 10, facebookFreeGemText.transform.position);

				isPressingFacebook = false;
			}
			if (isPressingTwitter)
			{
				twitterFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount(), 10, twitterFreeGemText.transform.position);

				isPressingTwitter = false;
			}
			if (isPressingInstagram)
			{
				instagramFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount(), 10, instagramFreeGemText.transform.position);

				isPressingInstagram = false;
			}
			if (isPressingYoutube)
			{
				youtubeFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount(), 10, youtubeFreeGemText.transform.position);

				isPressingYoutube = false;
			}
		}
	}

	public void OpenFacebookUrl()
	{
		// The reward is requested before the URL opens. The URL opens whether or not a reward was
		// granted, so pressing again after claiming only opens the link.
		var isRewarded = MonoSingleton<RewardManager>.Instance.GiveFacebookReward();
		if (isRewarded)
		{
			isPressingFacebook = true;
		}

		MonoSingleton<UIManager>.Instance.OpenFacebookUrl();
	}

	public void OpenTwitterUrl()
	{
		var isRewarded = MonoSingleton<RewardManager>.Instance.GiveTwitterReward();
		if (isRewarded)
		{
			isPressingTwitter = true;
		}

		MonoSingleton<UIManager>.Instance.OpenTwitterUrl();
	}

	public void OpenYoutubeUrl()
	{
		var isRewarded = MonoSingleton<RewardManager>.Instance.GiveYoutubeReward();
		if (isRewarded)
		{
			isPressingYoutube = true;
		}

		MonoSingleton<UIManager>.Instance.OpenYoutubeUrl();
	}

	public void OpenInstagramUrl()
	{
		var isRewarded = MonoSingleton<RewardManager>.Instance.GiveInstagramReward();
		if (isRewarded)
		{
			isPressingInstagram = true;
		}

		MonoSingleton<UIManager>.Instance.OpenInstagramUrl();
	}
}
