/*
 * Offers a premium burst spawn of bugs for 100 gems through a two-step flow of yes and then
 * confirm. Init subscribes to the event bug manager's begin and end events, which disable and
 * re-enable the yes and confirm buttons while a premium spawn runs. A confirmed purchase takes the
 * gems, closes the ancient scarab pop-up and any open menu, starts the burst and hides this
 * pop-up. The gem counter follows displayed gem updates only between ShowPopUp and HidePopUp.
 */
using Evmevan;
using UnityEngine;

public class PremiumBurstSpawnPopup : OptionPopUp {
    public tk2dTextMesh titleText;
    public tk2dTextMesh descriptionText;
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh costText;
    public tk2dTextMesh extraText;
    public IconText currentGemsText;
    public SpriteButton confirmButton;
    public tk2dTextMesh confirmButtonCostText;

    private bool isPremiumSpawning = false;
    private int price = 100;

    public override bool Init() {
        if (base.Init()) {
            if (confirmButton != null) {
                confirmButton.OnClick += ConfirmButtonClickHandler;
            }

            MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnBegin += OnSpawnBegin;
            MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnEnded += OnSpawnEnd;
            return true;
        }

        return false;
    }

    private void OnSpawnBegin() {
        isPremiumSpawning = true;
        yesButton.IsEnabled = false;
        if (confirmButton != null) {
            confirmButton.IsEnabled = false;
        }
    }

    private void OnSpawnEnd() {
        isPremiumSpawning = false;
        yesButton.IsEnabled = true;
        if (confirmButton != null) {
            confirmButton.IsEnabled = true;
        }
    }

    private void ConfirmButtonClickHandler() {
        // A purchase is refused outright while a premium spawn is running.
        if (!MonoSingleton<EventBugManager>.Instance.IsPremiumSpawning) {
            // If displayed gems fall short, the not-enough-gems pop-up opens; when they suffice,
            // the purchase also needs stored gems to reach the price, and both counts are reduced
            // by it.
            if (PlayerSystem.Instance.DisplayedGems >= price) {
                if ((int)PlayerSystem.Instance.Gems >= price) {
                    PlayerSystem.Instance.AddGems(-price);
                    PlayerSystem.Instance.AddDisplayedGems(-price);
                    AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", price, "Event", "BurstSpawn");
                    MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP);
                    if (MonoSingleton<UIManager>.Instance.CheckIsMenuOpen()) {
                        MonoSingleton<UIManager>.Instance.HideMenu();
                    }

                    MonoSingleton<EventBugManager>.Instance.BurstSpawnBug();
                    HidePopUp();
                }
            } else {
                MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(price);
            }
        }
    }

    /// <summary>
    /// With a confirm button, yes only swaps itself for confirm, so buying takes a second click;
    /// without one, yes buys at once.
    /// </summary>
    protected override void YesButtonClickHandler() {
        base.YesButtonClickHandler();
        if (confirmButton != null) {
            confirmButton.gameObject.SetActive(true);
            yesButton.gameObject.SetActive(false);
        } else {
            ConfirmButtonClickHandler();
        }
    }

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();
        titleText.SetText(Language.Get("ui_text_burstspawn_premium_title"));
        descriptionText.SetText(Language.Get("ui_text_burstspawn_premium_desc"));

        // Each showing returns to the first step, with yes visible and confirm hidden.
        if (confirmButton != null) {
            confirmButton.gameObject.SetActive(false);
        }
        yesButton.gameObject.SetActive(true);

        costText.SetText(price.ToString());
        UpdateCurrentGems();
    }

    public override void ShowPopUp(bool isSilent = false) {
        base.ShowPopUp(isSilent);
        if (currentGemsText != null) {
            PlayerSystem.Instance.OnDisplayedGemsUpdated += UpdateCurrentGems;
        }
    }

    public override void HidePopUp(bool isSilent = false) {
        base.HidePopUp();
        if (currentGemsText != null) {
            PlayerSystem.Instance.OnDisplayedGemsUpdated -= UpdateCurrentGems;
        }
    }

    private void UpdateCurrentGems() {
        if (currentGemsText != null) {
            currentGemsText.SetText(PlayerSystem.Instance.DisplayedGems.ToString());
        }
    }

    public override void BringToFront() {
        base.BringToFront();
    }

    public override void SendToBack() {
        base.SendToBack();
    }

    public override void EnableButtons() {
        base.EnableButtons();

        // isPremiumSpawning keeps yes disabled during a running spawn, so the delayed enabling
        // after opening doesn't undo OnSpawnBegin; the no button stays usable.
        if (!isPremiumSpawning) {
            yesButton.IsEnabled = true;
        } else {
            yesButton.IsEnabled = false;
        }

        noButton.IsEnabled = true;
    }

    public override void DisableButtons() {
        base.DisableButtons();
        yesButton.IsEnabled = false;
        noButton.IsEnabled = false;
    }
}
