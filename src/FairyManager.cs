/*
 * Update drives everything: it first ends an expired boost, then, only while the game is Playing,
 * the fairy is unlocked and no fairy is flying, it either draws the next send time or sends the
 * fairy once that time has come. SendFairy fills the Fairy with a kind and payload, and the
 * fairy's OnTapped event returns control to FairyTappedHandler, which gives the bonus, goes
 * through a rewarded ad, or opens the offer pop-up. Shared state links the calls: isScheduled
 * restarts the countdown, lastOfferTime spaces offers, LastBonus limits repeats, and activeBoost
 * with boostEndTime tracks the one running boost. PrestigeReset clears the boost and the
 * countdown.
 */
using System;
using Evmevan.APCP;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Sends the fairy across the screen every minInterval..maxInterval seconds of play once the
/// player has gone far enough, choosing what it carries from FairySettings: basic bonuses at
/// first, ad bonuses (normal, or premium by premiumChance) from the advanced distance on, and now
/// and then a shop offer. Catching it gives a basic bonus at once, asks to watch an ad for an ad
/// bonus, or opens the offer's pop-up. Settings come from the scene or "Settings/FairySettings".
/// </summary>
public class FairyManager : MonoSingleton<FairyManager>
{
    /// <summary>
    /// Placement name passed to the rewarded video call in WatchAdForBonus.
    /// </summary>
    public const string AD_PLACEMENT = "fairy";
    public const string SETTINGS_PATH = "Settings/FairySettings";

    public FairySettings settings;
    public Fairy fairy;
    /// <summary>Seconds a timed bonus (damage or gold boost) lasts.</summary>
    public float boostDuration = 60f;
    public int damageBoostPercent = 100;
    public int goldBoostPercent = 100;
    public int goldCoinCount = 10;

    public int FairiesCaught { get; private set; }
    public float NextFairyTime { get; private set; }
    public Fairy.Bonus? LastBonus { get; private set; }

    /// <summary>
    /// The Stat currently added to GlobalStatSystem, or null; at most one boost is held at a time.
    /// </summary>
    Stat activeBoost;
    float boostEndTime;
    /// <summary>
    /// Negative infinity lets the very first offer pass the cooldown check.
    /// </summary>
    float lastOfferTime = float.NegativeInfinity;
    bool isScheduled;

    public FairySettings Settings
    {
        // The scene reference is tried first, then the resource; the fallback object is cached in
        // settings, so it is created once, and its empty pools keep the Length reads in SendFairy
        // from failing.
        get
        {
            if (settings == null)
            {
                settings = Resources.Load<FairySettings>(SETTINGS_PATH);
            }
            if (settings == null)
            {
                settings = ScriptableObject.CreateInstance<FairySettings>();
                settings.basicBonuses = new FairyBonusData[0];
                settings.normalBonuses = new FairyBonusData[0];
                settings.premiumBonuses = new FairyBonusData[0];
                settings.offers = new FairyOfferData[0];
                settings.minInterval = 60f;
                settings.maxInterval = 120f;
            }
            return settings;
        }
    }

    public bool IsUnlocked
    {
        // Any prestige unlocks the fairy no matter how little progress the current run has.
        get { return PlayerSystem.Instance.PrestigeCount > 0 || PlayerSystem.Instance.Progress >= FormulaSettings.Instance.gameVars.fairyBasicUnlockProgressRequirement; }
    }

    public bool IsAdvancedUnlocked
    {
        get { return PlayerSystem.Instance.PrestigeCount > 0 || PlayerSystem.Instance.Progress >= FormulaSettings.Instance.gameVars.fairyAdvancedUnlockProgressRequirement; }
    }

    public bool IsFairyFlying
    {
        get { return fairy != null && fairy.IsFlying; }
    }

    void Update()
    {
        // This check comes before the early return, so a boost ends on time even while the game is
        // not Playing or a fairy is flying.
        if (activeBoost != null && Time.time >= boostEndTime)
        {
            EndBoost();
        }

        if (MonoSingleton<GameManager>.Instance.CurrentGameState != GameManager.GameState.Playing || !IsUnlocked || IsFairyFlying)
        {
            return;
        }
        // isScheduled is false after each send, so the next interval only starts counting on the
        // first frame after the fairy has finished and play has resumed.
        if (!isScheduled)
        {
            ScheduleNextFairy();
        }
        else if (Time.time >= NextFairyTime)
        {
            SendFairy();
        }
    }

    public void ScheduleNextFairy()
    {
        FairySettings s = Settings;
        // The float Random.Range includes both ends; with minInterval 60 and maxInterval 120 the
        // fairy comes 60 to 120 seconds from now, and a maxInterval of 30 is raised to 60, giving
        // exactly 60.
        NextFairyTime = Time.time + Random.Range(s.minInterval, Mathf.Max(s.minInterval, s.maxInterval));
        isScheduled = true;
    }

    /// <summary>Sends the fairy now, choosing what it carries.</summary>
    public void SendFairy()
    {
        isScheduled = false;
        FairySettings s = Settings;
        Fairy carrier = GetFairy();

        // Random.Range(0, 100) gives 0 to 99, so offerFairyBaseChance works as a percent: 25 lets
        // 25 of the 100 values through. Offers are checked before any bonus.
        if (s.offers != null && s.offers.Length > 0
            && PlayerSystem.Instance.Progress >= s.offerFairyUnlockProgressRequirement
            && Time.time - lastOfferTime >= s.offerFairyCooldown
            && Random.Range(0, 100) < s.offerFairyBaseChance)
        {
            Fairy.Offer[] offers;
            int[] offerWeights;
            s.GetOffers(out offers, out offerWeights);
            lastOfferTime = Time.time;
            carrier.Fly(Fairy.Kind.Offer, Fairy.Bonus.SmallGold, RandomEx.WeightedChoice(offers, offerWeights));
            return;
        }

        Fairy.Bonus[] bonuses;
        int[] weights;
        // Ad bonuses are the default; only the basic pool, or an empty pool, makes a plain bonus
        // given on tap.
        Fairy.Kind kind = Fairy.Kind.AdBonus;
        // premiumChance is a percent drawn like the offer chance; without the advanced unlock or
        // with an empty premium pool, the normal pool is tried next.
        if (IsAdvancedUnlocked && Random.Range(0, 100) < s.premiumChance && s.premiumBonuses.Length > 0)
        {
            s.GetPremiumBonuses(out bonuses, out weights);
        }
        else if (IsAdvancedUnlocked && s.normalBonuses.Length > 0)
        {
            s.GetNormalBonuses(out bonuses, out weights);
        }
        else
        {
            s.GetBasicBonuses(out bonuses, out weights);
            kind = Fairy.Kind.Bonus;
        }

        Fairy.Bonus bonus = Fairy.Bonus.SmallGold;
        if (bonuses.Length > 0)
        {
            bonus = RandomEx.WeightedChoice(bonuses, weights);
            // A bonus that may not come twice in a row is re-drawn a few times.
            for (int i = 0; i < 5 && LastBonus.HasValue && bonus == LastBonus.Value && !CanAppearConsecutively(bonus); i++)
            {
                // After five re-draws the last draw is kept even if it repeats, so a pool holding
                // a single bonus still returns that same bonus.
                bonus = RandomEx.WeightedChoice(bonuses, weights);
            }
        }
        else
        {
            // With an empty pool the fairy carries SmallGold as a plain bonus, whichever pool was
            // chosen.
            kind = Fairy.Kind.Bonus;
        }
        // Offer fairies return before this, so an offer in between leaves the repeat check against
        // the previous bonus.
        LastBonus = bonus;
        carrier.Fly(kind, bonus, default(Fairy.Offer));
    }

    Fairy GetFairy()
    {
        if (fairy == null)
        {
            fairy = new GameObject("Fairy").AddComponent<Fairy>();
        }
        // Removing before adding keeps exactly one subscription however often GetFairy runs.
        fairy.OnTapped -= FairyTappedHandler;
        fairy.OnTapped += FairyTappedHandler;
        return fairy;
    }

    void FairyTappedHandler(Fairy caught)
    {
        FairiesCaught++;
        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedFairiesActivated, 1);
        // Without a UIManager an ad bonus goes straight to the ad, and a caught offer does
        // nothing.
        bool hasUI = MonoSingleton<UIManager>.isInstanceReady;
        switch (caught.CurrentKind)
        {
            case Fairy.Kind.Bonus:
                GiveBonus(caught.CurrentBonus);
                break;
            case Fairy.Kind.AdBonus:
                // The bonus is copied into a local so the pop-up's action keeps it even if the
                // fairy is sent again before the player answers.
                Fairy.Bonus bonus = caught.CurrentBonus;
                if (hasUI)
                {
                    MonoSingleton<UIManager>.Instance.ShowFairyAdPopUp(bonus, () => WatchAdForBonus(bonus));
                }
                else
                {
                    WatchAdForBonus(bonus);
                }
                break;
            case Fairy.Kind.Offer:
                if (hasUI)
                {
                    MonoSingleton<UIManager>.Instance.ShowFairyOfferPopUp(caught.CurrentOffer, GetFairyOfferData(caught.CurrentOffer).popUpType);
                }
                break;
        }
    }

    /// <summary>Shows a rewarded ad; the bonus is collected only when the ad was watched.</summary>
    public void WatchAdForBonus(Fairy.Bonus bonus)
    {
        // Only a watched ad counts: it advances the WatchAd objective once, then, with a UI, the
        // bonus waits for the collect pop-up's action, which also closes the FAIRY_AD pop-up.
        APCPAgent.Instance.showRewardedVideo(AD_PLACEMENT, watched =>
        {
            if (!watched)
            {
                return;
            }
            MonoSingleton<MissionManager>.Instance.UpdateObjective(MissionManager.Objective.WatchAd, 1);
            if (MonoSingleton<UIManager>.isInstanceReady)
            {
                MonoSingleton<UIManager>.Instance.ShowFairyCollectPopUp(() =>
                {
                    GiveBonus(bonus);
                    PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.FAIRY_AD);
                });
            }
            else
            {
                GiveBonus(bonus);
            }
        });
    }

    /// <summary>Gives a bonus: gold as the current level's monster gold times the settings' multiplier, gems, or a timed boost.</summary>
    public void GiveBonus(Fairy.Bonus bonus)
    {
        FairySettings s = Settings;
        switch (bonus)
        {
            case Fairy.Bonus.SmallGold:
            case Fairy.Bonus.LargeGold:
                BigNumber gold = GetBonusGold(bonus);
                PlayerSystem.Instance.AddGold(gold);
                // The coins burst from where the fairy was caught, or from the origin when there
                // is no fairy.
                Vector3 from = fairy != null ? fairy.transform.position : Vector3.zero;
                MonoSingleton<CoinManager>.Instance.CreateCoinBurst(gold, from, goldCoinCount);
                break;
            case Fairy.Bonus.SmallGems:
            case Fairy.Bonus.LargeGems:
                // The casts drop any fraction of the configured gem amounts.
                int gems = bonus == Fairy.Bonus.SmallGems ? (int)s.smallGemAmount : (int)s.largeGemAmount;
                PlayerSystem.Instance.AddGems(gems);
                PlayerSystem.Instance.AddDisplayedGems(gems);
                break;
            case Fairy.Bonus.DamageBoost:
                // Boost percents come from this component, not from FairySettings.
                StartBoost(new Stat(Stat.Type.AllCreatureDamageIncrease, damageBoostPercent));
                break;
            case Fairy.Bonus.GoldBoost:
                StartBoost(new Stat(Stat.Type.GoldDropped, goldBoostPercent));
                break;
        }

        FairyBonusData data = FindBonusData(bonus);
        // The analytics event falls back to the enum name, e.g. "Fairy:LargeGems".
        AnalyticsManager.SendDesignEvent("Fairy:" + (data != null && !string.IsNullOrEmpty(data.analyticsName) ? data.analyticsName : bonus.ToString()));
    }

    public BigNumber GetBonusGold(Fairy.Bonus bonus)
    {
        int multiplier = bonus == Fairy.Bonus.LargeGold ? (int)Settings.largeGoldMultiplier : (int)Settings.smallGoldMultiplier;
        // Example: monster gold 500 with a small multiplier of 3 gives 1500; a multiplier of 0 or
        // less counts as 1, and the result never goes below one gold.
        return BigNumber.Max(PlayerSystem.Instance.GetCurrentLevelMonsterGold() * Mathf.Max(1, multiplier), BigNumber.ONE);
    }

    /// <summary>A new boost replaces a running one and restarts the time.</summary>
    void StartBoost(Stat boost)
    {
        // Removing the old stat first keeps two boosts from stacking in GlobalStatSystem.
        EndBoost();
        activeBoost = boost;
        boostEndTime = Time.time + boostDuration;
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(boost);
    }

    void EndBoost()
    {
        if (activeBoost != null)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(activeBoost);
            activeBoost = null;
        }
    }

    bool CanAppearConsecutively(Fairy.Bonus bonus)
    {
        FairyBonusData data = FindBonusData(bonus);
        return data == null || data.canAppearConsecutively;
    }

    /// <summary>The bonus's data from any pool (basic, normal, premium), or null.</summary>
    public FairyBonusData FindBonusData(Fairy.Bonus bonus)
    {
        FairySettings s = Settings;
        // Pools are searched premium, normal, basic and the first match wins, so a bonus listed in
        // several pools uses its premium data.
        FairyBonusData[][] pools = { s.premiumBonuses, s.normalBonuses, s.basicBonuses };
        foreach (FairyBonusData[] pool in pools)
        {
            for (int i = 0; pool != null && i < pool.Length; i++)
            {
                if (pool[i] != null && pool[i].bonus == bonus)
                {
                    return pool[i];
                }
            }
        }
        return null;
    }

    string GetBonusValueString(Fairy.Bonus bonus)
    {
        switch (bonus)
        {
            case Fairy.Bonus.SmallGold:
            case Fairy.Bonus.LargeGold:
                return GetBonusGold(bonus).ToGameDisplayString(true);
            case Fairy.Bonus.SmallGems:
                return ((int)Settings.smallGemAmount).ToString();
            case Fairy.Bonus.LargeGems:
                return ((int)Settings.largeGemAmount).ToString();
            case Fairy.Bonus.DamageBoost:
                return damageBoostPercent.ToString();
            default:
                return goldBoostPercent.ToString();
        }
    }

    public string GetFairyBonusAdTitle(Fairy.Bonus bonus)
    {
        FairyBonusData data = FindBonusData(bonus);
        return data != null ? data.AdTitle : bonus.ToString();
    }

    public string GetFairyBonusAdDescription(Fairy.Bonus bonus)
    {
        FairyBonusData data = FindBonusData(bonus);
        string format = data != null ? data.AdDescriptionFormat : "{0}";
        // {0} is the bonus value and {1} the boost seconds: a format "{0}% for {1}s" with damage
        // boost 100 and boostDuration 60 reads "100% for 60s".
        return string.Format(format, GetBonusValueString(bonus), Mathf.RoundToInt(boostDuration));
    }

    /// <summary>
    /// The offer's data. Its shop items may be named by their short key: they are turned into the store
    /// id (the shop's prefix and the key, as LimitedOfferPopUp builds it) that the offer pop-ups look up.
    /// </summary>
    public FairyOfferData GetFairyOfferData(Fairy.Offer offer)
    {
        // The conversion of identifiers runs on every call, so callers always get ids looked up
        // against the current shop.
        FairyOfferData data = Settings.GetOfferData(offer);
        data.shopItemIdentifier = ToShopIdentifier(data.shopItemIdentifier);
        data.relatedShopItemIdentifier = ToShopIdentifier(data.relatedShopItemIdentifier);
        return data;
    }

    static string ToShopIdentifier(string id)
    {
        // An id the shop already knows, or an empty one, is kept; otherwise the built store id is
        // used only if the shop knows it, else the id is returned unchanged.
        if (string.IsNullOrEmpty(id) || MonoSingleton<ShopManager>.Instance.FindItem(id) != null)
        {
            return id;
        }
        string identifier = LimitedOfferPopUp.ShopIdentifier(id);
        return identifier != null && MonoSingleton<ShopManager>.Instance.FindItem(identifier) != null ? identifier : id;
    }

    public string GetFairyOfferTitle(Fairy.Offer offer)
    {
        return GetFairyOfferData(offer).OfferTitle;
    }

    public string GetFairyOfferDescription(Fairy.Offer offer)
    {
        FairyOfferData data = GetFairyOfferData(offer);
        ShopItem item = MonoSingleton<ShopManager>.Instance.FindItem(data.shopItemIdentifier);
        // When the item is not in the shop the price slot is filled with an empty string.
        return string.Format(data.OfferDescriptionFormat, item != null ? item.FormattedPrice : string.Empty);
    }

    /// <summary>Buys the offer's shop item; its pop-up closes once the purchase went through.</summary>
    public void BuyFairyOffer(Fairy.Offer offer)
    {
        FairyOfferData data = GetFairyOfferData(offer);
        ShopItem item = MonoSingleton<ShopManager>.Instance.FindItem(data.shopItemIdentifier);
        if (item == null)
        {
            // With no matching shop item the request is dropped without any message.
            return;
        }
        MonoSingleton<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, verifiedProduct =>
        {
            AnalyticsManager.SendDesignEvent("FairyOffer:" + (string.IsNullOrEmpty(data.analyticsName) ? offer.ToString() : data.analyticsName));
            PopUpManager.Instance.HidePopUp(data.popUpType);
        });
    }

    /// <summary>Ends a running boost and sends the fairy away (prestige).</summary>
    public void PrestigeReset()
    {
        EndBoost();
        if (fairy != null)
        {
            fairy.Hide();
        }
        // Clearing isScheduled makes the next eligible frame draw a fresh interval; FairiesCaught,
        // LastBonus and the offer cooldown are kept.
        isScheduled = false;
    }
}
