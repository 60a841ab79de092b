/*
 * Builds a fixed catalog of shop items once, keyed by store identifier, and sells them in two
 * ways: real-money items go through IAPAgent, and gem or gold items are paid for from PlayerSystem
 * balances on the spot. Load fills the catalog and the UI lists, then starts InitIAPAgent. That
 * coroutine waits for promotions, initializes the agent and requests products, whose store data is
 * attached to matching catalog entries. Owned purchases that still pass CheckItemValidForPurchase
 * are reported as unfulfilled. Purchases and restores all end in GiveItem, which maps each
 * ItemData entry to a call on another game system. The VIP subscription's start date and collected
 * days are the only state this class puts into save data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Evmevan;

/// <summary>
/// Implements ISaveGameDataHandler through GetSaveGameData and LoadSaveGameData, and Load registers
/// it under the "Shop" key. The agent start-up and the restore grants run as coroutines through
/// StartCoroutine, so they advance with the component's frames rather than blocking the caller.
/// </summary>
public class ShopManager : MonoSingleton<ShopManager>, ISaveGameDataHandler {

    /// <summary>
    /// Every catalog entry keyed by its identifier. This includes the bundles, skins, gem sets, the
    /// two VIP entries and server promotions, none of which appear in any public list. Store
    /// product ids are matched against these keys when product data is attached and when a purchase
    /// or restore is granted, so an entry's identifier must equal its store product id to be sold.
    /// Dictionary.Add throws on a repeated key, which is why the catalog build runs only on the
    /// first Load.
    /// </summary>
    private Dictionary<string, ShopItem> itemsDictionary = new Dictionary<string, ShopItem>();

    /// <summary>
    /// Holds one pending purchase callback at a time. RequestItemPurchase and RequestItemConsume
    /// both overwrite it, and PurchaseCompletedCallback clears it after every result. A second
    /// request made before the first completes therefore replaces the first caller's callback.
    /// </summary>
    private Action<IAPVerifiedProduct> ItemPurchaseCompletedCallback;
    /// <summary>
    /// Set by RestorePurchases and cleared both when the restore fails and after the success
    /// coroutine has invoked it. A failed restore never calls it.
    /// </summary>
    private Action ItemRestoreCompletedCallback;

    /// <summary>
    /// Raised after a gem or gold purchase, after a successful real-money purchase, and once for
    /// each item a restore grants. It always runs after GiveItem, so handlers see the new balances
    /// and unlocks.
    /// </summary>
    public event Action<ShopItem> OnShopItemPurchased;
    /// <summary>
    /// Raised once at the end of a successful restore, after the restore callback, even when no
    /// reported product was granted.
    /// </summary>
    public event Action OnPurchasesRestored;
    /// <summary>
    /// Handlers receive the UnfulfilledItems list itself. The next successful product request
    /// clears and refills that same list, so a handler that keeps the reference will see its
    /// contents change.
    /// </summary>
    public event Action<List<ShopItem>> OnUnfulfilledItemsDetected;
    
    /// <summary>
    /// Six gem-priced perks followed by the six real-money gem packs, in the order they are listed;
    /// Load also copies the gem packs into GemItems.
    /// </summary>
    public List<ShopItem> Items { get; private set; }
    /// <summary>
    /// The subset of Items whose ItemData type is Gems, filled once in the catalog build.
    /// </summary>
    public List<GemShopItem> GemItems { get; private set; }
    /// <summary>
    /// Gem-priced offers with their own identifiers, registered in the catalog alongside the Items
    /// perks of the same kind.
    /// </summary>
    public List<ShopItem> OfferItems { get; private set; }
    /// <summary>
    /// Three real-money chest packs, kept separate from Items and registered in the catalog on
    /// their own.
    /// </summary>
    public List<ShopItem> ChestItems { get; private set; }
    /// <summary>
    /// Owned store purchases from the last successful product request that
    /// CheckItemValidForPurchase accepts. Every Load call replaces it with an empty list.
    /// </summary>
    public List<ShopItem> UnfulfilledItems { get; private set; }

    /// <summary>
    /// Created lazily by CreateVIPSubscriptionShopItemIfNull, which Load, save writing, save
    /// loading and the VipSubscription grant all call. It therefore exists whichever of them runs
    /// first.
    /// </summary>
    public SubscriptionShopItem VipPackShopItem { get; private set; }
    /// <summary>
    /// Created and registered together with VipPackShopItem, so store data for its identifier
    /// reaches it through SetIAPProduct. No ItemData is set on it here, and it shares the
    /// vipsubscription shortKey.
    /// </summary>
    public ShopItem VipPackOriginalValueItem { get; private set; }

    /// <summary>
    /// Guards the one-time catalog build. Without it a second Load would call Dictionary.Add with
    /// keys already present and throw.
    /// </summary>
    private bool isItemsLoaded = false;
    /// <summary>
    /// Set only by a SUCCESS init result. While it is false, purchase and restore requests restart
    /// InitIAPAgent and show an error popup instead of proceeding.
    /// </summary>
    private bool isAgentInit = false;
    /// <summary>
    /// Set only when a product request succeeds. A failed request leaves it false, so the next
    /// purchase or restore attempt asks for products again.
    /// </summary>
    private bool isProductRequested = false;

    /// <summary>
    /// May run more than once, but the catalog is built only on the first call. Every call replaces
    /// UnfulfilledItems with an empty list, starts another InitIAPAgent coroutine and registers
    /// with the save system again.
    /// </summary>
    public void Load() {
        if (!isItemsLoaded) {
            // The enabledDelegate lambdas are not run here. Each one reads PowerUpManager and
            // PlayerSystem state at the moment it is invoked, so availability follows live game
            // state rather than state at Load time.
            Items = new List<ShopItem>() {
                new DynamicDescriptionShopItem() {
                    // The only entry built as DynamicDescriptionShopItem and the only one with a
                    // dynamicDescriptionDelegate. Its specialPriceText is fetched once through
                    // Language.Get during Load, not each time the text is shown, while price stays
                    // 100 gems.
                    identifier = "com.evmevan.crabwar.massivegold",
                    shortKey = "massivegold",
                    isConsumable = true,
                    isIAP = false,
                    spriteName = "ui_shop_icon_01",
                    currency = ShopItem.CurrencyType.Gem,
                    price = 100.0,
                    itemType = ShopItem.ItemType.MassiveGold,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.MassiveGold,
                        quantity = 1
                    },
                    specialPriceText = Language.Get("ui_text_free", "Game"),
                    analyticsItemType = "Perks",
                    analyticsItemId = "GoldenRay",
                    enabledDelegate = () => {
                        // Offered only while massiveGoldSpecialPowerUp is inactive and the player
                        // has either passed progress 30 or prestiged at least once. For example,
                        // Progress 31 with PrestigeCount 0 enables it, while Progress 30 with
                        // PrestigeCount 0 does not.
                        return !
                        MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.IsActive
                        && (PlayerSystem.Instance.Progress > 30 || PlayerSystem.Instance.PrestigeCount > 0);
                    },
                    dynamicDescriptionDelegate = () => {
                        // Returns a one-element array holding the power-up's current value string.
                        // The array is rebuilt on every call, so the description follows the
                        // power-up's present state.
                        return new object[] { MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.GetDescriptionDynamicValueString() };
                    }
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.dmgmultiply",
                    shortKey = "dmgmultiply",
                    isConsumable = true,
                    isIAP = false,
                    spriteName = "ui_shop_icon_06",
                    currency = ShopItem.CurrencyType.Gem,
                    price = 100.0,
                    itemType = ShopItem.ItemType.DmgMultiply,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.DmgMultiply,
                        quantity = 1
                    },
                    analyticsItemType = "Perks",
                    analyticsItemId = "DamageMultiply",
                    enabledDelegate = () => {
                        // Same gate as the massive gold perk, checked against
                        // dmgBoostSpecialPowerUp: not already active, and progress above 30 or at
                        // least one prestige.
                        return !MonoSingleton<PowerUpManager>.Instance.dmgBoostSpecialPowerUp.IsActive
                        && (PlayerSystem.Instance.Progress > 30 || PlayerSystem.Instance.PrestigeCount > 0);
                    }
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.autospawn",
                    shortKey = "autospawn",
                    isConsumable = true,
                    isIAP = false,
                    spriteName = "ui_shop_icon_03",
                    currency = ShopItem.CurrencyType.Gem,
                    price = 100.0,
                    itemType = ShopItem.ItemType.AutoSpawn,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.AutoSpawn,
                        quantity = 1
                    },
                    analyticsItemType = "Perks",
                    analyticsItemId = "AutoSpawn",
                    enabledDelegate = () => {
                        // Same gate, checked against autoSpawnSpecialPowerUp.
                        return !MonoSingleton<PowerUpManager>.Instance.autoSpawnSpecialPowerUp.IsActive
                        && (PlayerSystem.Instance.Progress > 30 || PlayerSystem.Instance.PrestigeCount > 0);
                    }
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.allpowers",
                    shortKey = "allpowers",
                    isConsumable = true,
                    isIAP = false,
                    spriteName = "ui_shop_icon_04",
                    currency = ShopItem.CurrencyType.Gem,
                    price = 50.0,
                    itemType = ShopItem.ItemType.AllPowers,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.AllPowers,
                        quantity = 1
                    },
                    analyticsItemType = "Perks",
                    analyticsItemId = "AbilityBurst",
                    enabledDelegate = () => {
                        // Unlike the single perks, this has no IsActive check, and GiveItem grants
                        // it through StackableActivateAllPowerUps. Its only gate is a
                        // PrestigeCount above 0, so progress alone never enables it.
                        return PlayerSystem.Instance.PrestigeCount > 0;
                    }
                },

                new ShopItem() {
                    identifier = "com.evmevan.crabwar.instantkill",
                    shortKey = "instantkill",
                    isConsumable = true,
                    isIAP = false,
                    spriteName = "ui_shop_icon_02",
                    currency = ShopItem.CurrencyType.Gem,
                    price = 25.0,
                    itemType = ShopItem.ItemType.InstantKill,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.InstantKill,
                        quantity = 1
                    },
                    analyticsItemType = "Perks",
                    analyticsItemId = "KillerCrab",
                    enabledDelegate = () => {
                        // Same active-and-progress gate, checked against
                        // instantKillSpecialPowerUp. At 25 gems it is the cheapest perk in Items.
                        return !MonoSingleton<PowerUpManager>.Instance.instantKillSpecialPowerUp.IsActive
                        && (PlayerSystem.Instance.Progress > 30 || PlayerSystem.Instance.PrestigeCount > 0);
                    }
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.abyssdistance",
                    shortKey = "abyssdistance",
                    isConsumable = true,
                    isIAP = false,
                    spriteName = "ui_shop_icon_07",
                    currency = ShopItem.CurrencyType.Gem,
                    price = 100.0,
                    itemType = ShopItem.ItemType.AbyssDistance,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.AbyssDistance,
                        quantity = 1
                    },
                    analyticsItemType = "Perks",
                    analyticsItemId = "AbyssDistance",
                    enabledDelegate = () => {
                        // Requires a prestige whatever the progress. The other single perks also
                        // accept progress above 30.
                        return !MonoSingleton<PowerUpManager>.Instance.abyssDistanceBoostSpecialPowerUp.IsActive 
                        && PlayerSystem.Instance.PrestigeCount > 0;
                    }
                },

                //GEM SPECIFIC ITEMS
                new GemShopItem() {
                    identifier = "com.evmevan.crabwar.gems1",
                    shortKey = "gems1",
                    isConsumable = true,
                    isIAP = true,
                    spriteName = "ui_shop_pearl_01",
                    analyticsItemType = "IAP",
                    analyticsItemId = "gems1",
                    currency = ShopItem.CurrencyType.RealMoney,
                    price = 0.0,
                    itemType = ShopItem.ItemType.Gems,
                    quantity = 180,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 180
                    }},
                new GemShopItem() {
                    identifier = "com.evmevan.crabwar.gems2",
                    shortKey = "gems2",
                    isConsumable = true,
                    isIAP = true,
                    spriteName = "ui_shop_pearl_02",
                    analyticsItemType = "IAP",
                    analyticsItemId = "gems2",
                    currency = ShopItem.CurrencyType.RealMoney,
                    price = 0.0,
                    itemType = ShopItem.ItemType.Gems,
                    quantity = 500,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 500
                    }},
                new GemShopItem() {
                    identifier = "com.evmevan.crabwar.gems3",
                    shortKey = "gems3",
                    isConsumable = true,
                    isIAP = true,
                    spriteName = "ui_shop_pearl_03",
                    analyticsItemType = "IAP",
                    analyticsItemId = "gems3",
                    currency = ShopItem.CurrencyType.RealMoney,
                    price = 0.0,
                    itemType = ShopItem.ItemType.Gems,
                    quantity = 1200,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 1200
                    }},
                new GemShopItem() {
                    identifier = "com.evmevan.crabwar.gems4",
                    shortKey = "gems4",
                    isConsumable = true,
                    isIAP = true,
                    spriteName = "ui_shop_pearl_04",
                    analyticsItemType = "IAP",
                    analyticsItemId = "gems4",
                    currency = ShopItem.CurrencyType.RealMoney,
                    price = 0.0,
                    itemType = ShopItem.ItemType.Gems,
                    quantity = 2500,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 2500
                    }},
                new GemShopItem() {
                    identifier = "com.evmevan.crabwar.gems5",
                    shortKey = "gems5",
                    isConsumable = true,
                    isIAP = true,
                    spriteName = "ui_shop_pearl_05",
                    analyticsItemType = "IAP",
                    analyticsItemId = "gems5",
                    currency = ShopItem.CurrencyType.RealMoney,
                    price = 0.0,
                    itemType = ShopItem.ItemType.Gems,
                    quantity = 6500,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 6500
                    }},
                new GemShopItem() {
                    identifier = "com.evmevan.crabwar.gems6",
                    shortKey = "gems6",
                    isConsumable = true,
                    isIAP = true,
                    spriteName = "ui_shop_pearl_06",
                    analyticsItemType = "IAP",
                    analyticsItemId = "gems6",
                    currency = ShopItem.CurrencyType.RealMoney,
                    price = 0.0,
                    itemType = ShopItem.ItemType.Gems,
                    quantity = 14000,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 14000
                    }
                }
            };

            //Gem Data dvided on another List for UI display purpose
            GemItems = new List<GemShopItem>();
            // Registers each entry of Items in the catalog and picks out the gem packs. The as
            // cast relies on every Gems-typed entry being a GemShopItem, which all six gem packs
            // here are.
            for (int i = 0; i < Items.Count; i++) {
                // Throws on a duplicate identifier, so every identifier across Items, ChestItems,
                // OfferItems and the standalone entries below must be unique.
                itemsDictionary.Add(Items[i].identifier, Items[i]);
                // The filter reads itemData.itemType, not the item's own itemType field, so it is
                // the ItemData that places an entry in GemItems.
                if (Items[i].itemData.itemType == ShopItem.ItemType.Gems) {
                    GemItems.Add(Items[i] as GemShopItem);
                }
            }

            // Each chest pack's ItemData has type Chest, which GiveItem hands to
            // CoopManager.AddChest with the pack's quantity: 2, 5 or 12 chests.
            ChestItems = new List<ShopItem>() {
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.chests1",
                    shortKey = "chests1",
                    isConsumable = true,
                    isIAP = true,
                    spriteName = "ui_iap_conch_01",
                    analyticsItemType = "IAP",
                    analyticsItemId = "chests1",
                    currency = ShopItem.CurrencyType.RealMoney,
                    price = 0.0,
                    itemType = ShopItem.ItemType.Chest,
                    quantity = 2,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.Chest,
                        quantity = 2
                    }
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.chests2",
                    shortKey = "chests2",
                    isConsumable = true,
                    isIAP = true,
                    spriteName = "ui_iap_conch_02",
                    analyticsItemType = "IAP",
                    analyticsItemId = "chests2",
                    currency = ShopItem.CurrencyType.RealMoney,
                    price = 0.0,
                    itemType = ShopItem.ItemType.Chest,
                    quantity = 5,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.Chest,
                        quantity = 5
                    }
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.chests3",
                    shortKey = "chests3",
                    isConsumable = true,
                    isIAP = true,
                    spriteName = "ui_iap_conch_03",
                    analyticsItemType = "IAP",
                    analyticsItemId = "chests3",
                    currency = ShopItem.CurrencyType.RealMoney,
                    price = 0.0,
                    itemType = ShopItem.ItemType.Chest,
                    quantity = 12,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.Chest,
                        quantity = 12
                    }
                }
            };
            // Chest packs join the catalog here but never go through the GemItems filter above.
            for (int i = 0; i < ChestItems.Count; i++) {
                itemsDictionary.Add(ChestItems[i].identifier, ChestItems[i]);
            }
            
            //OFFER ITEMS
            OfferItems = new List<ShopItem>() {
                new ShopItem() {
                    // Offers use an identifier with an extra offer segment, so they can sit in the
                    // catalog next to the Items perk of the same kind while reusing its shortKey.
                    // This one costs 50 gems against 100 in Items, and unlike the other offers it
                    // sets no enabledDelegate.
                    identifier = "com.evmevan.crabwar.offer.massivegold",
                    shortKey = "massivegold",
                    isConsumable = true,
                    isIAP = false,
                    currency = ShopItem.CurrencyType.Gem,
                    price = 50.0,
                    itemType = ShopItem.ItemType.MassiveGold,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.MassiveGold,
                        quantity = 1
                    },
                    analyticsItemType = "Offers",
                    analyticsItemId = "GoldenRay"
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.offer.charge",
                    shortKey = "charge",
                    isConsumable = true,
                    isIAP = false,
                    currency = ShopItem.CurrencyType.Gem,
                    price = 200.0,
                    itemType = ShopItem.ItemType.Charge,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.Charge,
                        quantity = 1
                    },
                    analyticsItemType = "Offers",
                    analyticsItemId = "ChargerCrab",
                    enabledDelegate = () => {
                        // Enabled from progress 600 upward, and never in the Special_DailyDungeon
                        // or Tournament_Disconnected game modes. Progress 600 in a normal mode
                        // qualifies, and 599 does not.
                        return PlayerSystem.Instance.Progress >= 600
                        && MonoSingleton<GameManager>.Instance.CurrentGameMode != GameManager.GameMode.Special_DailyDungeon
                        && MonoSingleton<GameManager>.Instance.CurrentGameMode != GameManager.GameMode.Tournament_Disconnected;
                    }
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.offer.allpowers",
                    shortKey = "allpowers",
                    isConsumable = true,
                    isIAP = false,
                    currency = ShopItem.CurrencyType.Gem,
                    price = 25.0,
                    itemType = ShopItem.ItemType.AllPowers,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.AllPowers,
                        quantity = 1
                    },
                    analyticsItemType = "Offers",
                    analyticsItemId = "AbilityBurst",
                    enabledDelegate = () => {
                        // Half the 50-gem price of the Items entry, with the same prestige-only
                        // gate.
                        return PlayerSystem.Instance.PrestigeCount > 0;
                    }
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.offer.autospawn",
                    shortKey = "autospawn",
                    isConsumable = true,
                    isIAP = false,
                    currency = ShopItem.CurrencyType.Gem,
                    price = 50.0,
                    itemType = ShopItem.ItemType.AutoSpawn,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.AutoSpawn,
                        quantity = 1
                    },
                    analyticsItemType = "Offers",
                    analyticsItemId = "AutoSpawn",
                    enabledDelegate = () => {
                        // Half the Items price, with the same gate as the Items autospawn perk.
                        return !
                        MonoSingleton<PowerUpManager>.Instance.autoSpawnSpecialPowerUp.IsActive
                        && (PlayerSystem.Instance.Progress > 30 || PlayerSystem.Instance.PrestigeCount > 0);
                    }
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.offer.dmgmultiply",
                    shortKey = "dmgmultiply",
                    isConsumable = true,
                    isIAP = false,
                    currency = ShopItem.CurrencyType.Gem,
                    price = 50.0,
                    itemType = ShopItem.ItemType.DmgMultiply,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.DmgMultiply,
                        quantity = 1
                    },
                    analyticsItemType = "Offers",
                    analyticsItemId = "DamageMultiply",
                    enabledDelegate = () => {
                        // Half the Items price, with the same gate as the Items damage perk.
                        return !MonoSingleton<PowerUpManager>.Instance.dmgBoostSpecialPowerUp.IsActive
                        && (PlayerSystem.Instance.Progress > 30 || PlayerSystem.Instance.PrestigeCount > 0);
                    }
                },
                new ShopItem() {
                    identifier = "com.evmevan.crabwar.offer.abyssdistance",
                    shortKey = "abyssdistance",
                    isConsumable = true,
                    isIAP = false,
                    currency = ShopItem.CurrencyType.Gem,
                    price = 50.0,
                    itemType = ShopItem.ItemType.AbyssDistance,
                    quantity = 1,
                    itemData = new ShopItem.ItemData()
                    {
                        itemType = ShopItem.ItemType.AbyssDistance,
                        quantity = 1
                    },
                    analyticsItemType = "Offers",
                    analyticsItemId = "AbyssDistance",
                    enabledDelegate = () => {
                        // Half the Items price, and like its Items counterpart it requires a
                        // prestige whatever the progress.
                        return !MonoSingleton<PowerUpManager>.Instance.abyssDistanceBoostSpecialPowerUp.IsActive 
                        && PlayerSystem.Instance.PrestigeCount > 0;
                    }
                }
            };
            // Offers are registered in the catalog after the chest packs. They are not scanned for
            // gem packs.
            for (int i = 0; i < OfferItems.Count; i++) {
                itemsDictionary.Add(OfferItems[i].identifier, OfferItems[i]);
            }

            //BUNDLE OR SPECIAL PRODUCTS
            ShopItem item;

            // Non-consumable, so a restore grants it again only while the EvmevanCrab slot is
            // locked. bundledItemTypes, bundledItemQuantity and bundledItemData list the same
            // contents index by index; keep them in step.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.evmevancrab",
                shortKey = "evmevancrab",
                isConsumable = false,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.EvmevanCrab, ShopItem.ItemType.Gems },
                bundledItemQuantity = new int[] { 1, 180 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        // This part is the one CheckItemTypeValidForPurchase inspects for the
                        // whole bundle. The 180 gems beside it pass that check by default.
                        itemType = ShopItem.ItemType.EvmevanCrab,
                        quantity = 1
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 180
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "EvmevanPack"
            };
            // Bundles are added to the catalog directly and belong to none of the public lists.
            itemsDictionary.Add(item.identifier, item);

            // Consumable, so CheckItemValidForPurchase accepts it without looking at its parts.
            // Its 5 crystals reach GiveItem as one ItemData of quantity 5, which draws 5 random
            // new crystals from CrystalManager.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.pearlvaluepack",
                shortKey = "pearlvaluepack",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.Crystals },
                bundledItemQuantity = new int[] { 2500, 5 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 2500
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Crystals,
                        quantity = 5
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "PearlValuePack"
            };
            // The bundle is reachable by FindItem and by store product id only.
            itemsDictionary.Add(item.identifier, item);

            // Pairs 2500 gems with a GarnetGemFullSet part. That part grants one count of every
            // crystal CrystalManager lists under the Garnet type, the same grant as the standalone
            // garnetgemset entry below.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.garnetgemspack",
                shortKey = "garnetgempack",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.GarnetGemFullSet },
                bundledItemQuantity = new int[] { 2500, 1 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 2500
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.GarnetGemFullSet,
                        quantity = 1
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "GarnetGemsPack"
            };
            // The shared local item is reassigned for each bundle, so each one must be added
            // before the next is built.
            itemsDictionary.Add(item.identifier, item);
            
            // Adds the two VIP entries to the catalog now. If save loading already created them,
            // this call does nothing, which prevents a second Add of the same keys.
            CreateVIPSubscriptionShopItemIfNull();
            // Only itemData is set here, with no price, itemType or quantity. Since it is in no
            // list, outside this class only FindItem and store product ids reach it.
            itemsDictionary.Add("com.evmevan.crabwar.amethystgemset", new ShopItem() {
                identifier = "com.evmevan.crabwar.amethystgemset",
                shortKey = "amethystgemset",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.AmethystGemFullSet,
                    quantity = 1
                },
                analyticsItemType = "Special",
                analyticsItemId = "AmethystGemSet",
            });
            // Same shape as the amethyst set, granting every Emerald-type crystal once.
            itemsDictionary.Add("com.evmevan.crabwar.emeraldgemset", new ShopItem() {
                identifier = "com.evmevan.crabwar.emeraldgemset",
                shortKey = "emeraldgemset",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.EmeraldGemFullSet,
                    quantity = 1
                },
                analyticsItemType = "Special",
                analyticsItemId = "EmeraldGemSet"
            });
            // Same shape, granting every Garnet-type crystal once; garnetgemspack above grants the
            // same set plus 2500 gems.
            itemsDictionary.Add("com.evmevan.crabwar.garnetgemset", new ShopItem() {
                identifier = "com.evmevan.crabwar.garnetgemset",
                shortKey = "garnetgemset",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.GarnetGemFullSet,
                    quantity = 1
                },
                analyticsItemType = "Special",
                analyticsItemId = "GarnetGemSet"
            });

            // Each purchase grants 2 event chests through CoopManager.AddEventChest. Being
            // consumable, it is accepted by restores and by the owned-purchase scan whenever the
            // agent reports it.
            itemsDictionary.Add("com.evmevan.crabwar.eventchest", new ShopItem() {
                identifier = "com.evmevan.crabwar.eventchest",
                shortKey = "eventchest",
                isConsumable = true,
                isIAP = true,
                analyticsItemType = "Special",
                analyticsItemId = "LegendaryChest",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.EventChest,
                    quantity = 2
                },
            });

            // A five-part bundle whose three parallel arrays must keep the same length and order.
            // Its contents, 6000 gems, 50 crystals, 80 skill points, 6 event chests and 20 chests,
            // match the super bundle further down under a different identifier and analytics id.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.xmasoriginal",
                shortKey = "xmasoribundle",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.Crystals, ShopItem.ItemType.SkillPoint, ShopItem.ItemType.EventChest, ShopItem.ItemType.Chest },
                bundledItemQuantity = new int[] { 6000, 50, 80, 6, 20 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 6000
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Crystals,
                        quantity = 50
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.SkillPoint,
                        quantity = 80
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.EventChest,
                        quantity = 6
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Chest,
                        quantity = 20
                    }
                },
                analyticsItemType = "Special",
                analyticsItemId = "XmasOriginalBundle"
            };
            // The bundle is added to the catalog by its identifier.
            itemsDictionary.Add(item.identifier, item);
            
            // Skin entries are non-consumable. A restore or the owned-purchase scan therefore
            // grants one again only while HasSpecialSkins reports that skin missing. The string
            // GiveItem passes to UnlockSpecialSkins matches this analyticsItemId.
            itemsDictionary.Add("com.evmevan.crabwar.skin.hlwn2018_iap1", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.hlwn2018_iap1",
                shortKey = "skin_hlwn2018_iap1",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "HLWN2018_IAP1",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_HLWN2018_IAP1,
                    quantity = 1
                },
            });
            // Same pattern as the first skin of this set, with its own ItemType and unlock string.
            itemsDictionary.Add("com.evmevan.crabwar.skin.hlwn2018_iap2", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.hlwn2018_iap2",
                shortKey = "skin_hlwn2018_iap2",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "HLWN2018_IAP2",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_HLWN2018_IAP2,
                    quantity = 1
                },
            });
            itemsDictionary.Add("com.evmevan.crabwar.skin.hlwn2018_iap3", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.hlwn2018_iap3",
                shortKey = "skin_hlwn2018_iap3",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "HLWN2018_IAP3",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_HLWN2018_IAP3,
                    quantity = 1
                },
            });

            //XMAS2018 IAP1
            itemsDictionary.Add("com.evmevan.crabwar.skin.xmas2018_iap1", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.xmas2018_iap1",
                shortKey = "skin_xmas2018_iap1",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "XMAS2018_IAP1",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_XMAS2018_IAP1,
                    quantity = 1
                },
            });
            itemsDictionary.Add("com.evmevan.crabwar.skin.xmas2018_iap2", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.xmas2018_iap2",
                shortKey = "skin_xmas2018_iap2",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "XMAS2018_IAP2",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_XMAS2018_IAP2,
                    quantity = 1
                },
            });
            itemsDictionary.Add("com.evmevan.crabwar.skin.xmas2018_iap3", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.xmas2018_iap3",
                shortKey = "skin_xmas2018_iap3",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "XMAS2018_IAP3",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_XMAS2018_IAP3,
                    quantity = 1
                },
            });

            // Adding another skin needs its own ItemType, a GiveItem case and a
            // CheckItemTypeValidForPurchase case. Without the GiveItem case the purchase grants
            // nothing, and without the check case it passes every restore.
            itemsDictionary.Add("com.evmevan.crabwar.skin.cny2019_iap1", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.cny2019_iap1",
                shortKey = "skin_cny2019_iap1",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "CNY2019_IAP1",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_CNY2019_IAP1,
                    quantity = 1
                },
            });
            itemsDictionary.Add("com.evmevan.crabwar.skin.cny2019_iap2", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.cny2019_iap2",
                shortKey = "skin_cny2019_iap2",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "CNY2019_IAP2",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_CNY2019_IAP2,
                    quantity = 1
                },
            });
            itemsDictionary.Add("com.evmevan.crabwar.skin.cny2019_iap3", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.cny2019_iap3",
                shortKey = "skin_cny2019_iap3",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "CNY2019_IAP3",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_CNY2019_IAP3,
                    quantity = 1
                },
            });

            // Same non-consumable skin pattern; restores are gated on HasSpecialSkins for the
            // matching string.
            itemsDictionary.Add("com.evmevan.crabwar.skin.carnival2019_iap1", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.carnival2019_iap1",
                shortKey = "skin_carnival2019_iap1",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "CARNIVAL2019_IAP1",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_CARNIVAL2019_IAP1,
                    quantity = 1
                },
            });
            itemsDictionary.Add("com.evmevan.crabwar.skin.carnival2019_iap2", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.carnival2019_iap2",
                shortKey = "skin_carnival2019_iap2",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "CARNIVAL2019_IAP2",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_CARNIVAL2019_IAP2,
                    quantity = 1
                },
            });
            itemsDictionary.Add("com.evmevan.crabwar.skin.carnival2019_iap3", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.carnival2019_iap3",
                shortKey = "skin_carnival2019_iap3",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "CARNIVAL2019_IAP3",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_CARNIVAL2019_IAP3,
                    quantity = 1
                },
            });

            // Same non-consumable skin pattern; restores are gated on HasSpecialSkins for the
            // matching string.
            itemsDictionary.Add("com.evmevan.crabwar.skin.easter2019_iap1", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.easter2019_iap1",
                shortKey = "skin_easter2019_iap1",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "EASTER2019_IAP1",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_EASTER2019_IAP1,
                    quantity = 1
                },
            });
            itemsDictionary.Add("com.evmevan.crabwar.skin.easter2019_iap2", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.easter2019_iap2",
                shortKey = "skin_easter2019_iap2",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "EASTER2019_IAP2",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_EASTER2019_IAP2,
                    quantity = 1
                },
            });
            itemsDictionary.Add("com.evmevan.crabwar.skin.easter2019_iap3", new ShopItem() {
                identifier = "com.evmevan.crabwar.skin.easter2019_iap3",
                shortKey = "skin_easter2019_iap3",
                isConsumable = false,
                isIAP = true,
                analyticsItemType = "Skin",
                analyticsItemId = "EASTER2019_IAP3",
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Skin_EASTER2019_IAP3,
                    quantity = 1
                },
            });

            // Unlike the other bundles, its identifier has no bundle segment. Its five parts carry
            // the same amounts as the xmasoriginal bundle.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.super.bundle",
                shortKey = "superbundle",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.Crystals, ShopItem.ItemType.SkillPoint, ShopItem.ItemType.EventChest, ShopItem.ItemType.Chest },
                bundledItemQuantity = new int[] { 6000, 50, 80, 6, 20 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 6000
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Crystals,
                        quantity = 50
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.SkillPoint,
                        quantity = 80
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.EventChest,
                        quantity = 6
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Chest,
                        quantity = 20
                    }
                },
                analyticsItemType = "Special",
                analyticsItemId = "EasterSuperBundle"
            };
            itemsDictionary.Add(item.identifier, item);

            // The three conch packs pair gems with chests: 500 with 2, 1200 with 5, and 2000 with
            // 9.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.conchpack1",
                shortKey = "conchpack1",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.Chest },
                bundledItemQuantity = new int[] { 500, 2 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 500
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Chest,
                        quantity = 2
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "ConchPack1"
            };
            itemsDictionary.Add(item.identifier, item);

            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.conchpack2",
                shortKey = "conchpack2",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.Chest },
                bundledItemQuantity = new int[] { 1200, 5 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 1200
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Chest,
                        quantity = 5
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "ConchPack2"
            };
            itemsDictionary.Add(item.identifier, item);

            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.conchpack3",
                shortKey = "conchpack3",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.Chest },
                bundledItemQuantity = new int[] { 2000, 9 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 2000
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Chest,
                        quantity = 9
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "ConchPack3"
            };
            itemsDictionary.Add(item.identifier, item);

            // The three gene packs pair gems with skill points: 500 with 8, 1200 with 15, and 2000
            // with 24, granted through SkillManager.AddSkillPoints.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.genepack1",
                shortKey = "genepack1",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.SkillPoint },
                bundledItemQuantity = new int[] { 500, 8 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 500
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.SkillPoint,
                        quantity = 8
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "GenePack1"
            };
            itemsDictionary.Add(item.identifier, item);

            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.genepack2",
                shortKey = "genepack2",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.SkillPoint },
                bundledItemQuantity = new int[] { 1200, 15 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 1200
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.SkillPoint,
                        quantity = 15
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "GenePack2"
            };
            itemsDictionary.Add(item.identifier, item);

            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.genepack3",
                shortKey = "genepack3",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.SkillPoint },
                bundledItemQuantity = new int[] { 2000, 24 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 2000
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.SkillPoint,
                        quantity = 24
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "GenePack3"
            };
            itemsDictionary.Add(item.identifier, item);

            // 300 gems and 2 crystals. The crystal part draws two random new crystals in GiveItem.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.gempack",
                shortKey = "gempack",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.Crystals },
                bundledItemQuantity = new int[] { 300, 2 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 300
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Crystals,
                        quantity = 2
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "GemPack"
            };
            itemsDictionary.Add(item.identifier, item);

            // Three parts: 4500 gems, 40 skill points and 2 event chests.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.legendarypack",
                shortKey = "legendarypack",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.SkillPoint, ShopItem.ItemType.EventChest },
                bundledItemQuantity = new int[] { 4500, 40, 2 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 4500
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.SkillPoint,
                        quantity = 40
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.EventChest,
                        quantity = 2
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "LegendaryPack"
            };
            itemsDictionary.Add(item.identifier, item);

            // Its 3 BurrowCrab units go to PlayerSystem.AddBurrowCrabCount(3), after which
            // GiveItem refreshes the launch button.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.burrowpack",
                shortKey = "burrowpack",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems, ShopItem.ItemType.BurrowCrab },
                bundledItemQuantity = new int[] { 500, 3 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 500
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.BurrowCrab,
                        quantity = 3
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "BurrowPack"
            };
            itemsDictionary.Add(item.identifier, item);

            // A bundle with a single part of 500 gems, still expressed through the three bundle
            // arrays.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.beginnerpack",
                shortKey = "beginnerpack",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.Gems },
                bundledItemQuantity = new int[] { 500 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 500
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "BeginnerPack"
            };
            itemsDictionary.Add(item.identifier, item);

            // MassiveGoldSwarm calls ActivateSpecial on the massive gold power-up, where the plain
            // massivegold perk calls Activate.
            item = new BundleShopItem() {
                identifier = "com.evmevan.crabwar.bundle.goldenraypack",
                shortKey = "goldenraypack",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemType = ShopItem.ItemType.Bundle,
                quantity = 1,
                bundledItemTypes = new ShopItem.ItemType[] { ShopItem.ItemType.MassiveGoldSwarm, ShopItem.ItemType.Gems },
                bundledItemQuantity = new int[] { 1, 100 },
                bundledItemData = new ShopItem.ItemData[] {
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.MassiveGoldSwarm,
                        quantity = 1
                    },
                    new ShopItem.ItemData() {
                        itemType = ShopItem.ItemType.Gems,
                        quantity = 100
                    }},
                analyticsItemType = "Special",
                analyticsItemId = "GoldenRayPack"
            };
            itemsDictionary.Add(item.identifier, item);
            // Set after the last Add, so the whole build above runs only on the first Load.
            isItemsLoaded = true;
        }
        // Recreated on every call, outside the guard. A list handed earlier to
        // OnUnfulfilledItemsDetected is no longer the one that gets refilled.
        UnfulfilledItems = new List<ShopItem>();
        // Starts the agent chain: InitIAPAgent waits for promotions, then InitCallback, then
        // LoadIAPProducts, then the product callback.
        StartCoroutine(InitIAPAgent());
        // The "Shop" key pairs this handler with its saved data, which carries only the VIP state.
        SaveGameSystem.Instance.RegisterSaveGameData("Shop", this);
    }

    /// <summary>
    /// Builds the VIP subscription and its companion entry on first use. The null check lets save
    /// loading, save writing, Load and the VipSubscription grant all call it without adding the
    /// same keys twice.
    /// </summary>
    private void CreateVIPSubscriptionShopItemIfNull() {
        if (VipPackShopItem == null) {
            VipPackShopItem = new SubscriptionShopItem() {
                identifier = "com.evmevan.crabwar.subscription.vip",
                shortKey = "vipsubscription",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0,
                itemData = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.VipSubscription,
                    quantity = 1
                },
                analyticsItemType = "Subscription",
                analyticsItemId = "VipSubscription"
            };
            // 15 daily entries of 250 gems each, 3750 gems in all. The loop gives each slot its
            // own ItemData instance.
            VipPackShopItem.dailyItems = new ShopItem.ItemData[15];
            for (int i = 0; i < VipPackShopItem.dailyItems.Length; i++) {
                VipPackShopItem.dailyItems[i] = new ShopItem.ItemData() {
                    itemType = ShopItem.ItemType.Gems,
                    quantity = 250
                };
            }
            // Shares the subscription's shortKey but has its own identifier, and carries no
            // ItemData.
            VipPackOriginalValueItem = new ShopItem() {
                identifier = "com.evmevan.crabwar.subscription.viporiginal",
                shortKey = "vipsubscription",
                isConsumable = true,
                isIAP = true,
                currency = ShopItem.CurrencyType.RealMoney,
                price = 0.0
            };
            // Both entries enter the catalog together, so product data for either identifier finds
            // a target.
            itemsDictionary.Add(VipPackShopItem.identifier, VipPackShopItem);
            itemsDictionary.Add(VipPackOriginalValueItem.identifier, VipPackOriginalValueItem);
        }
    }

    /// <summary>
    /// Turns a server promotion into a BundleShopItem keyed by its productId. It adds one part for
    /// each positive amount, in the fixed order gem, crystal, skill point, chest, event chest. For
    /// example, gem 500, crystal 0 and skillPoint 8 give types [Gems, SkillPoint] and quantities
    /// [500, 8]. Amounts of zero or below are left out, and a promotion with none positive yields a
    /// bundle with empty arrays that grants nothing.
    /// </summary>
    public void CreateServerSideIAPShopItem(PromotionManager.ServerPromotion promo) {
        // The three lists are appended together in every branch, so the arrays built from them
        // stay index-aligned.
        List<ShopItem.ItemType> itemTypeList = new List<ShopItem.ItemType>();
        List<int> itemQuantityList = new List<int>();
        List<ShopItem.ItemData> itemDataList = new List<ShopItem.ItemData>();

        // Each amount uses a strict greater-than test, so a negative promotion value can never
        // deduct a resource.
        if (promo.gem > 0) {
            itemDataList.Add(new ShopItem.ItemData() {
                itemType = ShopItem.ItemType.Gems,
                quantity = promo.gem
            });
            itemTypeList.Add(ShopItem.ItemType.Gems);
            itemQuantityList.Add(promo.gem);
        }
        if (promo.crystal > 0) {
            itemDataList.Add(new ShopItem.ItemData() {
                itemType = ShopItem.ItemType.Crystals,
                quantity = promo.crystal
            });
            itemTypeList.Add(ShopItem.ItemType.Crystals);
            itemQuantityList.Add(promo.crystal);
        }
        if (promo.skillPoint > 0) {
            itemDataList.Add(new ShopItem.ItemData() {
                itemType = ShopItem.ItemType.SkillPoint,
                quantity = promo.skillPoint
            });
            itemTypeList.Add(ShopItem.ItemType.SkillPoint);
            itemQuantityList.Add(promo.skillPoint);
        }
        if (promo.chest > 0) {
            itemDataList.Add(new ShopItem.ItemData() {
                itemType = ShopItem.ItemType.Chest,
                quantity = promo.chest
            });
            itemTypeList.Add(ShopItem.ItemType.Chest);
            itemQuantityList.Add(promo.chest);
        }
        if (promo.eventChest > 0) {
            itemDataList.Add(new ShopItem.ItemData() {
                itemType = ShopItem.ItemType.EventChest,
                quantity = promo.eventChest
            });
            itemTypeList.Add(ShopItem.ItemType.EventChest);
            itemQuantityList.Add(promo.eventChest);
        }
        
        // Any promotion whose type is not ProductType.Consumable becomes non-consumable, so
        // restores run it through CheckItemTypeValidForPurchase. All five part types here fall to
        // that check's default and pass.
        ShopItem promoItem = new BundleShopItem() {
            identifier = promo.productId,
            shortKey = promo.shortKey,
            isConsumable = promo.type == ProductType.Consumable,
            isIAP = true,
            currency = ShopItem.CurrencyType.RealMoney,
            price = 0.0,
            itemType = ShopItem.ItemType.Bundle,
            quantity = 1,
            bundledItemTypes = itemTypeList.ToArray(),
            bundledItemQuantity = itemQuantityList.ToArray(),
            bundledItemData = itemDataList.ToArray(),
            analyticsItemType = "ServerSpecial",
            analyticsItemId = promo.shortKey
        };
        // An identifier already in the catalog keeps its existing entry and the new bundle is
        // dropped. A repeated productId, or one that clashes with a built-in item, therefore
        // changes nothing.
        if (!itemsDictionary.ContainsKey(promoItem.identifier)) {
            itemsDictionary.Add(promoItem.identifier, promoItem);
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds until PromotionManager reports its promotions loaded, and proceeds
    /// at once when there is no PromotionManager instance. Store data is attached only to
    /// identifiers in the catalog when the product request completes, so waiting gives promotion
    /// bundles a chance to be added first.
    /// </summary>
    private IEnumerator InitIAPAgent() {
        while (PromotionManager.Instance != null && !PromotionManager.Instance.IsPromotionLoaded) {
            yield return new WaitForSeconds(0.1f);
        }
        // Once the agent is initialized, InitCallback is called directly with SUCCESS. This skips
        // a second init but still requests products if no request has succeeded yet.
        if (!isAgentInit) {
            IAPAgent.Instance.init(InitCallback);
        } else {
            InitCallback(IAPCode.SUCCESS, string.Empty);
        }
    }

    /// <summary>
    /// Only SUCCESS changes state. PLUGIN_ERROR_MSG and any other code leave isAgentInit false, so
    /// the next purchase or restore restarts InitIAPAgent.
    /// </summary>
    private void InitCallback(IAPCode _result, string _error) {
        switch (_result) {
            case IAPCode.SUCCESS:
                isAgentInit = true;
                if (!isProductRequested) {
                    LoadIAPProducts();
                }
                break;
            case IAPCode.PLUGIN_ERROR_MSG:
                break;
        }
    }

    /// <summary>
    /// Does nothing once a product request has succeeded. Otherwise the response arrives in
    /// RequestIAPProductCompletedCallback.
    /// </summary>
    private void LoadIAPProducts() {
        if (!isProductRequested) {
            IAPAgent.Instance.requestIAPProduct(RequestIAPProductCompletedCallback);
        }
    }

    /// <summary>
    /// On SUCCESS it attaches store data to catalog entries by product id, ignoring products the
    /// catalog lacks. It then rebuilds UnfulfilledItems from the purchases the agent lists as
    /// owned, and a null owned list leaves it empty with no event.
    /// </summary>
    private void RequestIAPProductCompletedCallback(IAPCode _result, string _error, List<IAPProduct> _listOfProduct, List<IAPVerifiedProduct> _listOfOwnItems) {
        switch (_result) {
            case IAPCode.SUCCESS:
                isProductRequested = true;
                foreach (IAPProduct product in _listOfProduct) {
                    if (itemsDictionary.ContainsKey(product.m_id)) {
                        // This is where a catalog entry receives its IAPProduct, so an entry whose
                        // identifier the store does not return never gets one.
                        itemsDictionary[product.m_id].SetIAPProduct(product);
                    }
                }

                // Cleared before the scan, so items fulfilled since the last request drop out.
                UnfulfilledItems.Clear();
                if (_listOfOwnItems != null) {
                    for (int i = 0; i < _listOfOwnItems.Count; i++) {
                        // Owned products missing from the catalog are skipped. Consumables always
                        // pass CheckItemValidForPurchase, while non-consumables pass only if every
                        // part still needs granting.
                        ShopItem item = FindItem(_listOfOwnItems[i].productId);
                        if (item != null && CheckItemValidForPurchase(item)) {
                            UnfulfilledItems.Add(item);
                        }
                    }

                    // Nothing is announced for an empty result or when no handler is attached.
                    if (UnfulfilledItems.Count > 0 && OnUnfulfilledItemsDetected != null) {
                        OnUnfulfilledItemsDetected(UnfulfilledItems);
                    }
                }

                break;
            // Any code other than SUCCESS, including PLUGIN_ERROR_MSG, leaves isProductRequested
            // false.
            default:
                break;
            case IAPCode.PLUGIN_ERROR_MSG:
                break;
        }
    }

    /// <summary>
    /// Routes by payment method. IAP items go to the agent after the reachability and readiness
    /// checks, and gem or gold items are paid for and granted at once. An in-game purchase the
    /// player cannot afford, or one priced in any other currency, returns silently with no
    /// callback, event or popup.
    /// </summary>
    public void RequestItemPurchase(ShopItem item, string userId, Action<IAPVerifiedProduct> callback) {
        if (item.isIAP) {
            // Without a network it shows INTERNET_REQUIRED and returns without calling the
            // callback or showing the overlay.
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
            } else {
                // A request made before the agent is ready is dropped, not queued. The init or
                // product request is restarted, the player sees a generic error, and the purchase
                // must be tried again.
                if (!isAgentInit) {
                    StartCoroutine(InitIAPAgent());
                    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                    return;
                }
                if (!isProductRequested) {
                    LoadIAPProducts();
                    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                    return;
                }
                // Stored before purchaseItem, since the agent may report back through
                // PurchaseCompletedCallback, which reads this field.
                ItemPurchaseCompletedCallback = callback;
                // Shown here and hidden in PurchaseCompletedCallback whatever the result.
                UIManager.Instance.ShowProcessingOverlay();
                // The user id is set on the agent before each purchase, ahead of the purchaseItem
                // call.
                IAPAgent.Instance.setUserId(userId);
                IAPAgent.Instance.purchaseItem(item.identifier, PurchaseCompletedCallback);
            }
        } else if (item.currency == ShopItem.CurrencyType.Gem) {
            // Both the displayed balance and the real balance must cover the price, so the
            // purchase is refused while the display lags behind. For example, Price 100 with Gems
            // 150 and DisplayedGems 90 is refused. Gems is cast to int before the comparison.
            if (item.Price <= PlayerSystem.Instance.DisplayedGems && item.Price <= (int)PlayerSystem.Instance.Gems) {
                // Both balances drop by the same amount. Convert.ToInt32 rounds the negated price
                // to the nearest integer, halves to even, so a price of 24.5 would deduct 24;
                // every gem price in this catalog is whole.
                PlayerSystem.Instance.AddGems(Convert.ToInt32(-item.Price));
                PlayerSystem.Instance.AddDisplayedGems(Convert.ToInt32(-item.Price));
                // The grant happens after payment and before the callback and event, so both
                // observe the new state.
                GiveItem(item);
                if (callback != null)
                    callback(IAPVerifiedProduct.EmptyProduct);
                if (OnShopItemPurchased != null)
                    OnShopItemPurchased(item);
            }
        } else if (item.currency == ShopItem.CurrencyType.Gold) {
            // Same two-balance rule in BigNumber. The price is converted to BigNumber for each
            // comparison, and Gold is converted through ToBigNumber.
            if ((BigNumber)item.Price <= PlayerSystem.Instance.DisplayedGold && (BigNumber)item.Price <= PlayerSystem.Instance.Gold.ToBigNumber()) {
                // Both gold balances drop by the negated price, matching the gem branch.
                PlayerSystem.Instance.AddGold((BigNumber)(-item.Price));
                PlayerSystem.Instance.AddDisplayedGold((BigNumber)(-item.Price));
                GiveItem(item);
                if (callback != null)
                    callback(IAPVerifiedProduct.EmptyProduct);
                if (OnShopItemPurchased != null)
                    OnShopItemPurchased(item);
            }
        }
    }

    /// <summary>
    /// Handles the agent's result for the one pending purchase. Every path ends by clearing
    /// ItemPurchaseCompletedCallback and hiding the overlay that RequestItemPurchase showed.
    /// </summary>
    private void PurchaseCompletedCallback(IAPCode _result, string _message, IAPVerifiedProduct verifiedProduct) {
        switch (_result) {
            // Any code other than SUCCESS and INTERNET_CONNECTION shows its numeric value in an
            // error popup and logs it. The caller's callback is not invoked on any failure.
            default:
                UIManager.Instance.DisplayErrorCodePopUp(string.Empty, string.Empty, (int)_result);
                Debug.LogWarningFormat("PurchaseCompletedCallback {0} : {1}", _result.ToString(), _message);
                break;
            case IAPCode.SUCCESS:
                // The grant comes before the save, so the save that follows includes it.
                if (itemsDictionary.ContainsKey(verifiedProduct.productId)) {
                    GiveItem(itemsDictionary[verifiedProduct.productId]);
                }
                // Saving before ConfirmItemPurchase means the grant is already on disk when the
                // agent is told to confirm the transaction.
                GameManager.Instance.SaveGame(true);
                ConfirmItemPurchase(itemsDictionary[verifiedProduct.productId]);
                if (ItemPurchaseCompletedCallback != null)
                    ItemPurchaseCompletedCallback(verifiedProduct);
                if (OnShopItemPurchased != null)
                    OnShopItemPurchased(itemsDictionary[verifiedProduct.productId]);
                break;
            // A lost connection gets the INTERNET_REQUIRED popup instead of the numeric error
            // popup.
            case IAPCode.INTERNET_CONNECTION:
                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                break;
        }

        // Cleared on every result, so a stored callback serves at most one purchase.
        ItemPurchaseCompletedCallback = null;
        UIManager.Instance.HideProcessingOverlay();
    }

    /// <summary>
    /// Acts only on items that are both consumable and IAP, and ignores any other item without
    /// storing its callback. For a matching item, the callback goes into the same slot
    /// RequestItemPurchase uses, replacing any pending purchase callback.
    /// </summary>
    public void RequestItemConsume(ShopItem item, Action<IAPVerifiedProduct> callback) {
        if (item.isConsumable && item.isIAP) {
            ItemPurchaseCompletedCallback = callback;
            IAPAgent.Instance.confirmPurchase(item.identifier);
        }
    }

    /// <summary>
    /// Non-IAP items have no store transaction and are skipped. Both the purchase path and the
    /// restore path call this after the grant and save.
    /// </summary>
    public void ConfirmItemPurchase(ShopItem item) {
        if (item.isIAP) {
            IAPAgent.Instance.confirmPurchase(item.identifier);
        }
    }

    /// <summary>
    /// Grants each ItemData that GetItemData returns, in array order; an empty array grants
    /// nothing. Because it has no payment or event step, calling it directly grants without
    /// charging and without raising OnShopItemPurchased.
    /// </summary>
    public void GiveItem(ShopItem item) {
        ShopItem.ItemData[] itemDataArray = item.GetItemData();
        for (int i = 0; i < itemDataArray.Length; i++) {
            GiveItem(itemDataArray[i]);
        }
    }
    
    /// <summary>
    /// Types with no case, including Bundle itself, grant nothing. The power-up, Charge,
    /// PrestigeNoReset, AllPowers, EvmevanCrab, VipSubscription, gem-set, skin and
    /// MassiveGoldSwarm cases ignore quantity, so a quantity above 1 still grants once.
    /// </summary>
    public void GiveItem(ShopItem.ItemData itemData) {
        ShopItem.ItemType itemType = itemData.itemType;
        // Only the Gems, Crystals, Chest, EventChest, SkillPoint and BurrowCrab cases read this
        // value.
        int itemQuantity = (int)itemData.quantity;
        switch (itemType) {
            // Each single power-up calls Activate on its own PowerUpManager entry. The matching
            // catalog entries' enabledDelegate reports false while that power-up IsActive.
            case ShopItem.ItemType.MassiveGold:
                MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.Activate();
                break;
            case ShopItem.ItemType.InstantKill:
                MonoSingleton<PowerUpManager>.Instance.instantKillSpecialPowerUp.Activate();
                break;
            case ShopItem.ItemType.AbyssDistance:
                MonoSingleton<PowerUpManager>.Instance.abyssDistanceBoostSpecialPowerUp.Activate();
                break;
            case ShopItem.ItemType.DmgMultiply:
                MonoSingleton<PowerUpManager>.Instance.dmgBoostSpecialPowerUp.Activate();
                break;
            case ShopItem.ItemType.AutoSpawn:
                MonoSingleton<PowerUpManager>.Instance.autoSpawnSpecialPowerUp.Activate();
                break;
            case ShopItem.ItemType.Gems:
                PlayerSystem.Instance.AddGems(itemQuantity);
                break;
            case ShopItem.ItemType.Crystals:
                // ResetNewAcquiredCrystals runs once before the loop, not once per crystal. Then
                // one random new crystal is drawn and acquired per unit, so quantity 5 makes five
                // draws and a quantity of 0 or less makes none.
                MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();
                for (int i = 0; i < itemQuantity; i++) {
                    CrystalData newCrystalData = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
                    MonoSingleton<CrystalManager>.Instance.AcquireCrystal(newCrystalData);
                }
                break;
            case ShopItem.ItemType.Charge:
                MonoSingleton<GameManager>.Instance.Charge();
                break;
            case ShopItem.ItemType.PrestigeNoReset:
                // Prestige is called with false on each grant, whatever the quantity.
                MonoSingleton<GameManager>.Instance.Prestige(false);
                break;
            case ShopItem.ItemType.AllPowers:
                MonoSingleton<PowerUpManager>.Instance.StackableActivateAllPowerUps();
                break;
            case ShopItem.ItemType.EvmevanCrab:
                //Unlock Slot
                SpecialCreatureSystem.Instance.UnlockCreatureSlot(SpecialCreatureSystem.CreatureType.EvmevanCrab);
                break;
            case ShopItem.ItemType.GarnetGemFullSet:
                // Builds a fresh array with one CrystalData per crystal of the type, each keeping
                // its crystalIndex with crystalCount 1, and acquires them in one call. A type with
                // no crystals gives an empty array.
                CrystalData[] garnetSet = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType( CrystalManager.CrystalType.Garnet );
                CrystalData[] garnetStackedSetData = new CrystalData[garnetSet.Length];
                for (int i = 0; i < garnetStackedSetData.Length; i++) {
                    garnetStackedSetData[i] = new CrystalData();
                    garnetStackedSetData[i].crystalIndex = garnetSet[i].crystalIndex;
                    garnetStackedSetData[i].crystalCount = 1;
                }
                MonoSingleton<CrystalManager>.Instance.AcquireCrystal(garnetStackedSetData);
                break;
            case ShopItem.ItemType.VipSubscription:
                // Creates the VIP item first if Load and the save system have not, then starts it
                // at TimeManager's server UTC time rather than the device clock.
                CreateVIPSubscriptionShopItemIfNull();
                VipPackShopItem.Activate(MonoSingleton<TimeManager>.Instance.ServerUtcTime);
                break;
            case ShopItem.ItemType.Chest:
                // The quantity goes straight to CoopManager, e.g. 12 for the largest chest pack or
                // 20 for the five-part bundles.
                MonoSingleton<CoopManager>.Instance.AddChest(itemQuantity);
                break;
            case ShopItem.ItemType.AmethystGemFullSet:
                // Same construction as the garnet set, for the Amethyst type.
                CrystalData[] amethystSet = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType( CrystalManager.CrystalType.Amethyst );
                CrystalData[] amethystStackedSetData = new CrystalData[amethystSet.Length];
                for (int i = 0; i < amethystStackedSetData.Length; i++) {
                    amethystStackedSetData[i] = new CrystalData();
                    amethystStackedSetData[i].crystalIndex = amethystSet[i].crystalIndex;
                    amethystStackedSetData[i].crystalCount = 1;
                }
                MonoSingleton<CrystalManager>.Instance.AcquireCrystal(amethystStackedSetData);
                break;
            case ShopItem.ItemType.EmeraldGemFullSet:
                // Same construction as the garnet set, for the Emerald type.
                CrystalData[] emeraldSet = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType( CrystalManager.CrystalType.Emerald );
                CrystalData[] emeraldStackedSetData = new CrystalData[emeraldSet.Length];
                for (int i = 0; i < emeraldStackedSetData.Length; i++) {
                    emeraldStackedSetData[i] = new CrystalData();
                    emeraldStackedSetData[i].crystalIndex = emeraldSet[i].crystalIndex;
                    emeraldStackedSetData[i].crystalCount = 1;
                }
                MonoSingleton<CrystalManager>.Instance.AcquireCrystal(emeraldStackedSetData);
                break;
            case ShopItem.ItemType.EventChest:
                // The quantity goes straight to CoopManager, e.g. 2 for the eventchest item or 6
                // for the five-part bundles.
                MonoSingleton<CoopManager>.Instance.AddEventChest(itemQuantity);
                break;
            case ShopItem.ItemType.Skin_HLWN2018_IAP1:
                // Each skin case's unlock string must match the one HasSpecialSkins checks in
                // CheckItemTypeValidForPurchase. Otherwise an owned skin would keep passing
                // restores and be granted again.
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("HLWN2018_IAP1");
                break;
            case ShopItem.ItemType.Skin_HLWN2018_IAP2:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("HLWN2018_IAP2");
                break;
            case ShopItem.ItemType.Skin_HLWN2018_IAP3:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("HLWN2018_IAP3");
                break;
            case ShopItem.ItemType.Skin_XMAS2018_IAP1:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("XMAS2018_IAP1");
                break;
            case ShopItem.ItemType.Skin_XMAS2018_IAP2:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("XMAS2018_IAP2");
                break;
            case ShopItem.ItemType.Skin_XMAS2018_IAP3:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("XMAS2018_IAP3");
                break;
            case ShopItem.ItemType.Skin_CNY2019_IAP1:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("CNY2019_IAP1");
                break;
            case ShopItem.ItemType.Skin_CNY2019_IAP2:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("CNY2019_IAP2");
                break;
            case ShopItem.ItemType.Skin_CNY2019_IAP3:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("CNY2019_IAP3");
                break;
            case ShopItem.ItemType.SkillPoint:
                // SkillManager receives the full quantity, e.g. 24 for genepack3.
                SkillManager.Instance.AddSkillPoints(itemQuantity);
                break;
            case ShopItem.ItemType.Skin_CARNIVAL2019_IAP1:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("CARNIVAL2019_IAP1");
                break;
            case ShopItem.ItemType.Skin_CARNIVAL2019_IAP2:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("CARNIVAL2019_IAP2");
                break;
            case ShopItem.ItemType.Skin_CARNIVAL2019_IAP3:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("CARNIVAL2019_IAP3");
                break;
            case ShopItem.ItemType.Skin_EASTER2019_IAP1:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("EASTER2019_IAP1");
                break;
            case ShopItem.ItemType.Skin_EASTER2019_IAP2:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("EASTER2019_IAP2");
                break;
            case ShopItem.ItemType.Skin_EASTER2019_IAP3:
                SpecialCreatureSystem.Instance.UnlockSpecialSkins("EASTER2019_IAP3");
                break;
            case ShopItem.ItemType.BurrowCrab:
                // The count is added first, and then the launch button is refreshed so it reflects
                // the new count.
                PlayerSystem.Instance.AddBurrowCrabCount(itemQuantity);
                UIManager.Instance.UpdateLaunchBurrowCrabButton();
                break;
            case ShopItem.ItemType.MassiveGoldSwarm:
                // ActivateSpecial is used here, not the Activate that the MassiveGold case calls.
                MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.ActivateSpecial();
                break;
        }
    }

    /// <summary>
    /// Returns null for an unknown identifier. Dictionary.ContainsKey throws ArgumentNullException
    /// for a null identifier.
    /// </summary>
    public ShopItem FindItem(string identifier) {
        if (itemsDictionary.ContainsKey(identifier)) {
            return itemsDictionary[identifier];
        }
        return null;
    }

    /// <summary>
    /// Uses the same readiness gating as RequestItemPurchase, without the reachability check. When
    /// the agent or products are not ready, the callback is not stored and is never called.
    /// </summary>
    public void RestorePurchases(Action callback) {
        if (!isAgentInit) {
            StartCoroutine(InitIAPAgent());
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
        } else {
            if (!isProductRequested) {
                LoadIAPProducts();
                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
            } else {
                // Stored only once the restore is actually sent to the agent.
                ItemRestoreCompletedCallback = callback;
                UIManager.Instance.ShowProcessingOverlay();
                // The overlay shown just before this call is hidden in either branch of
                // RestorePurchasesCompleteCallback or at the end of the success coroutine.
                IAPAgent.Instance.restorePurchases(RestorePurchasesCompleteCallback);
            }
        }
    }

    /// <summary>
    /// A successful restore hands the product list to a coroutine. A failed one clears the callback
    /// and hides the overlay without calling it or raising OnPurchasesRestored.
    /// </summary>
    private void RestorePurchasesCompleteCallback(IAPCode _result, string _message, List<IAPVerifiedProduct> _verifiedProducts) {
        switch (_result) {
            case IAPCode.SUCCESS:
                StartCoroutine(RestorePurchasesSuccessCoroutine(_verifiedProducts));
                break;
            default:
                ItemRestoreCompletedCallback = null;
                UIManager.Instance.HideProcessingOverlay();
                break;
        }
    }

    /// <summary>
    /// Grants each reported product that is in the catalog and passes CheckItemValidForPurchase.
    /// For each one it saves, confirms and raises OnShopItemPurchased, then waits one frame;
    /// skipped products take no frame. For example, three reported skins of which one is already
    /// owned grant two and yield twice before the final save.
    /// </summary>
    private IEnumerator RestorePurchasesSuccessCoroutine(List<IAPVerifiedProduct> _verifiedProducts) {
        for (int i = 0; i < _verifiedProducts.Count; i++) {
            ShopItem shopItem = FindItem(_verifiedProducts[i].productId);
            if (shopItem != null && CheckItemValidForPurchase(shopItem)) {
                GiveItem(shopItem);
                // Each granted item is saved with SaveGame(false) before it is confirmed, and the
                // whole restore ends with one SaveGame(true).
                GameManager.Instance.SaveGame(false);
                ConfirmItemPurchase(shopItem);
                if (OnShopItemPurchased != null)
                    OnShopItemPurchased(shopItem);
                yield return null;
            }
        }

        // The caller's callback runs before OnPurchasesRestored, both after every grant has
        // finished.
        if (ItemRestoreCompletedCallback != null)
            ItemRestoreCompletedCallback();
        if (OnPurchasesRestored != null)
            OnPurchasesRestored();

        // The final save and cleanup run even when no product was granted.
        GameManager.Instance.SaveGame(true);
        ItemRestoreCompletedCallback = null;
        UIManager.Instance.HideProcessingOverlay();
        yield break;
    }

    /// <summary>
    /// Consumables always pass. A non-consumable passes only if every one of its ItemData types
    /// passes CheckItemTypeValidForPurchase, and the first failing type ends the scan. A
    /// non-consumable whose GetItemData returns an empty array passes.
    /// </summary>
    private bool CheckItemValidForPurchase(ShopItem shopItem) {
        bool isItemValid = true;

        if (shopItem.isConsumable) {
            isItemValid = true;
        } else {
            ShopItem.ItemData[] shopItemData = shopItem.GetItemData();
            for (int i = 0; i < shopItemData.Length; i++) {
                if (!CheckItemTypeValidForPurchase(shopItemData[i].itemType)) {
                    isItemValid = false;
                    break;
                }
            }
        }

        return isItemValid;
    }

    /// <summary>
    /// Types with no case pass, so only EvmevanCrab and the fifteen skin types can fail. Adding a
    /// restorable one-time item means adding a case here.
    /// </summary>
    private bool CheckItemTypeValidForPurchase(ShopItem.ItemType itemType) {
        bool isItemValid = true;

        switch (itemType) {
            default:
                isItemValid = true;
                break;
            //Restore previous cumulative iap item
            case ShopItem.ItemType.EvmevanCrab:
                // Valid only while the slot is still locked. The evmevancrab bundle is
                // non-consumable, so a restore with the slot locked grants the slot and its 180
                // gems again. With the slot unlocked it grants nothing.
                isItemValid = SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType( SpecialCreatureSystem.CreatureType.EvmevanCrab ).IsLocked;
                break;
            case ShopItem.ItemType.Skin_HLWN2018_IAP1:
                // Each skin passes only while HasSpecialSkins reports it missing, so an owned skin
                // is not granted again by a restore or the owned-purchase scan.
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("HLWN2018_IAP1");
                break;
            case ShopItem.ItemType.Skin_HLWN2018_IAP2:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("HLWN2018_IAP2");
                break;
            case ShopItem.ItemType.Skin_HLWN2018_IAP3:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("HLWN2018_IAP3");
                break;
            case ShopItem.ItemType.Skin_XMAS2018_IAP1:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("XMAS2018_IAP1");
                break;
            case ShopItem.ItemType.Skin_XMAS2018_IAP2:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("XMAS2018_IAP2");
                break;
            case ShopItem.ItemType.Skin_XMAS2018_IAP3:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("XMAS2018_IAP3");
                break;
            case ShopItem.ItemType.Skin_CNY2019_IAP1:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("CNY2019_IAP1");
                break;
            case ShopItem.ItemType.Skin_CNY2019_IAP2:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("CNY2019_IAP2");
                break;
            case ShopItem.ItemType.Skin_CNY2019_IAP3:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("CNY2019_IAP3");
                break;
            case ShopItem.ItemType.Skin_CARNIVAL2019_IAP1:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("CARNIVAL2019_IAP1");
                break;
            case ShopItem.ItemType.Skin_CARNIVAL2019_IAP2:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("CARNIVAL2019_IAP2");
                break;
            case ShopItem.ItemType.Skin_CARNIVAL2019_IAP3:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("CARNIVAL2019_IAP3");
                break;
            case ShopItem.ItemType.Skin_EASTER2019_IAP1:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("EASTER2019_IAP1");
                break;
            case ShopItem.ItemType.Skin_EASTER2019_IAP2:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("EASTER2019_IAP2");
                break;
            case ShopItem.ItemType.Skin_EASTER2019_IAP3:
                isItemValid = !SpecialCreatureSystem.Instance.HasSpecialSkins("EASTER2019_IAP3");
                break;
        }

        return isItemValid;
    }

    /// <summary>
    /// Writes VIP state only while VipPackShopItem.IsActive. An inactive subscription is saved with
    /// VipData null, which LoadSaveGameData reads back as no start date and zero collected days.
    /// </summary>
    public string GetSaveGameData() {
        ShopSaveData shopSaveData = new ShopSaveData();
        SubscriptionSaveData vipSaveData = null;
        // Called so the method works even if the save system asks for data before Load has run.
        CreateVIPSubscriptionShopItemIfNull();
        if (VipPackShopItem.IsActive) {
            vipSaveData = new SubscriptionSaveData();
            // The Value read relies on IsActive being true only when startDate has a value; Value
            // on an empty nullable throws InvalidOperationException.
            vipSaveData.StartDate = VipPackShopItem.startDate.Value;
            vipSaveData.Days = VipPackShopItem.collectedDays;
        }
        shopSaveData.VipData = vipSaveData;

        // Serialized as JSON with Newtonsoft, and LoadSaveGameData reads the same ShopSaveData
        // shape back.
        return Newtonsoft.Json.JsonConvert.SerializeObject(shopSaveData);
    }

    /// <summary>
    /// Restores or clears the VIP state. It creates the VIP entries first, so it can run before
    /// Load, in which case Load's own call then adds nothing.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString) {
        ShopSaveData shopSaveData = Newtonsoft.Json.JsonConvert.DeserializeObject<ShopSaveData>(dataString);
        CreateVIPSubscriptionShopItemIfNull();
        // Start date and collected days are copied back as saved, whatever they are.
        if (shopSaveData.VipData != null) {
            VipPackShopItem.startDate = shopSaveData.VipData.StartDate;
            VipPackShopItem.collectedDays = shopSaveData.VipData.Days;
        } else {
            // A save without VipData clears any VIP state already in memory rather than leaving it
            // in place.
            VipPackShopItem.startDate = null;
            VipPackShopItem.collectedDays = 0;
        }
    }
}
