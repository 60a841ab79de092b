/*
 * A toggle button that shows a price, either as an icon-and-number cost label or, when one is
 * assigned, as a separate zero-cost text. The BigNumber overload picks between them by the cost's
 * sign and formats the number through NumberUtils, while the string overloads write text directly.
 * Changing the enabled state also toggles the cost background sprite. The remaining helpers set,
 * show, hide and recolour the two caption texts.
 */
using UnityEngine;

public class BuyButton : ToggleSpriteButton
{
	public ToggleSprite costBackgroundToggleSprite;
	public IconText costIconText;
	public tk2dTextMesh buttonText1;
	public tk2dTextMesh buttonText2;
	public tk2dTextMesh zeroCostText;

	public int upgradeLevels = 1; 

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}

		set
		{
			// The cost background is optional, so it is only kept in the button's enabled state
			// when it is assigned.
			base.IsEnabled = value;
			if (costBackgroundToggleSprite != null)
			{
				costBackgroundToggleSprite.IsEnabled = value;
			}
		}
	}

	public void UpdateCostText(int cost)
	{
		// Forwards to the BigNumber overload, so the number is truncated by default.
		UpdateCostText((BigNumber)cost);
	}
	public void UpdateCostText(BigNumber cost, bool truncate = true)
	{
		// A cost of zero or less uses the zero-cost text only when that text exists. Otherwise it
		// falls through and shows the formatted number, so a cost of 0 with no zeroCostText
		// displays a formatted zero in the icon label.
		if(cost <= 0 && zeroCostText != null)
		{
			zeroCostText.gameObject.SetActiveWithCheck(true);
			costIconText.gameObject.SetActiveWithCheck(false);
		}
		else
		{
			if (zeroCostText != null)
			{
				zeroCostText.gameObject.SetActiveWithCheck(false);
			}
			costIconText.gameObject.SetActiveWithCheck(true);
			UpdateCostText(NumberUtils.ToGameDisplayString(cost, truncate));
		}
	}

	/// <summary>
	/// Nothing happens when costIconText is unassigned. When it is assigned, any zero-cost text is
	/// hidden so only one price label shows.
	/// </summary>
	public void UpdateCostText(string costText)
	{
		if (costIconText != null)
		{
			if(zeroCostText != null)
			{
				zeroCostText.gameObject.SetActiveWithCheck(false);
			}
			costIconText.gameObject.SetActiveWithCheck(true);
			costIconText.SetText(costText);
		}
	}

	public void UpdateZeroCostText(string cost)
	{
		if(zeroCostText != null)
		{
			zeroCostText.gameObject.SetActiveWithCheck(true);
			zeroCostText.SetText(cost);
			costIconText.gameObject.SetActiveWithCheck(false);
		}
		else
		{
			// With no zero-cost text assigned, the given label goes into the regular cost icon
			// text instead.
			UpdateCostText(cost);
		}
	}

	public void UpdateButtonText1(string text)
	{
		if (buttonText1 != null)
		{
			buttonText1.SetText(text);
		}
	}
	
	public void UpdateButtonText2(string text)
	{
		if (buttonText2 != null)
		{
			buttonText2.SetText(text);
		}
	}

	public void HideButtonText1()
	{
		buttonText1.gameObject.SetActiveWithCheck(false);
	}

	public void ShowButtonText1()
	{
		buttonText1.gameObject.SetActiveWithCheck(true);
	}

	public void HideButtonText2()
	{
		buttonText2.gameObject.SetActiveWithCheck(false);
	}

	public void ShowButtonText2()
	{
		buttonText2.gameObject.SetActiveWithCheck(true);
	}

	public void SetCostTextColor(Color _color)
	{
		costIconText.SetTextColor(_color);
	}
	
	public void SetButtonText2Color(Color _color)
	{
		if (buttonText2 != null)
		{
			buttonText2.color = _color;
		}
	}

	public void setAllTextColor(Color _color)
	{
		if (buttonText1 != null)
		{
			buttonText1.color = _color;
		}
		if (buttonText2 != null)
		{
			buttonText2.color = _color;
		}
	}
}
