/// <summary>
/// Lets the player pick one of several reward choices and claim it. Init numbers each item by its
/// array position and subscribes to item clicks and claim clicks, and Setup stores the choice data,
/// the callback and an index handed back when the reward is claimed. Each show clears the
/// selection, which hides the highlight and disables claiming until an item is clicked. Claiming
/// grants the chosen reward, plays a collection effect that matches its type, invokes the callback
/// and hides the pop-up.
/// </summary>
public class DynamicRewardPopUp : PopUp
{
	public DynamicRewardPopUpItem[] rewardPopUpItems;
	public SpriteButton claimButton;
	public UnityEngine.GameObject selectionHighlightObject;

	SelectableRewardItemData rewardItemData;
	System.Action<int> completedCallback;
	int rewardIndex;

    int currentSelectedIndex = -1;

	public override bool Init()
	{
		if (base.Init())
		{
			for (int i = 0; i < rewardPopUpItems.Length; i++)
			{
				// This position later both indexes rewardItemData.rewardChoices and places the
				// highlight, so the items must be in the same order as the choices.
				rewardPopUpItems[i].Setup(i);
				rewardPopUpItems[i].OnItemClick += RewardPopUpItemClick;
			}
			
			claimButton.OnClick += ClaimButtonClickHandler;
			return true;
		}
		return false;
	}
	
	public void Setup(SelectableRewardItemData rewardItemData, System.Action<int> completedCallback, int rewardIndex)
	{
		this.rewardItemData = rewardItemData;
		this.completedCallback = completedCallback;

		this.rewardIndex = rewardIndex;
	}

	protected override void PrepareBeforeShowPopUp ()
	{
		base.PrepareBeforeShowPopUp ();
		currentSelectedIndex = -1;
		UpdateSelectionHighlight();
	}

	void ClaimButtonClickHandler()
	{
		// currentSelectedIndex is non-negative here because the claim button is enabled only after
		// an item has been selected.
		var rewardData = MonoSingleton<RewardManager>.Instance.GiveReward(rewardItemData.rewardChoices[currentSelectedIndex]);
		if (rewardData != null)
		{
			switch (rewardData.type)
			{
				case RewardItemData.RewardType.Gem:
					MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(rewardData.amount, 50);
					break;
				case RewardItemData.RewardType.SkillPoint:
					MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, null, rewardData.amount);
					break;
				case RewardItemData.RewardType.Chest:
					MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, null, 0, 0, rewardData.amount);
					break;
				case RewardItemData.RewardType.Crystal:
                case RewardItemData.RewardType.AmethystCrystalSet:
                case RewardItemData.RewardType.EmeraldCrystalSet:
                case RewardItemData.RewardType.GarnetCrystalSet:
                    // The new crystals are read before the reset so that the effect still receives
                    // them.
                    var crystals = MonoSingleton<CrystalManager>.Instance.GetNewAcquiredCrystals();
					MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();
					MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, crystals);
					break;
			}
		}
		
		if (completedCallback != null)
		{
			completedCallback(rewardIndex);
		}

		HidePopUp(true);
	}

	void RewardPopUpItemClick(DynamicRewardPopUpItem popUpItem)
	{
		currentSelectedIndex = popUpItem.DynamicRewardIndex;
		UpdateSelectionHighlight();
	}

	void UpdateSelectionHighlight()
	{
		if (currentSelectedIndex < 0)
		{
			selectionHighlightObject.SetActiveWithCheck(false);
			claimButton.IsEnabled = false;
		}
		else
		{
			selectionHighlightObject.SetActiveWithCheck(true);
			selectionHighlightObject.transform.SetPositionXY(rewardPopUpItems[currentSelectedIndex].transform.localPosition);
			claimButton.IsEnabled = true;
		}
	}
}
