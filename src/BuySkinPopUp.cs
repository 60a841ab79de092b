/*
 * Sells a cosmetic skin for a special creature slot for gems. SetSkin stores the slot and skin.
 * PrepareBeforeShowPopUp then fills the icon, texts, cost and premium toggles from them and
 * chooses between the buy button and the not-available button. The yes handler spends the gems,
 * unlocks the skin, plays a purchase effect and refreshes the special creature details popup
 * before hiding. ShowPopUp and HidePopUp add and remove the gem-count listener as a pair.
 */
using System;
using UnityEngine;
using Evmevan;

public class BuySkinPopUp : OptionPopUp
{
    public tk2dTextMesh titleText;
    public tk2dTextMesh descriptionText;
    public tk2dBaseSprite iconSprite;
    public IconText costText;
    public IconText currentGemsText;
    public GameObject buyButtonObject;
    public GameObject notAvailableButtonObject;
    public ToggleSprite[] premiumToggleSpriteList;
    /// <summary>
    /// Set by SetSkin, which must run before the yes button is used, since the handler reads both
    /// fields directly.
    /// </summary>
    private SpecialCreatureSlot currentSpecialCreatureSlot;
    private CreatureSkinData currentSkinData;
    /// <summary>
    /// Localization sheet for the skin's name and description keys.
    /// </summary>
    private const string SHEET_NAME = "SpecialCreatures";
    public void SetSkin(SpecialCreatureSlot specialCreatureSlot, CreatureSkinData skinData)
    {
        currentSpecialCreatureSlot = specialCreatureSlot;
        currentSkinData = skinData;
    }
    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        // With no skin set, the texts and buttons keep whatever the previous show left, and only
        // the gem count refreshes.
        if (currentSpecialCreatureSlot != null && currentSkinData != null)
        {
            for (int i = 0; i < premiumToggleSpriteList.Length; i++)
            {
                // Every toggle mirrors the slot's premium flag.
                premiumToggleSpriteList[i].IsEnabled = currentSpecialCreatureSlot.IsPremium;
            }
            iconSprite.SetSprite(currentSkinData.upgradeThumbnail);
            titleText.SetText(Language.Get(currentSkinData.nameKey, SHEET_NAME));
            descriptionText.SetText(Language.Get(currentSkinData.descriptionKey, SHEET_NAME));
            costText.SetText(currentSkinData.cost.ToString(), true, false);
            // Skins marked not for sale can still be bought in limited cases; skins for sale
            // always show the buy button.
            if (currentSkinData.isNotForSale)
            {
                // Online, a not-for-sale skin is buyable only when it has an event code, is not
                // reserved, and its event is neither active nor from the future.
                if (NetworkUtils.IsConnectionReachable() && !String.IsNullOrEmpty(currentSkinData.eventCode) && !currentSkinData.isReserved && !MonoSingleton<EventsManager>.Instance.CheckIsEventActive(currentSkinData.eventCode) && !MonoSingleton<EventsManager>.Instance.CheckIsEventFromTheFuture(currentSkinData.eventCode))
                {
                    notAvailableButtonObject.SetActiveWithCheck(false);
                    buyButtonObject.SetActiveWithCheck(true);
                    DebugEx.EditorLogFormat("Added Skin cache : {0}", currentSkinData.eventCode);
                }
                else if (!NetworkUtils.IsConnectionReachable() && MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict != null)
                {
                    // Offline, the skin cache entry keyed by event code decides, and the buy
                    // button shows only when that entry is not marked not-for-sale.
                    var key = currentSkinData.eventCode;
                    if (MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict.ContainsKey(key) && !MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict[key].isNotForSale)
                    {
                        DebugEx.EditorLogFormat("Has Skin cache : {0}", MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict[key].eventCode);
                        notAvailableButtonObject.SetActiveWithCheck(false);
                        buyButtonObject.SetActiveWithCheck(true);
                    }
                    else
                    {
                        notAvailableButtonObject.SetActiveWithCheck(true);
                        buyButtonObject.SetActiveWithCheck(false);
                    }
                }
                else
                {
                    // All other cases, including offline with no cache dictionary, show the
                    // not-available button.
                    notAvailableButtonObject.SetActiveWithCheck(true);
                    buyButtonObject.SetActiveWithCheck(false);
                }
            }
            else
            {
                notAvailableButtonObject.SetActiveWithCheck(false);
                buyButtonObject.SetActiveWithCheck(true);
            }
        }
        UpdateCurrentGems();
    }
    protected override void YesButtonClickHandler()
    {
        base.YesButtonClickHandler();
        var price = currentSkinData.cost;
        // Already-owned skins are skipped, so a repeat tap charges nothing.
        if (!currentSpecialCreatureSlot.UnlockedSkins.Contains(currentSkinData.name))
        {
            // The displayed count decides whether to show the not-enough popup, and the real count
            // must also cover the price before anything is spent.
            if (PlayerSystem.Instance.DisplayedGems >= price)
            {
                if (PlayerSystem.Instance.Gems >= price)
                {
                    PlayerSystem.Instance.AddGems(-price);
                    PlayerSystem.Instance.AddDisplayedGems(-price);
                    AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", price, "BuySkin", currentSkinData.name);
                    SpecialCreatureSystem.Instance.UnlockSpecialSkins(currentSkinData.name);
                    // The effect's scene position is reused with its z replaced by the popup's,
                    // placing it at the popup's depth.
                    var particlePosition = MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.BuyEvmevanCrab).transform.position;
                    particlePosition.z = transform.position.z;
                    // After the effect starts, the skin selection buttons on the special creature
                    // details popup are refreshed so they reflect the newly unlocked skin.
                    MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.BuyEvmevanCrab, particlePosition);
                    (MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS) as SpecialCreatureDetailsPopUp).UpdateSkinSelectionButtons();
                    HidePopUp();
                }
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(price);
            }
        }
    }
    public override void ShowPopUp(bool isSilent = false)
    {
        base.ShowPopUp(isSilent);
        if (currentGemsText != null)
        {
            PlayerSystem.Instance.OnDisplayedGemsUpdated += UpdateCurrentGems;
        }
    }
    public override void HidePopUp(bool isSilent = false)
    {
        // Hides non-silently regardless of isSilent, and removes the listener under the same
        // condition under which it was added.
        base.HidePopUp(false);
        if (currentGemsText != null)
        {
            PlayerSystem.Instance.OnDisplayedGemsUpdated -= UpdateCurrentGems;
        }
    }
    private void UpdateCurrentGems()
    {
        if (currentGemsText != null)
        {
            currentGemsText.SetText(PlayerSystem.Instance.DisplayedGems.ToString(), false, false);
        }
    }
}
