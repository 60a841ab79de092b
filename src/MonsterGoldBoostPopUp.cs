using Evmevan.APCP;
using UnityEngine;

/// <summary>
/// The monster gold boost offer (MONSTER_GOLD_BOOST, and MONSTER_GOLD_ABYSS_BOOST after the first
/// prestige): a watched ad raises the boost a level (more monster gold each level, up to its top
/// level) and starts its time again. In the abyss version the watch that brings the boost to its
/// top level also sets off the abyss distance boost. Only a rewarded ad gives anything.
/// </summary>
public class MonsterGoldBoostPopUp : PopUp
{
    public const string AD_PLACEMENT = "monster_gold_boost";

    public SpriteButton watchAdButton;
    public tk2dTextMesh boostText;
    public tk2dTextMesh timeText;
    public GameObject abyssObject;

    private bool isWaitingForAd;

    private MonsterGoldBoostSpecialPowerUp Boost
    {
        get { return MonoSingleton<PowerUpManager>.Instance.monsterGoldBoostSpecialPowerUp; }
    }

    /// <summary>The abyss version: the player has prestiged (as UIManager chooses which to open).</summary>
    public bool IsAbyss
    {
        get { return PlayerSystem.Instance.PrestigeCount > 0; }
    }

    public override bool Init()
    {
        if (base.Init())
        {
            watchAdButton.OnClick += WatchAdButtonClickHandler;
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        Refresh();
    }

    private void Update()
    {
        timeText.SetText(Boost.IsActive ? DateTimeEx.SecondsToHourMinutesString(Mathf.Max(0f, Boost.DurationRemaining)) : string.Empty);
    }

    private void Refresh()
    {
        MonsterGoldBoostSpecialPowerUp boost = Boost;
        int nextLevel = Mathf.Min(boost.level + 1, boost.maxLevel);
        boostText.SetLanguageFormatText("ui_popup_monstergoldboost_textformat_boost", "Game", boost.GoldPercent, boost.goldPercentPerLevel * nextLevel);
        abyssObject.SetActiveWithCheck(IsAbyss);
        watchAdButton.IsEnabled = !isWaitingForAd;
    }

    private void WatchAdButtonClickHandler()
    {
        if (isWaitingForAd)
        {
            return;
        }
        isWaitingForAd = true;
        watchAdButton.IsEnabled = false;
        APCPAgent.Instance.showRewardedVideo(AD_PLACEMENT, watched =>
        {
            isWaitingForAd = false;
            if (watched)
            {
                GiveBoost();
            }
            else
            {
                Refresh();
            }
        });
    }

    private void GiveBoost()
    {
        PlayerSystem.Instance.RecordGoldBoostAdWatched();
        MonoSingleton<MissionManager>.Instance.UpdateObjective(MissionManager.Objective.WatchAd, 1);
        MonsterGoldBoostSpecialPowerUp boost = Boost;
        boost.Activate();

        AbyssDistanceBoostSpecialPowerUp abyss = MonoSingleton<PowerUpManager>.Instance.abyssDistanceBoostSpecialPowerUp;
        if (IsAbyss && boost.level >= boost.maxLevel && !abyss.IsActive)
        {
            abyss.Activate();
        }

        AnalyticsManager.SendDesignEvent("Ads:GoldBoost:Level" + boost.level);
        MonoSingleton<GameManager>.Instance.SaveGame(true);
        HidePopUp();
    }
}
