/*
 * Two-tab popup with an avatar tab and a collection tab, plus a locked overlay that is shown
 * whenever the custom creature manager has no player data. The tab buttons call SwitchToAvatar or
 * SwitchToCollection. These set currentTab and style the chosen button, then UpdateTab shows one
 * container and resets the other button. currentTab survives between shows, so reopening returns
 * to the last tab. The popup passes Init, PrepareBeforeShowPopUp and HidePopUp on to both tab UIs.
 */
using UnityEngine;

public class CustomCreatureDetailsPopUp : PopUp
{
    public enum TabTypes
    {
        AVATAR,
        COLLECTION
    }

    public AvatarTabUI avatarTabUI;
    public GameObject avatarCointainer;
    public ShrinkableButton avatarButton;

    public CollectionTabUI collectionTabUI;
    public GameObject collectionCointainer;
    public ShrinkableButton collectionButton;

    public GameObject lockedOverlay;

    /// <summary>
    /// Starts as AVATAR, the enum's default value, which is why Init marks the avatar tab open
    /// before its first UpdateTab.
    /// </summary>
    private TabTypes currentTab;

    public override bool Init()
    {
        if (base.Init())
        {
            // The same check runs again before each show, so the overlay follows data created
            // after Init.
            if (MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData != null)
            {
                this.lockedOverlay.SetActiveWithCheck(false);
            }
            else
            {
                this.lockedOverlay.SetActiveWithCheck(true);
            }

            this.avatarButton.OnClick += this.SwitchToAvatar;
            this.collectionButton.OnClick += this.SwitchToCollection;

            this.avatarTabUI.Init();
            this.collectionTabUI.Init();

            this.avatarTabUI.HasTabOpen = true;
            this.UpdateTab();

            return true;
        }

        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        if (MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData != null)
        {
            this.lockedOverlay.SetActiveWithCheck(false);
        }
        else
        {
            this.lockedOverlay.SetActiveWithCheck(true);
        }

        // Both tab UIs are prepared before UpdateTab, and only the current tab's UI is then marked
        // open. The other tab UI keeps whatever state its own preparation left.
        this.avatarTabUI.PrepareBeforeShowPopUp();
        this.collectionTabUI.PrepareBeforeShowPopUp();
        this.UpdateTab();

        switch (this.currentTab)
        {
            case TabTypes.AVATAR:
                this.avatarTabUI.HasTabOpen = true;
                break;

            case TabTypes.COLLECTION:
                this.collectionTabUI.HasTabOpen = true;
                break;
        }
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);
        this.avatarTabUI.HidePopUp();
        this.collectionTabUI.HidePopUp();
    }

    public void SwitchToAvatar()
    {
        this.currentTab = TabTypes.AVATAR;
        this.avatarButton.GrowBack();
        this.avatarButton.SetLabelColor(this.avatarButton.selectedColor);
        this.avatarTabUI.HasTabOpen = true;
        // Turns the selected button's component off; UpdateTab turns it back on when the other tab
        // is selected.
        this.avatarButton.enabled = false;

        this.UpdateTab();
    }

    public void SwitchToCollection()
    {
        this.currentTab = TabTypes.COLLECTION;
        this.collectionButton.GrowBack();
        this.collectionButton.SetLabelColor(this.collectionButton.selectedColor);
        this.collectionTabUI.HasTabOpen = true;
        this.collectionButton.enabled = false;

        this.UpdateTab();
    }

    /// <summary>
    /// Changes only the unselected button (re-enable, shrink, unselected colour). The selected
    /// button's look is set in the SwitchTo methods, so calling UpdateTab alone leaves it as it
    /// was.
    /// </summary>
    private void UpdateTab()
    {
        switch (this.currentTab)
        {
            case TabTypes.AVATAR:
                this.ToggleAvatarUI(true);
                this.ToggleCollectionUI(false);
                this.collectionButton.enabled = true;
                this.collectionButton.Shrink();
                this.collectionButton.SetLabelColor(this.collectionButton.unselectedColor);
                break;

            case TabTypes.COLLECTION:
                this.ToggleAvatarUI(false);
                this.ToggleCollectionUI(true);
                this.avatarButton.enabled = true;
                this.avatarButton.Shrink();
                this.avatarButton.SetLabelColor(this.avatarButton.unselectedColor);
                break;
        }
    }

    private void ToggleAvatarUI(bool value)
    {
        this.avatarCointainer.SetActiveWithCheck(value);
    }

    private void ToggleCollectionUI(bool value)
    {
        this.collectionCointainer.SetActiveWithCheck(value);
    }
}
