/*
 * Draws a progress bar by clipping a sprite. The top-right corner of the clip rectangle sets how
 * much of the bar shows on each axis, from 0 to 1. Every setter changes one axis and keeps the
 * other at its current value. Percentage variants take whole numbers from 0 to 100, and tween
 * variants animate the clip through DOTween without clamping.
 */
using UnityEngine;
using DG.Tweening;

public class ClippedProgressBar : MonoBehaviour 
{
	public tk2dClippedSprite clippedSpriteBar;

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	protected void SetBarPercentageHeight(int percent)
	{
		percent = Mathf.Clamp(percent, 0, 100);

		// The percentage is clamped and then scaled, so 45 becomes 0.45 and 150 becomes 1.0.
		SetBarValueInternal(new Vector2(clippedSpriteBar.clipTopRight.x, percent / 100f));
	}

	protected void SetBarPercentageWidth(int percent)
	{
		percent = Mathf.Clamp(percent, 0, 100);

		SetBarValueInternal(new Vector2(percent / 100f, clippedSpriteBar.clipTopRight.y));
	}

	protected void SetBarValueHeight(float value)
	{
		value = Mathf.Clamp01(value);

		SetBarValueInternal(new Vector2(clippedSpriteBar.clipTopRight.x, value));
	}

	protected void SetBarValueWidth(float value)
	{
		value = Mathf.Clamp01(value);

		SetBarValueInternal(new Vector2(value, clippedSpriteBar.clipTopRight.y));
	}

	/// <summary>
	/// This single-argument overload applies the value immediately, the same as SetBarValueWidth.
	/// Only the overload that takes a duration animates.
	/// </summary>
	protected void TweenBarValueWidth(float value)
	{
		value = Mathf.Clamp01(value);

		SetBarValueInternal(new Vector2(value, clippedSpriteBar.clipTopRight.y));
	}

	protected void SetBarValueInternal(Vector2 value)
	{
		clippedSpriteBar.clipTopRight = value;
	}

//	Animate value over time
	protected void TweenBarValueWidth(float width, float duration, Ease ease = Ease.Linear)
	{
		TweenBarValueInternal(new Vector2(width, clippedSpriteBar.clipTopRight.y), duration, ease);
	}

	protected void TweenBarValueHeight(float height, float duration, Ease ease = Ease.Linear)
	{
		TweenBarValueInternal(new Vector2(clippedSpriteBar.clipTopRight.x, height), duration, ease);
	}

	protected void TweenBarValueInternal(Vector2 value, float duration, Ease ease = Ease.Linear)
	{
		clippedSpriteBar.DOClip(value, duration).SetEase(ease);
	}
}
