/*
 * Tints an icon white when enabled and disabledTint when disabled. The tint is applied only on a
 * change, so the icon starts with its scene colour.
 */
using UnityEngine;


public class ToggleIconSprite : MonoBehaviour
{

	public virtual bool IsEnabled
	{
		get { return this.isEnabled; }
		set
		{
			if (this.isEnabled == value) { return; }

			this.isEnabled = value;
			this.UpdateUI();
		}
	}


	public ToggleSprite toggleSprite;
	public tk2dSprite iconSprite;
	public Color disabledTint = Color.magenta;
	protected bool isEnabled = true;

	void UpdateUI()
	{
		if (!isEnabled) {
			iconSprite.color = disabledTint;
		} else {
			iconSprite.color = Color.white;
		}
	}
}
