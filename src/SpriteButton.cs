/*
 * Turns tk2d UI clicks into OnClick and OnClickUIItem events, playing a success sound when enabled
 * and a failure sound, without raising either event, when disabled.
 */
using System;

using UnityEngine;



public class SpriteButton : MonoBehaviour

{

	public event Action OnClick;

	public event Action<tk2dUIItem> OnClickUIItem;



	public tk2dUIItem							uiItem;

	public bool									enableSyncUiItem;



	public virtual bool IsEnabled

	{

		get { return this.isEnabled; }

		set

		{

			// Setting the same value does nothing, so the uiItem sync runs only on a real change.
			if (this.isEnabled == value) { return; }



			this.isEnabled = value;

			if (this.enableSyncUiItem) { this.GetUIItem().enabled = this.isEnabled; }

		}

	}

	protected bool								isEnabled								= true;



	public Audio								clickAudio								= Audio.BUTTON_CLICK_SUCCESS;

	public Audio								disabledAudio							= Audio.BUTTON_CLICK_FAIL;





//Unity methods

	protected virtual void Awake()

	{

		// Needs uiItem assigned, or GetUIItem overridden, before Awake runs.
		this.GetUIItem().OnClickUIItem += this.UIItemClickHandler;

	}



	protected virtual void Start()

	{

	}







//event handling methods

	protected virtual void UIItemClickHandler(tk2dUIItem uiItem)

	{

		if (this.isEnabled)

		{

			this.TriggerClick();

			this.PlayClickAudio();

		}

		else

		{

			this.PlayDisabledAudio();

		}

	}



	/// <summary>
	/// Raises both events without checking isEnabled and plays no audio.
	/// </summary>
	public void TriggerClick()

	{

		if (this.OnClick != null) { this.OnClick(); }

		if (this.OnClickUIItem != null) { this.OnClickUIItem(this.GetUIItem()); }

	}







//getter methods

	public virtual tk2dUIItem GetUIItem()

	{

		return this.uiItem;

	}







//helper methods

	protected virtual void PlayClickAudio()

	{

		// Audio.NULL silences this sound, and the same holds for the disabled sound.
		if (this.clickAudio != Audio.NULL) { AudioManager.Instance.PlaySoundEffect(this.clickAudio); }

	}



	protected virtual void PlayDisabledAudio()

	{

		if (this.disabledAudio != Audio.NULL) { AudioManager.Instance.PlaySoundEffect(this.disabledAudio); }

	}

}
