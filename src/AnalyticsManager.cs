using System;
using Evmevan;
using GameAnalyticsSDK;
using UnityEngine;

/// <summary>
/// The game's analytics calls, sent through GameAnalytics: design events (also once-per-player
/// ones), resource flows of the in-game currencies and store purchases.
/// </summary>
public static class AnalyticsManager
{
    public enum ResourceFlowType
    {
        Source,
        Sink,
    }

    private const string UNIQUE_EVENT_PREF_PREFIX = "AnalyticsUniqueEvent_";

    public static void SendDesignEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    /// <summary>
    /// Sends the event only the first time uniqueKey is used on this device; the keys sent are
    /// kept in PlayerPrefs. Returns whether it was sent.
    /// </summary>
    public static bool SendUniqueDesignEvent(string uniqueKey, string eventName)
    {
        string prefKey = UNIQUE_EVENT_PREF_PREFIX + uniqueKey;
        if (PlayerPrefs.GetInt(prefKey, 0) > 0)
        {
            return false;
        }

        PlayerPrefs.SetInt(prefKey, 1);
        PlayerPrefs.Save();
        GameAnalytics.NewDesignEvent(eventName);
        return true;
    }

    /// <summary>
    /// An amount of an in-game currency gained (Source) or spent (Sink), with what it was for.
    /// </summary>
    public static void SendResourceEvent(ResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
    {
        if (amount <= 0f)
        {
            return;
        }

        GAResourceFlowType gaFlowType = flowType == ResourceFlowType.Source ? GAResourceFlowType.Source : GAResourceFlowType.Sink;
        GameAnalytics.NewResourceEvent(gaFlowType, currency, amount, itemType, itemId);
    }

    /// <summary>
    /// A shop purchase. A store item bought through the store is sent as a business event in the
    /// item's currency (in cents); an item paid with gems or gold is sent as a resource sink of
    /// that currency.
    /// </summary>
    public static void SendBusinessEvent(ShopItem item, IAPVerifiedProduct verifiedProduct, string itemType, string itemId)
    {
        if (item == null)
        {
            return;
        }

        if (item.isIAP)
        {
            bool isStoreTransaction = verifiedProduct != null && verifiedProduct != IAPVerifiedProduct.EmptyProduct
                && !string.IsNullOrEmpty(verifiedProduct.productId);
            if (!isStoreTransaction)
            {
                return;
            }

            int amountInCents = (int)Math.Round(item.Price * 100.0);
            string currency = string.IsNullOrEmpty(item.CurrencyCode) ? "USD" : item.CurrencyCode;
            GameAnalytics.NewBusinessEvent(currency, amountInCents, itemType, itemId, "Shop");
        }
        else
        {
            string currency = item.currency == ShopItem.CurrencyType.Gold ? "Gold" : "Pearl";
            SendResourceEvent(ResourceFlowType.Sink, currency, (float)item.Price, itemType, itemId);
        }
    }
}
