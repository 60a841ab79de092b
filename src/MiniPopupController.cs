using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the mini pop-up (title and description bubble) of a registered MiniPopupButton when it is
/// tapped, placed above it (below for an INVERTED button) and coloured by the button's rune state;
/// tapping the same button again closes it. One bubble is open at a time. Bubbles come from the
/// button's customMiniPopupPool, else from defaultPoolName, else the shared defaultMiniPopup.
/// </summary>
public class MiniPopupController : MonoBehaviour
{
    public string defaultPoolName = "MiniPopup";
    public MiniPopup defaultMiniPopup;
    public MiniPopupConfig config;

    protected readonly List<MiniPopup> registeredPopups = new List<MiniPopup>();
    private readonly List<MiniPopupButton> buttons = new List<MiniPopupButton>();
    private MiniPopupButton openButton;
    private MiniPopup openPopup;

    public MiniPopup OpenPopup { get { return openPopup; } }

    public void RegisterPopupButton(MiniPopupButton button)
    {
        if (button == null || buttons.Contains(button))
        {
            return;
        }
        buttons.Add(button);
        button.OnClick += () => PopupButtonClickHandler(button);
    }

    /// <summary>Tracks a bubble so CloseAllPopup also closes it; its close button closes all.</summary>
    public virtual void RegisterMinipoup(MiniPopup popup)
    {
        if (popup == null || registeredPopups.Contains(popup))
        {
            return;
        }
        registeredPopups.Add(popup);
        popup.InitClosePopupButton(this);
    }

    /// <summary>Marks popup as the open one (used by subclasses that open their own bubbles).</summary>
    protected void SetOpenPopup(MiniPopup popup)
    {
        openButton = null;
        openPopup = popup;
    }

    public virtual void CloseAllPopup()
    {
        for (int i = 0; i < registeredPopups.Count; i++)
        {
            if (registeredPopups[i] != null)
            {
                registeredPopups[i].IsEnabled = false;
            }
        }
        openButton = null;
        openPopup = null;
    }

    private void PopupButtonClickHandler(MiniPopupButton button)
    {
        bool wasOpen = openButton == button;
        CloseAllPopup();
        if (wasOpen || !button.IsMyPopupEnabled || !button.isBingoActive)
        {
            return;
        }

        MiniPopup popup = GetPopup(button);
        if (popup == null)
        {
            return;
        }
        RegisterMinipoup(popup);
        popup.SetTitle(button.popupTitle);
        popup.SetDesc(button.popupDesc);
        if (config != null)
        {
            popup.SetColorBasedOnConfig(GetColorConfig(button.bingoRuneState));
        }
        popup.UpdateUIBasedOnState(button.bingoRuneState);
        popup.IsEnabled = true;

        Vector3 target = button.transform.position;
        // RelocatePopup adds the arrow's pointer distance; offsetY is the extra gap from the button.
        float offset = button.miniPopupType == MiniPopup.PopupTypes.INVERTED ? -button.offsetY : button.offsetY;
        popup.RelocatePopup(target, target, offset, button.miniPopupType);
        openButton = button;
        openPopup = popup;
    }

    private MiniPopup GetPopup(MiniPopupButton button)
    {
        string poolName = !string.IsNullOrEmpty(button.customMiniPopupPool) ? button.customMiniPopupPool : defaultPoolName;
        ObjectPoolManager pools = MonoSingleton<ObjectPoolManager>.Instance;
        if (!string.IsNullOrEmpty(poolName) && pools.HasPool(poolName))
        {
            GameObject popupObject = pools.GetPool(poolName).RequestObject();
            if (popupObject != null)
            {
                return popupObject.GetComponent<MiniPopup>();
            }
        }
        return defaultMiniPopup;
    }

    private MiniPopupConfig.ColorConfig GetColorConfig(MiniPopupButton.BingoRuneState state)
    {
        switch (state)
        {
            case MiniPopupButton.BingoRuneState.INACTIVE:
                return config.inactiveConfig;
            case MiniPopupButton.BingoRuneState.BOOSTEDACTIVE:
                return config.activeBoostedConfig;
            default:
                return config.activeConfig;
        }
    }
}
