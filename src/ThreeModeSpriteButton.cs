/*
 * A SpriteButton whose look comes from a ThreeModeSprite, keeping the button's input-enabled flag
 * and its visual mode in step.
 */
using UnityEngine;

public class ThreeModeSpriteButton : SpriteButton
{
	public ThreeModeSprite buttonThreeModeSprite;

	protected ThreeModeSprite.Mode buttonMode;

	public virtual ThreeModeSprite.Mode ButtonMode
	{
		get { 
			return buttonMode;
		}
		set {
			if (buttonMode == value)
				return;

			// Both enabled modes accept input, and only Disabled turns input off.
			ChangeButtonMode(value);

			// Enable the button input based on the enabled flag.
			switch (value) {
			case ThreeModeSprite.Mode.Enabled:
			case ThreeModeSprite.Mode.AlternateEnabled:
				base.IsEnabled = true;
				break;
			case ThreeModeSprite.Mode.Disabled:
				base.IsEnabled = false;
				break;
			}
		}
	}

	/// <summary>
	/// This setter can only choose Enabled or Disabled, so setting true while in AlternateEnabled
	/// switches the look back to Enabled.
	/// </summary>
	public override bool IsEnabled
	{
		get { return base.IsEnabled; }
		set {
			base.IsEnabled = value;

			if (value) {
				ChangeButtonMode(ThreeModeSprite.Mode.Enabled);
			} else {
				ChangeButtonMode(ThreeModeSprite.Mode.Disabled);
			}
		}
	}

	/// <summary>
	/// buttonMode and the sprite's mode are written together here, and nothing is done when the
	/// mode is unchanged.
	/// </summary>
	protected virtual void ChangeButtonMode(ThreeModeSprite.Mode mode) {
		if (buttonMode == mode)
			return;

		buttonMode = mode;
		buttonThreeModeSprite.SpriteMode = mode;
	}
}
