/*
 * Swaps the tk2d sprite on the same GameObject between three assigned sprite data assets according
 * to a mode; assigning SpriteMode a new value redraws, and assigning the current value does
 * nothing.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class ThreeModeSprite : MonoBehaviour 
{
	public enum Mode {
		Enabled,
		Disabled,
		AlternateEnabled
	};

	public tk2dSpriteData enabledSprite;

	public tk2dSpriteData disabledSprite;

	public tk2dSpriteData alternateEnabledSprite;

	protected tk2dBaseSprite buttonGraphicSprite;

	protected Mode spriteMode;

	/// <summary>
	/// Looks up the sprite component on first use and caches it; RequireComponent keeps one on the
	/// GameObject.
	/// </summary>
	protected tk2dBaseSprite ButtonGraphicSprite {
		get {
			if (buttonGraphicSprite == null) {
				buttonGraphicSprite = GetComponent<tk2dBaseSprite>();
			}
			return buttonGraphicSprite;
		}
	}

	public Mode SpriteMode {
		get { 
			return spriteMode;
		}
		set {
			// spriteMode starts as Enabled, so assigning Enabled first draws nothing;
			// UpdateButtonGraphicSprite forces a redraw.
			if (spriteMode == value)
				return;

			spriteMode = value;
			UpdateButtonGraphicSprite();
		}
	}

	public virtual void UpdateButtonGraphicSprite () {
		switch (spriteMode) {
		case Mode.Enabled :
			ButtonGraphicSprite.SetSprite(enabledSprite);
			break;
		case Mode.Disabled :
			ButtonGraphicSprite.SetSprite(disabledSprite);
			break;
		case Mode.AlternateEnabled:
			ButtonGraphicSprite.SetSprite(alternateEnabledSprite);
			break;
		}
	}
}
