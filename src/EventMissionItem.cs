using System;
using UnityEngine;

/// <summary>
/// One milestone of an event mission: its reward (icon, amount) and target. The item is in one of
/// three states: not reached (target shown), available (claim button) or claimed. A tap on claim
/// raises OnClaimButtonClicked; the pop-up decides whether the claim is valid.
/// </summary>
public class EventMissionItem : MonoBehaviour
{
    [Header("Reward")]
    public tk2dBaseSprite rewardIconSprite;
    public tk2dTextMesh rewardAmountText;
    public tk2dTextMesh targetAmountText;

    [Header("States")]
    public GameObject highlightObject;
    public GameObject rewardClaimedObject;
    public GameObject claimButtonObject;
    public GameObject claimedPanel;
    public GameObject targetPanel;
    public SpriteButton claimButton;

    [Header("Reward info")]
    public MinipopupBasicButton rewardInfoButton;

    public event Action<EventMissionItem> OnClaimButtonClicked;

    private RewardItemData rewardItemData;
    private int target;
    private int rewardIndex;
    private bool isClaimButtonWired;

    public int RewardIndex { get { return rewardIndex; } }

    public void Init(RewardItemData rewardItemData, int target, int rewardIndex)
    {
        if (!isClaimButtonWired && claimButton != null)
        {
            claimButton.OnClick += ClaimButtonClickHandler;
            isClaimButtonWired = true;
        }
        UpdateData(rewardItemData, target, rewardIndex);
    }

    /// <summary>Swaps the reward (e.g. the other faction's); null redraws the current one.</summary>
    public void Reinit(RewardItemData rewardItemData)
    {
        UpdateData(rewardItemData ?? this.rewardItemData, target, rewardIndex);
    }

    public void UpdateData(RewardItemData rewardItemData, int target, int rewardIndex)
    {
        this.rewardItemData = rewardItemData;
        this.target = target;
        this.rewardIndex = rewardIndex;

        targetAmountText.SetText(target.ToString(), true);
        if (rewardItemData == null)
        {
            return;
        }
        if (rewardIconSprite != null && rewardItemData.iconSpriteData != null)
        {
            rewardIconSprite.SetSprite(rewardItemData.iconSpriteData);
        }
        rewardAmountText.SetText(rewardItemData.GetRewardAmount().ToString(), true);
        ShouldIShowRewardAmountText(rewardItemData);
        if (rewardInfoButton != null)
        {
            rewardInfoButton.popupTitle = rewardItemData.Title;
            rewardInfoButton.popupDesc = rewardItemData.Description;
        }
    }

    /// <summary>Lets the reward's info button open its description through controller.</summary>
    public void SetMinipopup(BasicMiniPopupController controller)
    {
        if (rewardInfoButton == null || controller == null)
        {
            return;
        }
        rewardInfoButton.Init(controller);
    }

    /// <summary>Rewards that are not a plain amount (skins, fortune gems, choices) show no number.</summary>
    protected virtual void ShouldIShowRewardAmountText(RewardItemData rewardItemData)
    {
        switch (rewardItemData.type)
        {
            case RewardItemData.RewardType.SeasonSkin:
            case RewardItemData.RewardType.FortuneGem:
            case RewardItemData.RewardType.Dynamic:
                rewardAmountText.gameObject.SetActiveWithCheck(false);
                break;
            default:
                rewardAmountText.gameObject.SetActiveWithCheck(true);
                break;
        }
    }

    public virtual void SetStateNotAvailable()
    {
        SetObjects(false, false, false, false, true);
    }

    public virtual void SetStateAvailable()
    {
        SetObjects(true, false, true, false, false);
    }

    public virtual void SetStateClaimed()
    {
        SetObjects(false, true, false, true, false);
    }

    private void SetObjects(bool highlight, bool rewardClaimed, bool claim, bool claimed, bool targetShown)
    {
        highlightObject.SetActiveWithCheck(highlight);
        rewardClaimedObject.SetActiveWithCheck(rewardClaimed);
        claimButtonObject.SetActiveWithCheck(claim);
        claimedPanel.SetActiveWithCheck(claimed);
        targetPanel.SetActiveWithCheck(targetShown);
    }

    private void ClaimButtonClickHandler()
    {
        if (OnClaimButtonClicked != null)
        {
            OnClaimButtonClicked(this);
        }
    }
}
