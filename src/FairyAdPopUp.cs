/*
 * A yes/no popup describing a fairy bonus. The title and description come from FairyManager for
 * the bonus given to SetFairyBonus before showing. Each prepare resets to the yes and no buttons.
 * ShowCollectButton swaps them for a collect button whose callback runs at most once for each
 * ShowCollectButton call.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class FairyAdPopUp : OptionPopUp
{
    public tk2dTextMesh titleText;
    public tk2dTextMesh descriptionText;
    public tk2dBaseSprite iconSprite;
    public SpriteButton collectRewardButton;
	
	private Fairy.Bonus currentFairyBonus;
	private Action onCollectCallback;

	public void SetFairyBonus(Fairy.Bonus bonus)
	{
		currentFairyBonus = bonus;
	}
	
	public override bool Init()
	{
		if(base.Init() == true)
		{
            collectRewardButton.OnClick += CollectRewardButtonClickHandler;
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The callback is cleared after it runs, so further clicks do nothing until ShowCollectButton
	/// supplies a new one.
	/// </summary>
	private void CollectRewardButtonClickHandler()
	{
		if(onCollectCallback != null)
		{
			onCollectCallback();
			onCollectCallback = null;
		}
	}
	
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		
		titleText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyBonusAdTitle(currentFairyBonus));
		descriptionText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyBonusAdDescription(currentFairyBonus));
		
		HideCollectButton();
	}
	
	public void ShowCollectButton(Action callback)
	{
		onCollectCallback = callback;
		collectRewardButton.gameObject.SetActive(true);
		yesButton.gameObject.SetActive(false);
		noButton.gameObject.SetActive(false);
	}
	
	public void HideCollectButton()
	{
		collectRewardButton.gameObject.SetActive(false);
		yesButton.gameObject.SetActive(true);
		noButton.gameObject.SetActive(true);
	}

    /// <summary>
    /// The collect button is enabled and disabled together with the base buttons, so it follows the
    /// same delayed enabling.
    /// </summary>
    public override void EnableButtons()
    {
        base.EnableButtons();
        collectRewardButton.IsEnabled = true;
    }

    public override void DisableButtons()
    {
        base.DisableButtons();
        collectRewardButton.IsEnabled = false;
    }
}
