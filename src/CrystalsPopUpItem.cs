/*
 * One crystal slot in the crystals popup, showing its amount, an icon toggle and an alert icon,
 * which Init attaches under the menu popup's crystal-button alert icon.
 */
using UnityEngine;

public class CrystalsPopUpItem : MonoBehaviour
{
    public tk2dBaseSprite iconSprite;
    public ToggleSprite iconToggleSprite;
    public tk2dTextMesh amountText;
    public Color disabledSolidColor;
    public AlertIcon alertIcon;

    public void Init()
    {
        // A direct cast, so it throws if the MENU popup is not a MenuPopUp.
        MenuPopUp menuPopUp = (MenuPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
        menuPopUp.crystalButtonAlertIcon.AddChild(this.alertIcon);
    }

    public void SetActive(bool active)
    {
        iconToggleSprite.IsEnabled = active;
    }

    public void SetAmount(int amount)
    {
        amountText.SetText(amount.ToString(), true);
    }

    public void SetAlertIconActive(bool active)
    {
        this.alertIcon.SetActive(active);
    }
}
