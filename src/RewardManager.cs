/*
 * Grants in-game rewards and tracks one-time flags for social follows and the rate-the-app prompt.
 * GiveReward branches on the reward item's type, takes the count from GetRewardAmount, credits the
 * matching system (player, crystal, skill or coop managers) and returns a RewardData recording
 * what was given; gold and crystal grants return subclasses that carry the concrete gold value or
 * crystal entries. The four follow methods each check their own flag, grant the shared follow
 * reward, send an analytics event and then set the flag. init must run before any grant, because
 * it loads the reward settings and registers with the save system under "Reward"; GetSaveGameData
 * and LoadSaveGameData then store the five flags as JSON.
 */
using UnityEngine;
using Newtonsoft.Json;
public class RewardManager : MonoSingleton<RewardManager>, ISaveGameDataHandler {
    /// <summary>
    /// Cached rating flag. While it is false, the HasAskedForRating getter keeps checking
    /// PlayerPrefs, so false means "not known to be asked" rather than "never asked".
    /// </summary>
    private bool _hasAskedForRating = false;
    /// <summary>
    /// Stays null until init runs. RateAppReward, FollowReward and every Give method dereference
    /// it.
    /// </summary>
    private FormulaSettings.RewardVariables rewardVars;

    /// <summary>
    /// The follow flags change only through their Give method or LoadSaveGameData; the setters are
    /// private.
    /// </summary>
    public bool IsFollowFacebookRewarded { get; private set; }

    public bool IsFollowTwitterRewarded { get; private set; }

    public bool IsFollowYoutubeRewarded { get; private set; }

    public bool IsFollowInstagramRewarded { get; private set; }

    /// <summary>
    /// True once the tutorial has gifted its large gold amount and the rating prompt has not been
    /// shown yet.
    /// </summary>
    public bool ShouldAskForRating {
        get {
            return MonoSingleton<TutorialManager>.Instance.HasGiftedMassiveGold && !HasAskedForRating;
        }
    }

    /// <summary>
    /// The getter loads the PlayerPrefs key lazily and only while the cached value is false, so
    /// once it reads true it stays true for the session. The setter changes only memory, so setting
    /// false does not stick while the preference holds 1: the next read reloads it.
    /// </summary>
    public bool HasAskedForRating {
        get {
            if (!_hasAskedForRating) {
                if (PlayerPrefs.HasKey("RATE_US_POPUP")) {
                    // Only a stored value of exactly 1 counts as asked. Any other value leaves the
                    // flag false, so later reads check the key again.
                    _hasAskedForRating = PlayerPrefs.GetInt("RATE_US_POPUP", 0) == 1;
                }
            }
            return _hasAskedForRating;
        }
        set {
            _hasAskedForRating = value;
        }
    }
    public RewardItemData RateAppReward {
        get {
            return rewardVars.rateReward;
        }
    }

    public RewardItemData FollowReward {
        get {
            return rewardVars.followReward;
        }
    }
    /// <summary>
    /// Settings are loaded before registering, so any save callback the registration triggers finds
    /// rewardVars already set.
    /// </summary>
    protected override void init() {
        base.init();

        rewardVars = FormulaSettings.Instance.rewardVars;
        SaveGameSystem.Instance.RegisterSaveGameData("Reward", this);
    }

    /// <summary>
    /// Each branch builds its RewardData before crediting anything, so the result matches what was
    /// granted. The caller gets a typed descriptor it can cast to GoldRewardData or
    /// CrystalRewardData depending on type.
    /// </summary>
    public RewardData GiveReward(RewardItemData rewardItem) {

        RewardData rewardData = null;
        try {
            switch (rewardItem.type) {
                case RewardItemData.RewardType.GoldByMonster:
                    rewardData = new GoldRewardData();
                    rewardData.type = rewardItem.type;

                    // For this type, amount is a percentage of the current level's monster gold,
                    // not a gold value.
                    rewardData.amount = rewardItem.GetRewardAmount();

                    //give gold
                    BigNumber rewardMonsterGold = PlayerSystem.Instance.GetCurrentLevelMonsterGold();
                    // Example: monster gold 2500 and amount 40 gives 2500 / 100 * 40 = 1000. With
                    // monster gold 1 and amount 10 the result is 0.1, which rounds to 0, and Max
                    // raises it to 1, so the player always gets at least one gold.
                    rewardMonsterGold = (rewardMonsterGold / 100f) * rewardData.amount;
                    rewardMonsterGold = BigNumber.Max(BigNumber.Round(rewardMonsterGold), BigNumber.ONE);
                    PlayerSystem.Instance.AddGold(rewardMonsterGold);

                    (rewardData as GoldRewardData).goldAmount = rewardMonsterGold;
                    break;
                case RewardItemData.RewardType.Gem:
                    rewardData = new RewardData();
                    rewardData.type = rewardItem.type;

                    rewardData.amount = rewardItem.GetRewardAmount();

                    PlayerSystem.Instance.AddGems(rewardData.amount);
                    break;
                case RewardItemData.RewardType.Relic:
                    rewardData = new RewardData();
                    rewardData.type = rewardItem.type;

                    rewardData.amount = rewardItem.GetRewardAmount();

                    PlayerSystem.Instance.AddRelics(rewardData.amount);
                    break;
                case RewardItemData.RewardType.Crystal:
                    rewardData = new CrystalRewardData();
                    rewardData.type = rewardItem.type;

                    rewardData.amount = rewardItem.GetRewardAmount();

                    // One random new crystal per unit of amount. Each crystal is acquired as soon
                    // as it is picked, and an amount of 0 gives an empty list.
                    CrystalData[] randomCrystalCountList = new CrystalData[rewardData.amount];
                    for (int i = 0; i < rewardData.amount; i++) {
                        randomCrystalCountList[i] = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
                        MonoSingleton<CrystalManager>.Instance.AcquireCrystal(randomCrystalCountList[i]);
                    }
                    (rewardData as CrystalRewardData).crystalDataList = randomCrystalCountList;
                    break;
                case RewardItemData.RewardType.SkillPoint:
                    rewardData = new RewardData();
                    rewardData.type = rewardItem.type;

                    rewardData.amount = rewardItem.GetRewardAmount();

                    MonoSingleton<SkillManager>.Instance.AddSkillPoints(rewardData.amount);
                    MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, rewardData.amount);
                    break;
                case RewardItemData.RewardType.Chest:
                    rewardData = new RewardData();
                    rewardData.type = rewardItem.type;

                    rewardData.amount = rewardItem.GetRewardAmount();

                    MonoSingleton<CoopManager>.Instance.AddChest(rewardData.amount);
                    MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedChestsRewarded, rewardData.amount);
                    break;
                case RewardItemData.RewardType.EventChest:
                    rewardData = new RewardData();
                    rewardData.type = rewardItem.type;

                    rewardData.amount = rewardItem.GetRewardAmount();

                    MonoSingleton<CoopManager>.Instance.AddEventChest(rewardData.amount);
                    MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedEventChestsRewarded, rewardData.amount);
                    break;

                // Only records the type and amount; nothing is credited in this method for this
                // type.
                case RewardItemData.RewardType.EventInstantChest:
                    rewardData = new RewardData();
                    rewardData.type = rewardItem.type;

                    rewardData.amount = rewardItem.GetRewardAmount();
                    break;
                case RewardItemData.RewardType.AmethystCrystalSet:
                    rewardData = new CrystalRewardData();
                    rewardData.type = rewardItem.type;

                    rewardData.amount = rewardItem.GetRewardAmount();
                    // A set gives one entry with count 1 for every crystal of the type, repeated
                    // amount times. Example: 3 amethyst crystals and amount 2 gives 6 entries.
                    // Index (i-1)*3+j fills 0..2 for the first set and 3..5 for the second.
                    CrystalData[] crystals = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Amethyst);

                    CrystalData[] crystalList = new CrystalData[crystals.Length * rewardData.amount];

                    for (int i = 1; i <= rewardData.amount; i++) {
                        for (int j = 0; j < crystals.Length; j++) {
                            int index = (i - 1) * crystals.Length + j;
                            // Fresh objects copy only crystalIndex, so the returned list does not
                            // share the manager's own CrystalData instances.
                            crystalList[index] = new CrystalData();
                            crystalList[index].crystalIndex = crystals[j].crystalIndex;
                            crystalList[index].crystalCount = 1;
                        }
                    }

                    (rewardData as CrystalRewardData).crystalDataList = crystalList;

                    // Unlike the single-crystal case, the whole list is acquired in one batch call
                    // after it is built.
                    MonoSingleton<CrystalManager>.Instance.AcquireCrystal(crystalList);
                    break;
                case RewardItemData.RewardType.EmeraldCrystalSet:
                    rewardData = new CrystalRewardData();
                    rewardData.type = rewardItem.type;

                    rewardData.amount = rewardItem.GetRewardAmount();
                    // Same layout as the amethyst set, reusing the locals declared there.
                    crystals = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Emerald);

                    crystalList = new CrystalData[crystals.Length * rewardData.amount];

                    for (int i = 1; i <= rewardData.amount; i++) {
                        for (int j = 0; j < crystals.Length; j++) {
                            int index = (i - 1) * crystals.Length + j;
                            crystalList[index] = new CrystalData();
                            crystalList[index].crystalIndex = crystals[j].crystalIndex;
                            crystalList[index].crystalCount = 1;
                        }
                    }
                    (rewardData as CrystalRewardData).crystalDataList = crystalList;

                    MonoSingleton<CrystalManager>.Instance.AcquireCrystal(crystalList);
                    break;
                case RewardItemData.RewardType.GarnetCrystalSet:
                    rewardData = new CrystalRewardData();
                    rewardData.type = rewardItem.type;

                    rewardData.amount = rewardItem.GetRewardAmount();
                    crystals = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Garnet);

                    crystalList = new CrystalData[crystals.Length * rewardData.amount];

                    for (int i = 1; i <= rewardData.amount; i++) {
                        for (int j = 0; j < crystals.Length; j++) {
                            int index = (i - 1) * crystals.Length + j;
                            crystalList[index] = new CrystalData();
                            crystalList[index].crystalIndex = crystals[j].crystalIndex;
                            crystalList[index].crystalCount = 1;
                        }
                    }
                    (rewardData as CrystalRewardData).crystalDataList = crystalList;

                    MonoSingleton<CrystalManager>.Instance.AcquireCrystal(crystalList);
                    break;

                case RewardItemData.RewardType.BurrowerCrab:
                    rewardData = new RewardData();
                    rewardData.type = rewardItem.type;
                    rewardData.amount = rewardItem.GetRewardAmount();

                    PlayerSystem.Instance.AddBurrowCrabCount(rewardData.amount);
                    MonoSingleton<UIManager>.Instance.UpdateLaunchBurrowCrabButton();
                    break;
                case RewardItemData.RewardType.SeasonSkin:
                    rewardData = new RewardData();
                    rewardData.type = rewardItem.type;
                    rewardData.amount = rewardItem.GetRewardAmount();

                    // The slot is looked up before the skins are unlocked, but IsLocked is read
                    // afterwards.
                    SpecialCreatureSlot evmevanCrabSlot = SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab);


                    // The faction picks which of the two skin keys is unlocked.
                    if (PlayerSystem.Instance.IsFirstFaction) {
                        SpecialCreatureSystem.Instance.UnlockSpecialSkins("TRADEWAR2019_1");
                    } else {
                        SpecialCreatureSystem.Instance.UnlockSpecialSkins("TRADEWAR2019_2");
                    }

                    // If the crab slot is still locked, its offer date is reset and the offer
                    // button shown.
                    if (evmevanCrabSlot.IsLocked) {
                        PlayerSystem.Instance.ResetEvmevanCrabOfferDate();
                        MonoSingleton<UIManager>.Instance.ShowEvmevanCrabOfferButton(true);
                    }


                    break;
                case RewardItemData.RewardType.FortuneGem:

                    rewardData = new CrystalRewardData();
                    rewardData.type = rewardItem.type;
                    rewardData.amount = rewardItem.GetRewardAmount();
                    CrystalData[] randomCrystalCountList_1 = new CrystalData[rewardData.amount];
                    for (int i = 0; i < rewardData.amount; i++) {

                        // The minimum-crystal set is fetched again on every pass, after the
                        // previous acquisition. Choice picks one entry and a clone is stored, so
                        // the returned list holds copies.
                        var minCrystals = MonoSingleton<CrystalManager>.Instance.GetMinCrystals();
                        var minCrystal = minCrystals.Choice<CrystalData>();
                        var crystalClone = minCrystal.Clone();

                        randomCrystalCountList_1[i] = crystalClone;
                        MonoSingleton<CrystalManager>.Instance.AcquireCrystal(randomCrystalCountList_1[i]);
                    }

                    (rewardData as CrystalRewardData).crystalDataList = randomCrystalCountList_1;
                    break;
                // Unhandled types return a descriptor with the amount but credit nothing.
                default:
                    rewardData = new RewardData();
                    rewardData.type = rewardItem.type;
                    rewardData.amount = rewardItem.GetRewardAmount();
                    break;
            }

        } catch (System.OutOfMemoryException e) {
            // Only OutOfMemoryException is caught; other exceptions propagate to the caller. If
            // the failure came before the descriptor was built, a plain one is made so the result
            // is not null. Otherwise the partly filled object is returned, and some credits may
            // already have been applied.
            if (rewardData == null) {
                rewardData = new RewardData();
                rewardData.type = rewardItem.type;
                rewardData.amount = rewardItem.GetRewardAmount();
            }
            Debug.LogErrorFormat("{0}. {1}:{2}. {3} ", e.Message, rewardItem.type.ToString(), rewardItem.amount, e.StackTrace);
        }

        return rewardData;
    }

    /// <summary>
    /// Returns true only on the first grant. The flag is set after GiveReward and the analytics
    /// call, so an exception in either leaves it unset and the reward can be tried again.
    /// </summary>
    public bool GiveFacebookReward() {
        if (!IsFollowFacebookRewarded) {

            GiveReward(rewardVars.followReward);
            // Logged as a source of the "Pearl" resource, with the amount read again from the
            // follow reward item.
            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", rewardVars.followReward.GetRewardAmount(), "PlayerReward", "FollowFacebook");
            IsFollowFacebookRewarded = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same pattern as the Facebook reward, with its own flag and event label.
    /// </summary>
    public bool GiveTwitterReward() {
        if (!IsFollowTwitterRewarded) {

            GiveReward(rewardVars.followReward);
            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", rewardVars.followReward.GetRewardAmount(), "PlayerReward", "FollowTwitter");
            IsFollowTwitterRewarded = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same pattern as the Facebook reward, with its own flag and event label.
    /// </summary>
    public bool GiveInstagramReward() {
        if (!IsFollowInstagramRewarded) {

            GiveReward(rewardVars.followReward);
            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", rewardVars.followReward.GetRewardAmount(), "PlayerReward", "FollowInstagram");
            IsFollowInstagramRewarded = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same pattern as the Facebook reward, with its own flag and event label.
    /// </summary>
    public bool GiveYoutubeReward() {
        if (!IsFollowYoutubeRewarded) {

            GiveReward(rewardVars.followReward);
            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", rewardVars.followReward.GetRewardAmount(), "PlayerReward", "FollowYoutube");
            IsFollowYoutubeRewarded = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Has no guard flag and does not set HasAskedForRating, so every call grants the rate reward
    /// again.
    /// </summary>
    public void GiveRateAppReward() {
        GiveReward(rewardVars.rateReward);
        AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", rewardVars.rateReward.GetRewardAmount(), "PlayerReward", "RateApp");
    }

    /// <summary>
    /// Reading HasAskedForRating here may consult PlayerPrefs, so the saved Rate value includes a
    /// prompt recorded only there.
    /// </summary>
    public string GetSaveGameData() {
        return JsonConvert.SerializeObject(new RewardManagerSaveData() {
            Facebook = IsFollowFacebookRewarded,
                Twitter = IsFollowTwitterRewarded,
                Instagram = IsFollowInstagramRewarded,
                Youtube = IsFollowYoutubeRewarded,
                Rate = HasAskedForRating
        });
    }

    /// <summary>
    /// versionNumber is not used. All five flags are overwritten, and if the JSON deserializes to
    /// null, reading its fields throws. Assigning Rate = false still lets a stored PlayerPrefs
    /// value of 1 win on the next read.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString) {
        RewardManagerSaveData data = JsonConvert.DeserializeObject<RewardManagerSaveData>(dataString);
        IsFollowFacebookRewarded = data.Facebook;
        IsFollowTwitterRewarded = data.Twitter;
        IsFollowInstagramRewarded = data.Instagram;
        IsFollowYoutubeRewarded = data.Youtube;
        HasAskedForRating = data.Rate;
    }
}
/// <summary>
/// Describes one grant. amount is the item's reward amount, which for GoldByMonster is a percentage
/// rather than the gold paid.
/// </summary>
public class RewardData {
    public RewardItemData.RewardType type;
    public int amount;
}
/// <summary>
/// goldAmount is the rounded gold actually added, at least 1.
/// </summary>
public class GoldRewardData : RewardData {
    public BigNumber goldAmount;
}
/// <summary>
/// Holds one entry per crystal acquired by the grant, in the order they were added.
/// </summary>
public class CrystalRewardData : RewardData {
    public CrystalData[] crystalDataList;
}
