/*
 * Shows gem shop offers in two slots when the player lacks gems. Init finds the pack with the most
 * gems per unit of price and puts the third shop item in slot two. UpdateListItems puts the
 * smallest pack that covers the shortfall in slot one, and changes slot two when both would show
 * the same pack.
 */
using UnityEngine;
using Evmevan;

public class NotEnoughGemPopUp : PopUp {
	public NotEnoughGemPopUpListItem[] items;
	
	GemShopItem bestValueItem;
	GemShopItem mostPopularItem;
	
	public override bool Init () {
		if (!isInit && base.Init() ) {
			// Needs at least one gem item. The loop replaces this starting pick only on a strictly
			// higher ratio, so the earlier item wins a tie.
			bestValueItem = MonoSingleton<ShopManager>.Instance.GemItems[0];
			int bestValueGem = (int)MonoSingleton<ShopManager>.Instance.GemItems[0].quantity;
			double bestValueValue = bestValueGem / System.Math.Max(MonoSingleton<ShopManager>.Instance.GemItems[0].Price, 1);
			
			for (int i = 1; i < MonoSingleton<ShopManager>.Instance.GemItems.Count; ++i) {
				int gem = (int)MonoSingleton<ShopManager>.Instance.GemItems[i].quantity;
				double value = gem / System.Math.Max(MonoSingleton<ShopManager>.Instance.GemItems[i].Price, 1);
				if (value > bestValueValue) {
					bestValueItem = MonoSingleton<ShopManager>.Instance.GemItems[i];
					bestValueValue = value;
				}
			}
			
			// A fixed shop position, so the gem list needs at least three items and items needs at
			// least two slots.
			mostPopularItem = MonoSingleton<ShopManager>.Instance.GemItems[2];
			items[1].AssignShopItem(mostPopularItem);
			items[1].UpdateNameText(Language.Get("ui_popup_notenoughgems_bestvalue"));
			
			return true;
		}
		return false;
	}
	
	public void UpdateListItems(int gemsNeeded) {
		
		if (!isInit) {
			// Init sets bestValueItem and mostPopularItem, which the code below reads.
			Init();	
		}
		
		// For example, if 120 gems are needed and 50 are shown, 70 remain; from packs of 50, 100
		// and 500, the loop picks 100, the smallest strictly above 70.
		int remainingGemsNeeded = gemsNeeded - PlayerSystem.Instance.DisplayedGems;
		GemShopItem justEnoughItem = null;
		int justEnoughGem = int.MaxValue;
		for (int i = 0; i < MonoSingleton<ShopManager>.Instance.GemItems.Count; i++) {
			int gem = (int)MonoSingleton<ShopManager>.Instance.GemItems[i].quantity;
			if (gem > remainingGemsNeeded && gem < justEnoughGem) {
				justEnoughItem = MonoSingleton<ShopManager>.Instance.GemItems[i];
				justEnoughGem = gem;
			}	
		}
		
		// An exact match is not strictly above the shortfall, so if no pack holds more than it,
		// this falls back to the best-value item.
		if (justEnoughItem == null) {
			justEnoughItem = bestValueItem;
		}
		
		items[0].AssignShopItem(justEnoughItem);
		items[0].UpdateNameText(Language.Get("ui_popup_notenoughgems_justenough"));
		// Keeps both slots from showing the same pack.
		if (justEnoughItem == mostPopularItem) {
			items[1].AssignShopItem(bestValueItem);
			items[1].UpdateNameText(Language.Get("ui_popup_notenoughgems_mostpopular"));
		}
		else {
			items[1].AssignShopItem(mostPopularItem);
			items[1].UpdateNameText(Language.Get("ui_popup_notenoughgems_bestvalue"));	
		}
	}
	
	protected override void PrepareBeforeShowPopUp ()
	{
		base.PrepareBeforeShowPopUp();
	}
}
