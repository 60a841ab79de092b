/*
 * Drives a clipped progress bar from the monthly level manager's experience fraction. Awake caches
 * the fillable clip width and subscribes one handler to the init, experience-change and level-up
 * events. OnDestroy unsubscribes only while the manager instance is still ready. The handler reads
 * the fraction and maps it into the range between the two margins.
 */
using System;

public class AncientJadeProgressBar : ClippedProgressBar
{
	protected float actualClipWidth;

	public float leftMarginClip = 0.03f;
	public float rightMarginClip = 0.07f;

	protected virtual void Awake()
	{
		// With the default margins, 1 - 0.03 - 0.07 leaves 0.90 of the bar fillable.
		actualClipWidth = 1 - leftMarginClip - rightMarginClip;

		MonoSingleton<MonthlyLevelManager>.Instance.OnInit += OnExpChangedHandler;
		MonoSingleton<MonthlyLevelManager>.Instance.OnExpChanged += OnExpChangedHandler;
		MonoSingleton<MonthlyLevelManager>.Instance.OnLevelUp += OnExpChangedHandler;
	}

	protected virtual void OnDestroy()
	{
		// Skips unsubscribing when the manager is no longer ready, for example during teardown.
		if (!MonoSingleton<MonthlyLevelManager>.isInstanceReady)
			return;
		MonoSingleton<MonthlyLevelManager>.Instance.OnInit -= OnExpChangedHandler;
		MonoSingleton<MonthlyLevelManager>.Instance.OnExpChanged -= OnExpChangedHandler;
		MonoSingleton<MonthlyLevelManager>.Instance.OnLevelUp -= OnExpChangedHandler;
	}

	public void UpdateProgressBar(float ratio)
	{
		// Example: 0.456 rounds to 0.46, width becomes 0.9 × 0.46 = 0.414, and the bar is set to
		// 0.03 + 0.414 = 0.444.
		ratio = (float)Math.Round(ratio, 2);

		float width = actualClipWidth * ratio;

		SetBarValueWidth(leftMarginClip + width);
	}

	protected virtual void OnExpChangedHandler()
	{
		float expFraction = MonoSingleton<MonthlyLevelManager>.Instance.GetExpFraction();
		UpdateProgressBar(expFraction);
	}

	public void InitProgressBar()
	{
		OnExpChangedHandler();
	}

	public void ClearNewLevels()
	{
		// The count is cleared before the tween, so handlers that check it see zero.
		MonoSingleton<MonthlyLevelManager>.Instance.ClearNewLevelCount();
		PlayClearNewLevelsTween();
	}

	public virtual void PlayClearNewLevelsTween()
	{
		OnExpChangedHandler();
	}	
}
