/*
 * Extends the jade bar with a "current/required" text label and a tweened reset. While the manager
 * reports uncleared new levels, the bar is held full and the label shows the remembered
 * requirement over itself. Otherwise the bar and label follow current experience, and the
 * requirement is remembered. Awake repeats the base setup instead of calling it.
 */
using UnityEngine;
using System;

public class AncientJadeProgressBarUi : AncientJadeProgressBar
{
	public tk2dTextMesh progressText;
	private const string FORMAT = "{0}/{1}";

	/// <summary>
	/// Requirement captured only on the non-pending paths; it stays 0 until one of them runs.
	/// </summary>
	private float lastRequiredExp;

	protected  override void Awake()
	{
		actualClipWidth = 1 - leftMarginClip - rightMarginClip;

		MonoSingleton<MonthlyLevelManager>.Instance.OnInit += OnExpChangedHandler;
		MonoSingleton<MonthlyLevelManager>.Instance.OnExpChanged += OnExpChangedHandler;
		MonoSingleton<MonthlyLevelManager>.Instance.OnLevelUp += OnExpChangedHandler;
	}

	protected override void OnExpChangedHandler ()
	{
		if(MonoSingleton<MonthlyLevelManager>.Instance.NewLevelCount > 0) // Has new levels, not cleared yet
		{
			UpdateProgressBar(1);
			UpdateProgressText(lastRequiredExp, lastRequiredExp);
		}
		else
		{
			float expFraction = MonoSingleton<MonthlyLevelManager>.Instance.GetExpFraction();
			UpdateProgressBar(expFraction);

			lastRequiredExp = MonoSingleton<MonthlyLevelManager>.Instance.RequiredExpForNextLevel;
			UpdateProgressText(MonoSingleton<MonthlyLevelManager>.Instance.CurrentExp, lastRequiredExp);
		}
	}

	private void UpdateProgressText(float min, float max)
	{
		// The label is optional, and the text update is skipped when none is assigned.
		if(progressText != null)
		{
			progressText.SetText(string.Format(FORMAT, min, max), true);
		}
	}

	public override void PlayClearNewLevelsTween()
	{
		// Animates over 0.5 seconds from the held full bar to the real fraction, then refreshes
		// the remembered requirement and label.
		float expFraction = MonoSingleton<MonthlyLevelManager>.Instance.GetExpFraction();
		TweenProgressBar(expFraction, 0.5f); 

		lastRequiredExp = MonoSingleton<MonthlyLevelManager>.Instance.RequiredExpForNextLevel;
		UpdateProgressText(MonoSingleton<MonthlyLevelManager>.Instance.CurrentExp, lastRequiredExp); 
	}

	public void TweenProgressBar(float targetRatio, float duration)
	{
		// Uses the same rounding and margin mapping as UpdateProgressBar, so the tween ends where
		// a direct update would.
		targetRatio = (float)Math.Round(targetRatio, 2);
		
		float width = actualClipWidth * targetRatio;;

		TweenBarValueWidth(leftMarginClip + width, duration, DG.Tweening.Ease.InCubic );
	}
}
