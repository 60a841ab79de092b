using Evmevan.APCP;
using UnityEngine;

/// <summary>
/// Interstitial ads and the "more games" link. An interstitial is asked of the ads agent only with
/// a chance, not too often, and never for a player with an active VIP subscription.
/// </summary>
public class AdManager : MonoSingleton<AdManager>
{
    /// <summary>Chance (0 to 1) that a call to ShowInterstitialWithChance asks for an ad.</summary>
    [Range(0f, 1f)]
    public float interstitialChance = 0.3f;

    /// <summary>Least time, in real seconds, between two interstitial requests.</summary>
    public float minInterstitialInterval = 90f;

    /// <summary>The page the "more games" button opens.</summary>
    public string moreGamesUrl = "http://evmevan.com/";

    /// <summary>Real time of the last interstitial request; below zero while none was made.</summary>
    public float LastInterstitialTime { get; private set; } = -1f;

    /// <summary>False while ads are off: the player has an active VIP subscription.</summary>
    public bool AreAdsEnabled
    {
        get
        {
            if (MonoSingleton<ShopManager>.isInstanceReady)
            {
                var vipItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
                if (vipItem != null && vipItem.IsActive)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>True when enough time has passed since the last request for another one.</summary>
    public bool IsInterstitialCooldownOver
    {
        get { return LastInterstitialTime < 0f || Time.realtimeSinceStartup - LastInterstitialTime >= minInterstitialInterval; }
    }

    /// <summary>
    /// Rolls interstitialChance and, when it hits, ads are on and the cooldown is over, asks the
    /// ads agent for an interstitial at placement. Returns whether the ad was requested.
    /// </summary>
    public bool ShowInterstitialWithChance(string placement)
    {
        if (!AreAdsEnabled || !IsInterstitialCooldownOver)
        {
            return false;
        }
        if (Random.value >= interstitialChance)
        {
            return false;
        }
        ShowInterstitial(placement);
        return true;
    }

    /// <summary>Asks the ads agent for an interstitial at placement now.</summary>
    public void ShowInterstitial(string placement)
    {
        LastInterstitialTime = Time.realtimeSinceStartup;
        APCPAgent.Instance.showInterstitial(placement, shown =>
        {
            AnalyticsManager.SendDesignEvent("Ads:Interstitial:" + placement + (shown ? ":Shown" : ":NotShown"));
        });
    }

    /// <summary>Opens the page listing the maker's other games.</summary>
    public void ShowMoreGames()
    {
        Application.OpenURL(moreGamesUrl);
    }
}
