/*
 * Shows up to five charges by clipping a bar's height and swaps in a full-bar object at five or
 * more.
 */
using UnityEngine;

public class VoltronProgressBar : MonoBehaviour
{
	public tk2dClippedSprite clippedSpriteBar;
	public GameObject fullBarObject;
	public float height = 312;
	public float bottomMargin = 16;
	public float sectionHeight = 50;

	public void SetVoltronCharges(int charges) {
		if(charges >= 5) {
			fullBarObject.SetActiveWithCheck(true);
		} else {
			fullBarObject.SetActiveWithCheck(false);
			clippedSpriteBar.clipTopRight = new Vector2(1, CalculateClipValue(charges));
		}
	}
		
	private float CalculateClipValue(int charges) {
		// With the defaults, 2 charges give (16 + 100) / 312 ≈ 0.37.
		return (bottomMargin + Mathf.Clamp(charges, 0, 5) * sectionHeight) / height;
	}
}
