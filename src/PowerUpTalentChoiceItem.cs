/*
 * Holds one talent option in a choice list. Its setters push a name, description and icon into the
 * linked tk2d text and sprite fields. IsEnabled also switches the collider and tk2dUIItem, so a
 * disabled choice stops taking clicks.
 */
using UnityEngine;

public class PowerUpTalentChoiceItem : MonoBehaviour
{
	public tk2dTextMesh nameText;
	public tk2dTextMesh descriptionText;
	public tk2dSprite iconSprite;

	public int talentId;

	private tk2dUIItem _uiItem;

	public tk2dUIItem UiItem
	{
		get
		{
			// The lookup is cached on first use. If no such component exists, GetComponent returns
			// null and the lookup runs again on the next access.
			if (_uiItem == null)
			{
				_uiItem = GetComponent<tk2dUIItem>();
			}

			return _uiItem;
		}
	}

	private Collider _collider;

	private Collider thisCollider
	{
		get
		{
			if (_collider == null)
			{
				_collider = GetComponent<Collider>();
			}

			return _collider;
		}
	}

	private bool _isEnabled = true;

	public bool IsEnabled
	{
		get
		{
			return _isEnabled;
		}
		set
		{
			_isEnabled = value;
			thisCollider.enabled = value;
			UiItem.enabled = value;
		}
	}

	public void UpdateNameText(string name)
	{
		nameText.SetText(name);
	}

	public void UpdateDescriptionText(string description)
	{
		descriptionText.SetText(description);
	}

	public void UpdateIconSprite(tk2dSpriteData sprite)
	{
		iconSprite.SetSprite(sprite);
	}
}
