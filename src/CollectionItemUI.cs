/*
 * Holds the references for one collection entry, which has a normal view and a selected view
 * showing per-part amounts. Init hides the selected view and colours the four amount texts with
 * the shared highlight colour from ColorSettingManager. ShowSelectedUI toggles the selected
 * container.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CollectionItemUI : MonoBehaviour
{
	public tk2dTextMesh titleText;
	
	public GameObject normalUIContainer;
	/// <summary>
	/// FormerlySerializedAs lets Unity load a value saved under the old field name "creature" into
	/// this field.
	/// </summary>
	[FormerlySerializedAs("creature")]
	public CustomCreatureUI creatureUI;
	public tk2dSprite rarityIconSprite;
	public tk2dTextMesh setAmountText;
	public AlertIcon itemAlertIcon;
	
	public GameObject selectedUIContainer;
	public tk2dTextMesh coreAmountText;
	public tk2dTextMesh leftAmountText;
	public tk2dTextMesh rightAmountText;
	public tk2dTextMesh legsAmountText;

	[Header("Creature Set color")]
	public Color disabledColor;
	public Color enabledColor;

	public SpriteButton button;

	public void Init()
	{
		ShowSelectedUI(false);

		coreAmountText.color = ColorSettingManager.Instance.uiStatHighlightColor;
		leftAmountText.color = ColorSettingManager.Instance.uiStatHighlightColor;
		rightAmountText.color = ColorSettingManager.Instance.uiStatHighlightColor;
		legsAmountText.color = ColorSettingManager.Instance.uiStatHighlightColor;
	}

	public void ShowSelectedUI(bool selected)
	{
		selectedUIContainer.SetActiveWithCheck(selected);
	}
}
