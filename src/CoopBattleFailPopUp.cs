/*
 * Shows the coop defeat pop-up, which offers a paid revive or a way out of coop mode. Reviving
 * takes two steps: the revive button only swaps itself for the confirm button, and the confirm
 * button spends the gems. Confirm needs 100 gems in both the displayed and the actual balance,
 * deducts 100 from each, triggers the revive, sends analytics and hides the pop-up. Cancel hides
 * the pop-up and leaves coop mode. Each show resets both buttons and animates the frame in.
 */
using DG.Tweening;
using UnityEngine;

public class CoopBattleFailPopUp : PopUp {
    public SpriteButton cancelButton;
    public BuyButton reviveButton;
    public BuyButton confirmButton;
    public Transform mainFrameTransform;

    public override bool Init() {
        // Handlers are subscribed only when the base setup succeeds; otherwise Init returns false
        // without wiring any buttons.
        if (base.Init()) {
            this.cancelButton.OnClick += new System.Action(this.CancelButtonClickHandler);
            this.reviveButton.OnClick += new System.Action(this.ReviveButtonClickHandler);
            this.confirmButton.OnClick += new System.Action(this.ConfirmButtonClickHandler);
            return true;
        }

        return false;
    }

    void ConfirmButtonClickHandler() {
        // Both balances must reach 100, so Gems 150 with DisplayedGems 80 falls through to the
        // not-enough-gems pop-up.
        if (PlayerSystem.Instance.DisplayedGems >= 100 &&
            (int)PlayerSystem.Instance.Gems >= 100) {
            // Both balances are reduced by the same amount so they stay in step.
            PlayerSystem.Instance.AddGems(-100);
            PlayerSystem.Instance.AddDisplayedGems(-100);

            MonoSingleton<CoopGameManager>.Instance.TriggerRevive();

            AnalyticsManager.SendResourceEvent(
                AnalyticsManager.ResourceFlowType.Sink, "Pearl", 
                50f, "CoopMode", "CoopRevive");

            // At most one event-specific paying-user event is sent: the first active event checked
            // wins.
            if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("EASTER2018_COOP", true)) {
                AnalyticsManager.SendUniqueDesignEvent("EASTER2018_COOP_PAY", string.Format("Events:{0}:PayingUser", 
                    "EASTER2018_COOP"));
            } else if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("CNY2018_COOP2", true)) {
                AnalyticsManager.SendUniqueDesignEvent("CNY2018_COOP2_PAY", string.Format("Events:{0}:PayingUser", 
                    "CNY2018_COOP2"));
            }

            HidePopUp(false);
        } else {
            MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(100);
        }
    }

    void ReviveButtonClickHandler() {
        // Pressing revive spends no gems; it only reveals the confirm button.
        this.reviveButton.gameObject.SetActiveWithCheck(false);
        this.confirmButton.gameObject.SetActiveWithCheck(true);
    }

    void CancelButtonClickHandler() {
        HidePopUp(false);

        MonoSingleton<CoopGameManager>.Instance.LeaveCoopMode();
    }

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();

        this.reviveButton.UpdateCostText(100);
        this.confirmButton.UpdateCostText(100);

        // Reset on every show, so a reopened pop-up starts at the revive step even if the last one
        // ended on confirm.
        this.reviveButton.gameObject.SetActiveWithCheck(true);
        this.confirmButton.gameObject.SetActiveWithCheck(false);
    }

    public override void ShowPopUp(bool isSilent = false) {
        base.ShowPopUp(isSilent);

        // The frame starts at a tiny non-zero scale and waits 1 second, then grows to full size
        // over 0.5 seconds.
        this.mainFrameTransform.localScale = Vector3.one * 0.00001f;
        this.mainFrameTransform.gameObject.SetActiveWithCheck(true);
        this.mainFrameTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutCubic).SetDelay(1f);
    }
}
