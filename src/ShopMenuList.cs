using System.Collections.Generic;
using UnityEngine;
using Evmevan;

/// <summary>
/// The shop screen: a scrollable list of the shop's items (perks, then gem packs, each section under
/// a divider), a restore-purchases button and, last in the list, the faction event entry shown
/// while the player belongs to a faction. Built once by Init, after ShopManager.Load.
/// </summary>
public class ShopMenuList : MonoBehaviour
{
    public tk2dUIScrollableArea scrollableArea;
    public tk2dUILayoutContainerSizer layoutContainerSizer;
    public ShopMenuListItem listItemTemplate;
    public ShopMenuDivider dividerTemplate;
    public string perksDividerKey = "ui_shop_divider_perks";
    public string gemsDividerKey = "ui_shop_divider_gems";
    public SpriteButton restorePurchasesButton;

    /// <summary>Entry for the faction event; its layout is kept at the end of the list.</summary>
    public tk2dUILayout factionEventLayout;
    public tk2dBaseSprite factionEventIcon;
    public string firstFactionIconName;
    public string secondFactionIconName;

    private readonly List<ShopMenuListItem> listItems = new List<ShopMenuListItem>();
    private bool isInit;

    public void Init()
    {
        if (isInit) return;
        isInit = true;

        if (restorePurchasesButton != null)
            restorePurchasesButton.OnClick += RestorePurchasesButtonClickHandler;
        MonoSingleton<ShopManager>.Instance.OnShopItemPurchased += ShopItemPurchasedHandler;
        MonoSingleton<ShopManager>.Instance.OnPurchasesRestored += UpdateItems;
        PlayerSystem.Instance.OnDisplayedGemsUpdated += UpdateItems;

        InitListItems();
        UpdateFactionEvent();

        scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize().y;
        gameObject.SetActive(true); // Need to call OnSpawned BEFORE setting VisibleAreaLength, else will encounter divide by zero Error
        gameObject.SetActive(false);
        scrollableArea.VisibleAreaLength = layoutContainerSizer.GetMaxBounds().y - layoutContainerSizer.GetMinBounds().y;
    }

    private void InitListItems()
    {
        List<ShopItem> items = MonoSingleton<ShopManager>.Instance.Items;
        if (items == null) return;

        bool hasPerks = false;
        bool hasGems = false;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] is GemShopItem)
            {
                if (!hasGems) AddDivider(gemsDividerKey);
                hasGems = true;
            }
            else if (!hasPerks)
            {
                AddDivider(perksDividerKey);
                hasPerks = true;
            }

            ShopMenuListItem listItem = Instantiate(listItemTemplate);
            AddLayout(listItem.uiLayout);
            listItem.AssignShopItem(items[i]);
            listItem.gameObject.SetActive(true);
            listItems.Add(listItem);
        }
    }

    private void AddDivider(string titleKey)
    {
        if (dividerTemplate == null) return;
        ShopMenuDivider divider = Instantiate(dividerTemplate);
        AddLayout(divider.GetComponent<tk2dUILayout>());
        divider.UpdateNameText(Language.Get(titleKey, "Game"));
        divider.gameObject.SetActive(true);
    }

    /// <summary>Adds before the faction event entry, so that entry stays last.</summary>
    private void AddLayout(tk2dUILayout layout)
    {
        tk2dUILayoutContainer container = scrollableArea.ContentLayoutContainer;
        int index = container.ItemCount;
        if (factionEventLayout != null && container.layoutItems.Exists(item => item.layout == factionEventLayout))
            index--;
        container.AddLayoutAtIndex(layout, tk2dUILayoutItem.FixedSizeLayoutItem(), index);
        layout.transform.SetLocalPositionZ(0);
    }

    /// <summary>Re-reads every row: availability changes with gems, prestige and active power-ups.</summary>
    public void UpdateItems()
    {
        for (int i = 0; i < listItems.Count; i++)
            listItems[i].UpdateItem();
    }

    /// <summary>
    /// Shows the faction event entry (at the end of the list) with the player's faction icon, or
    /// takes it out of the list while the player has no faction.
    /// </summary>
    public void UpdateFactionEvent()
    {
        if (factionEventLayout == null) return;

        PlayerSystem player = PlayerSystem.Instance;
        bool hasFaction = player.IsFirstFaction || player.IsSecondFaction;
        tk2dUILayoutContainer container = scrollableArea.ContentLayoutContainer;
        bool isInList = container.layoutItems.Exists(item => item.layout == factionEventLayout);
        if (hasFaction && !isInList)
            container.AddLayoutAtIndex(factionEventLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), container.ItemCount);
        else if (!hasFaction && isInList)
            container.RemoveLayout(factionEventLayout);
        factionEventLayout.gameObject.SetActiveWithCheck(hasFaction);

        if (hasFaction && factionEventIcon != null)
        {
            string iconName = player.IsFirstFaction ? firstFactionIconName : secondFactionIconName;
            if (!string.IsNullOrEmpty(iconName))
                factionEventIcon.SetSprite(iconName);
        }
    }

    /// <summary>A prestige changes which items are offered; the list goes back to the top.</summary>
    public void PrestigeReset()
    {
        UpdateItems();
        scrollableArea.Value = 0f;
    }

    private void ShopItemPurchasedHandler(ShopItem item)
    {
        UpdateItems();
    }

    private void RestorePurchasesButtonClickHandler()
    {
        MonoSingleton<ShopManager>.Instance.RestorePurchases(UpdateItems);
    }

    private void OnDestroy()
    {
        if (!isInit) return;
        // Only unsubscribe from singletons still alive; asking for Instance here would create one.
        ShopManager shop = FindObjectOfType<ShopManager>();
        if (shop != null)
        {
            shop.OnShopItemPurchased -= ShopItemPurchasedHandler;
            shop.OnPurchasesRestored -= UpdateItems;
        }
        if (PlayerSystem.IsInstanceReady)
            PlayerSystem.Instance.OnDisplayedGemsUpdated -= UpdateItems;
    }
}
