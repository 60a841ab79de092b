/*
 * Adds a ToggleSprite that follows the button's enabled state. It is set even when the state is
 * unchanged.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ToggleSpriteButton : SpriteButton
{
	public override bool IsEnabled
	{
		get { return base.IsEnabled; }
		set
		{
			base.IsEnabled = value;
			if (this.buttonToggleSprite != null)
			{
				this.buttonToggleSprite.IsEnabled = value;
			}
		}
	}

	[FormerlySerializedAs("buttonSprite")]
	public ToggleSprite buttonToggleSprite;
}
