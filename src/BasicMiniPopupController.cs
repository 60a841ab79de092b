using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mini pop-up controller for MinipopupBasicButtons, each of which owns its bubble. Registering a
/// bubble hooks the buttons that own it: a tap opens that bubble above the button (closing any
/// other), a second tap closes it.
/// </summary>
public class BasicMiniPopupController : MiniPopupController
{
    private readonly HashSet<MinipopupBasicButton> hookedButtons = new HashSet<MinipopupBasicButton>();

    public override void RegisterMinipoup(MiniPopup popup)
    {
        base.RegisterMinipoup(popup);
        if (popup == null)
        {
            return;
        }
        foreach (MinipopupBasicButton button in FindObjectsOfType<MinipopupBasicButton>(true))
        {
            if (button.miniPopup == popup && hookedButtons.Add(button))
            {
                MinipopupBasicButton owner = button;
                owner.OnClick += () => BasicButtonClickHandler(owner);
            }
        }
    }

    private void BasicButtonClickHandler(MinipopupBasicButton button)
    {
        MiniPopup popup = button.miniPopup;
        bool wasOpen = OpenPopup == popup && popup.IsEnabled;
        CloseAllPopup();
        if (wasOpen || !button.IsMyPopupEnabled || !button.isBingoActive)
        {
            return;
        }
        popup.SetTitle(button.popupTitle);
        popup.SetDesc(button.popupDesc);
        popup.IsEnabled = true;
        Vector3 target = button.transform.position;
        float offset = button.miniPopupType == MiniPopup.PopupTypes.INVERTED ? -button.offsetY : button.offsetY;
        popup.RelocatePopup(target, target, offset, button.miniPopupType);
        SetOpenPopup(popup);
    }
}
