/*
 * Chooses which notice content to show from the state of two event codes, then opens with a scale
 * tween and routes the shop button to the shop list. PrepareBeforeShowPopUp runs on every show, so
 * the texts reflect event state at that moment.
 */
using System;
using Evmevan;
using DG.Tweening;
using UnityEngine;

public class EventNoticePopup : PopUp
{
    public GameObject currentText;
    public GameObject futureText;

    public tk2dTextMesh dateText;

    public Transform contentTransform;

    public GameObject eventNoticeTexts;
    public GameObject factionPromoTexts;
    public GameObject[] factions;

    public SpriteButton shopButton;

    protected override void Start()
	{
		base.Start();
	}

    protected override void CloseButtonClickHandler()
	{
		base.CloseButtonClickHandler();
	}

    ///<summary>
    /// Initiates this popup.
    ///</summary>
    public override bool Init()
    {
        // The shop handler is attached only when the popup is not yet initialised and the base
        // Init succeeds; every other case returns false.
        if(!isInit && base.Init())
        {
            shopButton.OnClick += ShopButtonClickHandler;
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        // The faction promo takes precedence over the butterfly event. factions[0] is shown for
        // the first faction and factions[1] otherwise, so the array needs at least two entries.
        if (EventsManager.Instance.CheckIsEventActive("TRADEWAR2019")) {
            eventNoticeTexts.SetActive(false);
            factionPromoTexts.SetActive(true);
            if (PlayerSystem.Instance.IsFirstFaction) {
                factions[0].SetActive(true);
                factions[1].SetActive(false);
            } else {
                factions[0].SetActive(false);
                factions[1].SetActive(true);
            }
        } else {
            eventNoticeTexts.SetActive(true);
            factionPromoTexts.SetActive(false);
            // If the event is neither active nor upcoming, currentText and futureText are left in
            // whatever state they had before.
            if (EventsManager.Instance.CheckIsEventActive("TRADEWAR2019_BFLY"))
            {
                currentText.SetActive(true);
                futureText.SetActive(false);
            }
            else if (EventsManager.Instance.CheckIsEventFromTheFuture("TRADEWAR2019_BFLY"))
            {
                var eventData = EventsManager.Instance.GetFutureEventByEventCode("TRADEWAR2019_BFLY");
                currentText.SetActive(false);
                futureText.SetActive(true);
                // The cast truncates toward zero. For example, 2.7 days gives 2, and 0.4 gives 0,
                // which the next line raises to 1 so the text never shows zero days.
                int dayToEvent = (int)eventData.startDate.Subtract(DateTime.UtcNow).TotalDays;
                dayToEvent = dayToEvent < 1 ? 1 : dayToEvent;
                dateText.SetText(string.Format(Language.Get("ui_textformat_days_left", "Game"), dayToEvent));
            }
        }
    }

    public override void ShowPopUpWithEffect(bool isSilent = false)
    {
        if(!isInit)
        {
            Init();
        }
        // Content is prepared before the object is activated, so the first visible frame already
        // has the right texts.
        PrepareBeforeShowPopUp();
        currentState = PopUp.State.Opened;

        if(delayButtonsEnabling)
        {
            Invoke("EnableButtons", delayDuration);
        }
        thisGameObject.SetActive(true);
        contentTransform.localScale = Vector3.zero;
        // The content grows from zero to full size over 0.3 seconds. ExternalOnPopUpShown fires
        // only once this tween completes.
        contentTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InSine).OnComplete(OnPopUpEffectDone);
        if(!isSilent && AudioManager.isInstanceReady)
        {
			AudioManager.Instance.PlaySoundEffect(Audio.POPUP_SHOW);
        }
    }

    private void OnPopUpEffectDone()
    {
        ExternalOnPopUpShown();
    }

    private void ShopButtonClickHandler()
    {
        CloseButtonClickHandler();
        // Closes this popup first, then sets the shop scroll value to 1 before the shop list is
        // shown.
        UIManager.Instance.uiShop.GetComponent<ShopMenuList>().scrollableArea.Value = 1f;
        UIManager.Instance.ShowShopList();
    }
}
