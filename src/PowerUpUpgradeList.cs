/*
 * Builds a scrollable list with one item per power-up in PowerUpManager, cloning a template into
 * the scroll area's layout container. Each clone points back at this list. Init runs only once and
 * sizes the scroll content and the visible area. PrestigeReset destroys every item and builds the
 * list again.
 */
using UnityEngine;

public class PowerUpUpgradeList : MonoBehaviour
{
	public Camera uiCamera;
	public PowerUpUpgradeListItem listItemTemplate;
	public tk2dUIScrollableArea scrollableArea;
	public tk2dUILayoutContainerSizer layoutContainerSizer;

	private bool isInit;

	public void Init()
	{
		if (isInit) return;

		InitListItems();

		scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize().y;
		gameObject.SetActive(true); // Need to call OnSpawned BEFORE setting VisibleAreaLength, else will encounter divide by zero Error
		gameObject.SetActive(false);  // Need to call OnSpawned BEFORE setting VisibleAreaLength, else will encounter divide by zero Error
		scrollableArea.VisibleAreaLength = layoutContainerSizer.GetMaxBounds().y - layoutContainerSizer.GetMinBounds().y;
		isInit = true;
	}

	public void Refresh()
	{
		layoutContainerSizer.Refresh();
	}

	private void InitListItems()
	{
		for (var i = 0; i < MonoSingleton<PowerUpManager>.Instance.powerUps.Length; i++)
		{
			var listItem = Instantiate(listItemTemplate);
			// Inserting at the current ItemCount appends, so items appear in the same order as the
			// powerUps array.
			scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(listItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(),
				scrollableArea.ContentLayoutContainer.ItemCount);
			listItem.transform.SetLocalPositionZ(0);
			listItem.parentList = this;
			listItem.AssignPowerUp(MonoSingleton<PowerUpManager>.Instance.powerUps[i]);

			listItem.gameObject.SetActive(true);
		}
	}

	private void ResetList()
	{
		// Always takes index 0, because each RemoveLayout call shortens layoutItems. The loop ends
		// when the container is empty.
		while (scrollableArea.ContentLayoutContainer.layoutItems.Count > 0)
		{
			var layout = scrollableArea.ContentLayoutContainer.layoutItems[0].layout;
			scrollableArea.ContentLayoutContainer.RemoveLayout(layout);
			Destroy(layout.gameObject);
		}
	}

	public void PrestigeReset()
	{
		ResetList();
		InitListItems();
	}
}
