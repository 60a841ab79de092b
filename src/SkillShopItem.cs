/*
 * Shows one shop skill's icon, name, description and cost, and forwards buy taps to the owner
 * through OnBuyButtonClick. The button is wired once, guarded by isButtonWired, whether Awake or
 * SetShopSkill runs first.
 */
using System;
using UnityEngine;

/// <summary>
/// One shop skill in the skill lab: its icon, name, description and skill-point cost. The buy
/// button raises OnBuyButtonClick with the item; the owner checks the cost and activates the skill.
/// </summary>
public class SkillShopItem : MonoBehaviour
{
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh costText;
    public SpriteButton buyButton;

    public event Action<SkillShopItem> OnBuyButtonClick;

    private SkillManager.ShopSkill currentShopSkill;
    private bool isButtonWired;

    public SkillManager.ShopSkill CurrentShopSkill { get { return currentShopSkill; } }

    private void Awake()
    {
        WireButton();
    }

    public void SetShopSkill(SkillManager.ShopSkill shopSkill)
    {
        // Wiring here too covers a SetShopSkill call before Awake, and the flag keeps the handler
        // from being added twice.
        WireButton();
        currentShopSkill = shopSkill;
        UpdateUI();
    }

    public void UpdateUI()
    {
        if (currentShopSkill == null)
        {
            return;
        }
        ShopSkillSettings settings = currentShopSkill.settings;
        // A null icon keeps the sprite that was already shown.
        if (iconSprite != null && settings.icon != null)
        {
            iconSprite.SetSprite(settings.icon);
        }
        if (nameText != null)
        {
            nameText.SetText(settings.Name, true);
        }
        if (descriptionText != null)
        {
            descriptionText.SetText(settings.Description, true);
        }
        if (costText != null)
        {
            // Displays the cost only; this class neither checks nor spends skill points.
            costText.SetText(currentShopSkill.Cost.ToString(), true);
        }
    }

    private void WireButton()
    {
        if (!isButtonWired && buyButton != null)
        {
            buyButton.OnClick += BuyButtonClickHandler;
            isButtonWired = true;
        }
    }

    private void BuyButtonClickHandler()
    {
        // With no listener a tap does nothing.
        if (OnBuyButtonClick != null)
        {
            OnBuyButtonClick(this);
        }
    }
}
