/*
 * Shows the end-of-event faction results and grants the end reward. Init runs once and builds two
 * fixed reward bundles. Each show, PrepareBeforeShowPopUp reads both faction scores and player
 * counts from EventsManager and sets the highlight colours, the team name and the reward amounts
 * shown. ShowPopUpWithEffect runs Init if needed, prepares the popup, then scales the content in.
 * Claiming closes the popup, gives one bundle through ShopManager, plays the chest effect with
 * effect auto-play paused, and marks the reward claimed. The display and the claim each decide win
 * or lose from the same score comparison, so the amounts in both must match the bundles.
 */
using UnityEngine;
using DG.Tweening;

public class FactionEndPopUp : PopUp
{
    public tk2dTextMesh nameText;
    public tk2dTextMesh score1;
    public tk2dTextMesh score2;
    public IconText playerCount1;
    public IconText playerCount2;
    public GameObject[] factionBG;
    public GameObject[] faction2BG;
    public Transform contentTransform;
    public SpriteButton claimButton;
    public tk2dTextMesh gemText;
    public tk2dTextMesh crystalText;
    public tk2dTextMesh chestText;
    public GameObject[] playerIcons;
    public Color32 goldColour;

    /// <summary>
    /// Built in Init: winReward holds 500 gems, 5 crystals and 5 chests, and loseReward holds 100,
    /// 1 and 1. The literal amounts in PrepareBeforeShowPopUp and ClaimButtonClickHandler repeat
    /// these numbers.
    /// </summary>
    private BundleShopItem winReward;
    private BundleShopItem loseReward;

    public FactionEndPopUp			() {}
	public override bool Init()
	{
		// The && short-circuits, so once isInit is set, base.Init is not called again and this
		// returns false. That keeps the faction update and the click subscription to a single run.
		if(isInit == false &&
			base.Init () == true)
		{
            // Runs only inside the first successful Init, after base.Init has succeeded.
            MonoSingleton<EventsManager>.Instance.UpdateFactions(EventsManager.ServerResult.SUCCESS);
            claimButton.OnClick += ClaimButtonClickHandler;


            winReward = new BundleShopItem
            {
                bundledItemData = new ShopItem.ItemData[]
                {
                    new ShopItem.ItemData { itemType = ShopItem.ItemType.Gems, quantity = 500 },
                    new ShopItem.ItemData { itemType = ShopItem.ItemType.Crystals, quantity = 5 },
                    new ShopItem.ItemData { itemType = ShopItem.ItemType.Chest, quantity = 5 }
                }
            };

            loseReward = new BundleShopItem
            {
                bundledItemData = new ShopItem.ItemData[]
                {
                    new ShopItem.ItemData { itemType = ShopItem.ItemType.Gems, quantity = 100 },
                    new ShopItem.ItemData { itemType = ShopItem.ItemType.Crystals, quantity = 1 },
                    new ShopItem.ItemData { itemType = ShopItem.ItemType.Chest, quantity = 1 }
                }
            };

			return true;
		}
		return false;
	}
    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        
        // Values are re-read on every prepare, so each show reflects the current EventsManager
        // state.
        score1.SetText(MonoSingleton<EventsManager>.Instance.FactionScore1.ToString());
        playerCount1.SetText(MonoSingleton<EventsManager>.Instance.FactionPlayerCount1.ToString());
        score2.SetText(MonoSingleton<EventsManager>.Instance.FactionScore2.ToString());
        playerCount2.SetText(MonoSingleton<EventsManager>.Instance.FactionPlayerCount2.ToString());


        // Icon 0 marks the first faction. Any player for whom IsFirstFaction is false gets icon 1.
        if (PlayerSystem.Instance.IsFirstFaction)
        {
            playerIcons[0].SetActive(true);
            playerIcons[1].SetActive(false);
        }
        else
        {
            playerIcons[1].SetActive(true);
            playerIcons[0].SetActive(false);
        }

        // There are three cases: score1 higher, score2 higher, or a tie. For example, with 1200
        // against 900, score1 turns gold, factionBG[0] and faction2BG[1] are shown, and the first
        // team's name is displayed.
        if (MonoSingleton<EventsManager>.Instance.FactionScore1 > MonoSingleton<EventsManager>.Instance.FactionScore2)
        {
            score1.color = goldColour;
            score2.color = Color.white;
            factionBG[0].SetActive(true);
            factionBG[1].SetActive(false);
            faction2BG[0].SetActive(false);
            faction2BG[1].SetActive(true);
            nameText.SetText(Evmevan.Language.Get("ui_popup_factionselect_teamname", "Game"), false);

            if(PlayerSystem.Instance.IsFirstFaction)
            {
                // Winning-side amounts, matching winReward.
                gemText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_gem", "Game"), 500), false);
                crystalText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_crystal", "Game"), 5), false);
                chestText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_chest", "Game"), 5), false);
            }
            else
            {
                // Every player not flagged IsFirstFaction sees the losing amounts here.
                gemText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_gem", "Game"), 100), false);
                crystalText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_crystal", "Game"), 1), false);
                chestText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_chest", "Game"), 1), false);
            }

            

        }
        else if (MonoSingleton<EventsManager>.Instance.FactionScore1 < MonoSingleton<EventsManager>.Instance.FactionScore2)
        {
            score2.color = goldColour;
            score1.color = Color.white;
            faction2BG[0].SetActive(true);
            faction2BG[1].SetActive(false);
            factionBG[0].SetActive(false);
            factionBG[1].SetActive(true);
            nameText.SetText(Evmevan.Language.Get("ui_popup_factionselect_teamname2", "Game"), false);

            // This branch tests IsSecondFaction, not !IsFirstFaction, so any player without that
            // flag sees the losing amounts.
            if (PlayerSystem.Instance.IsSecondFaction)
            {
                gemText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_gem", "Game"), 500), false);
                crystalText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_crystal", "Game"), 5), false);
                chestText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_chest", "Game"), 5), false);
            }
            else
            {
                gemText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_gem", "Game"), 100), false);
                crystalText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_crystal", "Game"), 1), false);
                chestText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_chest", "Game"), 1), false);
            }

            
        }
        else
        {
            // On a tie both scores turn gold, both [0] backgrounds show, the name shown is the
            // player's own team, and everyone sees the winning amounts.
            score1.color = goldColour;
            score2.color = goldColour;
            factionBG[0].SetActive(true);
            factionBG[1].SetActive(false);
            faction2BG[0].SetActive(true);
            faction2BG[1].SetActive(false);
            
            if (PlayerSystem.Instance.IsFirstFaction)
            {
                nameText.SetText(Evmevan.Language.Get("ui_popup_factionselect_teamname", "Game"), false);
            }
            else
            {
                nameText.SetText(Evmevan.Language.Get("ui_popup_factionselect_teamname2", "Game"), false);
            }

            gemText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_gem", "Game"), 500), false);
            crystalText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_crystal", "Game"), 5), false);
            chestText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_chest", "Game"), 5), false);
        }
        


    }
    /// <summary>
    /// Init must come before the prepare step so the reward bundles and the click handler exist.
    /// The content grows from zero to full scale over 0.3 seconds with an OutBack ease, and
    /// ExternalOnPopUpShown runs when the tween ends.
    /// </summary>
    public override void ShowPopUpWithEffect(bool isSilent = false)
    {
        if (isInit == false)
        {
            Init();
        }

        PrepareBeforeShowPopUp();
        currentState = State.Opened;

        if (delayButtonsEnabling)
        {
            Invoke("EnableButtons", delayDuration);
        }

        thisGameObject.SetActive(true);
        // Resetting the scale to zero makes every show animate from nothing, even if a previous
        // tween left it at full size.
        contentTransform.localScale = Vector3.zero;

        contentTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).OnComplete(ExternalOnPopUpShown);

        if (isSilent == false && MonoSingleton<AudioManager>.isInstanceReady)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POPUP_SHOW);
        }
    }

    private void ClaimButtonClickHandler()
    {
        CloseButtonClickHandler();
        // Effect auto-play stays off until the PlayEffect completion callback below turns it back
        // on.
        MonoSingleton<GameManager>.Instance.AutoPlayEffects = false;

        int chestCount = 0;
        int gemCount = 0;

        // This is the same comparison as PrepareBeforeShowPopUp. gemCount and chestCount copy the
        // chosen bundle's quantities for the effect.
        if (MonoSingleton<EventsManager>.Instance.FactionScore1 > MonoSingleton<EventsManager>.Instance.FactionScore2)
        {
            if(PlayerSystem.Instance.IsFirstFaction)
            {
                MonoSingleton<ShopManager>.Instance.GiveItem(winReward);
                gemCount = 500;
                chestCount = 5;
            }
            else
            {
                MonoSingleton<ShopManager>.Instance.GiveItem(loseReward);
                gemCount = 100;
                chestCount = 1;
            }
        }
        else if (MonoSingleton<EventsManager>.Instance.FactionScore1 < MonoSingleton<EventsManager>.Instance.FactionScore2)
        {
            if(PlayerSystem.Instance.IsSecondFaction)
            {
                MonoSingleton<ShopManager>.Instance.GiveItem(winReward);
                gemCount = 500;
                chestCount = 5;
            }
            else
            {
                MonoSingleton<ShopManager>.Instance.GiveItem(loseReward);
                gemCount = 100;
                chestCount = 1;
            }
        }
        else
        {
            // A tie gives winReward to every player.
            MonoSingleton<ShopManager>.Instance.GiveItem(winReward);
            gemCount = 500;
            chestCount = 5;
        }
        
        // The list is read before the reset, so the effect receives it. The reset empties the list
        // for later readers.
        var resultCrystalList = MonoSingleton<CrystalManager>.Instance.GetNewAcquiredCrystals();

        MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();

        // The GemBox scene effect must be a CapBurstingChestEffect. Otherwise the as cast yields
        // null.
        var tempEffect = MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.GemBox) as CapBurstingChestEffect;
        tempEffect.SetCrystalDataList(resultCrystalList);
        tempEffect.chestAmount = chestCount;
        tempEffect.gemAmount = gemCount;
        tempEffect.gemCount = 50;
        tempEffect.isFactionEnd = true;
        // The completion callback restores effect auto-play once the chest effect ends.
        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.GemBox, null, null, null, null, false, () =>
        {
            MonoSingleton<GameManager>.Instance.AutoPlayEffects = true;
        });

        // The claimed flag is set as soon as the effect starts, not when it finishes.
        PlayerSystem.Instance.HasClaimedFactionReward = true;
    }
}
