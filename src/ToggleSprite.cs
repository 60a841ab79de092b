/*
 * Swaps a tk2d sprite between enabled and disabled sprite data and tints, applying the state at
 * Start and on each change of IsEnabled.
 */
using UnityEngine;
using System;


/// <summary>
/// RequireComponent makes sure the lazy GetComponent lookup below finds a sprite.
/// </summary>
[RequireComponent(typeof(tk2dBaseSprite))]
public class ToggleSprite : MonoBehaviour
{
	public Action OnButtonDisable;

	protected tk2dBaseSprite								ButtonGraphicSprite
	{
	    get
        {
            if (this.buttonGraphicSprite == null)
            {
                this.buttonGraphicSprite = this.GetComponent<tk2dBaseSprite>();
            }

            return this.buttonGraphicSprite;
        }
	}

	public virtual bool IsEnabled
	{
		get { return this.isEnabled; }
		set
		{
			if (this.isEnabled == value) { return; }

			this.isEnabled = value;
			this.UpdateButtonGraphicSprite();

			// Fires on every change of IsEnabled, to true as well as to false.
			if (OnButtonDisable != null)
				OnButtonDisable();
		}
	}
	protected bool															isEnabled								= true;

    [SerializeField] protected tk2dBaseSprite buttonGraphicSprite;
    public tk2dSpriteData enabledSprite;
    public tk2dSpriteData disabledSprite;
    public Color enabledTint = Color.white;
    public Color disabledTint = Color.white;

    /// <summary>
    /// Can be called directly to re-apply the current state after the sprite data or tints change.
    /// </summary>
    public virtual void UpdateButtonGraphicSprite()
    {
        if (this.isEnabled)
        {
            this.ButtonGraphicSprite.SetSprite(this.enabledSprite);
            this.ButtonGraphicSprite.color = this.enabledTint;
        }
        else
        {
            this.ButtonGraphicSprite.SetSprite(this.disabledSprite);
            this.ButtonGraphicSprite.color = this.disabledTint;
        }
    }

    protected virtual void Start()
    {
        this.UpdateButtonGraphicSprite();
    }
}
