/*
 * Shows a popup summarizing co-op thanks: the total, a recent thanks list and the experience from
 * newly claimed thanks. Init pre-creates a fixed pool of hidden list items. Before each showing,
 * PrepareBeforeShowPopUp reads CoopManager state, fills the texts and calls UpdateList, which
 * attaches and refreshes pooled items, so Init must run first.
 */
using System.Collections.Generic;
using Evmevan;
using UnityEngine;

public class CoopAlliesPopUp : PopUp
{
	/// <summary>
	/// Sets both the pool size and how many recent entries can appear; entries past index 19 are
	/// never shown.
	/// </summary>
	private const int MAX_LIST_ITEMS = 20;

	public tk2dTextMesh totalThanksText;

	public tk2dTextMesh lastClaimedText;

	public CoopThanksListItem listItemTemplate;

	public tk2dUIScrollableArea scrollableArea;

	public tk2dUILayoutContainerSizer layoutContainerSizer;

	private List<CoopThanksListItem> listItems = new List<CoopThanksListItem>();

    public override bool Init()
    {
        if (base.Init())
        {
            for (int i = 0; i < MAX_LIST_ITEMS; i++)
            {
                // Clones stay hidden under the popup until an entry exists for their index.
                CoopThanksListItem coopThanksListItem = Object.Instantiate(listItemTemplate);
                coopThanksListItem.gameObject.SetActiveWithCheck(false);
                coopThanksListItem.transform.SetParent(base.transform);
                listItems.Add(coopThanksListItem);
            }
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        totalThanksText.SetLanguageFormatText("ui_popup_coopallies_textformat_totalthanks_colored", "Game", MonoSingleton<CoopManager>.Instance.LastRetrievedThanksTotalAmount, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor, Color.white);

        UpdateList();

        // One amount feeds both halves of the line: the experience computed from it and the raw
        // thanks count, joined by ".".
        int newThanksAmount = MonoSingleton<CoopManager>.Instance.NewThanksAmount;
        string text = string.Format(Language.Get("ui_textformat_exp_plus_colored", "Game"), FormulaCalculations.CalculateExpForThanks(newThanksAmount), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
        string text2 = string.Format(Language.Get("ui_textformat_thanks_colored", "Game"), newThanksAmount, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
        lastClaimedText.SetText(string.Format("{0} {1} {2}", text, ".", text2), true);
    }

    private void UpdateList()
    {
        for (int i = 0; i < MAX_LIST_ITEMS; i++)
        {
            if (!MonoSingleton<CoopManager>.Instance.RecentThanksList.HasIndex(i))
            {
                continue;
            }
            // Items are appended in order, so fewer than i+1 items means slot i is unattached;
            // with 3 attached and i = 3, item 3 becomes the fourth.
            if (scrollableArea.ContentLayoutContainer.ItemCount <= i)
            {
                scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(listItems[i].uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), scrollableArea.ContentLayoutContainer.ItemCount);
                listItems[i].transform.SetLocalPositionZ(0f);
                listItems[i].gameObject.SetActiveWithCheck(true);
            }
            listItems[i].UpdateItem(MonoSingleton<CoopManager>.Instance.RecentThanksList[i]);
        }
        // Sets the scroll range to the laid-out height so newly attached items can be reached.
        scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize().y;
    }
}
