/*
 * Shows one of two panels depending on which monthly event is active, keeps a skill-point badge
 * current, and animates an expanding message bubble with DOTween. Awake wires event, monthly-level
 * and stat notifications. Init must run once layout exists, because it measures the bubble's
 * expanded width from the boss health bar. A king mount creature stat change recomputes whether
 * the message is wanted, and a coroutine applies that once popups are gone; a click dismisses it.
 * isMsgShown holds the last applied state, so UpdateMsgUI only starts a tween on a real change.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AncientScarabButton : SpriteButton
{
	public GameObject prepareUI;
	public GameObject awakenUI;

	public AlertIcon alertIcon;
	public tk2dTextMesh alertText;

	[Space(10)]
	public GameObject awakenMsgContainer;

	public tk2dSlicedSprite slicedBg;
	public tk2dTextMesh awakenText;

	/// <summary>
	/// The expanded width is the gap from the background's x to the health bar's right edge, plus
	/// spriteOffsetX; minDimensionsX is the collapsed width.
	/// </summary>
	private const float spriteOffsetX = 8;
	private float minDimensionsX = 113;
	public float targetDimensionsX = 627;

	/// <summary>
	/// isMsgShown is the state last passed to ToggleAwakenMessage; shouldMsgBeShown is the state
	/// the stat check wants.
	/// </summary>
	private bool isMsgShown;
	private bool shouldMsgBeShown;

	/// <summary>
	/// Stops a burst of stat changes from queuing several waiting coroutines; the single one
	/// applies whatever state is wanted when it resumes.
	/// </summary>
	private bool isWaitingRoutineRunning;

	private bool isPlaying;
	private Sequence currentSequence;

	protected override void Awake()
	{
		base.Awake();

		MonoSingleton<EventsManager>.Instance.OnEventLoaded += EventLoadedHandler;
		MonoSingleton<EventsManager>.Instance.OnEventUpdated += EventLoadedHandler;

		MonoSingleton<MonthlyLevelManager>.Instance.OnInit += UpdateAlertText;
		MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged += OnStatChangedHandler;

		OnClick += InternalOnClickHandler;
	}

	public void Init()
	{
		// The width must be measured before SetAwakenMsgState uses it; ToggleAwakenMessage(false)
		// then records the hidden state so later changes are detected.
		targetDimensionsX = CalculateTargetDimensionX();
		SetAwakenMsgState(false);
		ToggleAwakenMessage(false);
	}

	public void OnStatChangedHandler(Stat.Type type)
	{
		if (type == Stat.Type.KingMountCreature)
		{
			CheckKingMountAwakenable();
			if (isWaitingRoutineRunning == false)
			{
				// Runs on UIManager, so the wait is not cut off when this button's GameObject is
				// deactivated.
				MonoSingleton<UIManager>.Instance.StartCoroutine(WaitUntilNoPopupsToUpdate());
			}
		}
	}

	public void UpdateMsgUI()
	{
		if (shouldMsgBeShown != isMsgShown)
		{
			ToggleAwakenMessage(shouldMsgBeShown);
		}
	}

	private void InternalOnClickHandler()
	{
		shouldMsgBeShown = false;
		UpdateMsgUI();
	}

	private IEnumerator WaitUntilNoPopupsToUpdate()
	{
		isWaitingRoutineRunning = true;
		// Keeps waiting while a popup is on the stack and the button is visible; resumes at once
		// if there is no popup or the button is hidden.
		yield return new WaitWhile(() => 
		{
			return MonoSingleton<PopUpManager>.Instance.PeekStack() != null && MonoSingleton<UIManager>.Instance.ancientScarabButton.gameObject.activeSelf == true;
		});

		UpdateMsgUI();
		isWaitingRoutineRunning = false;
	}

	private void CheckKingMountAwakenable()
	{
		// For example, 2 collected points and no king mount want the message; 0 points or an owned
		// mount do not.
		if (MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints > 0 && MonoSingleton<KingMountManager>.Instance.HasKingMount == false)
		{
			shouldMsgBeShown = true;
		}
		else
		{
			shouldMsgBeShown = false;
		}
	}

	public void UpdateAlertText()
	{
		// Both branches write the count, so the label still receives 0 while the icon is hidden.
		if (MonoSingleton<MonthlySkillManager>.Instance.SkillPoints > 0)
		{
			ToggleAlertIcon(true);
			alertText.SetText(MonoSingleton<MonthlySkillManager>.Instance.SkillPoints.ToString());
		}
		else
		{
			ToggleAlertIcon(false);
			alertText.SetText(MonoSingleton<MonthlySkillManager>.Instance.SkillPoints.ToString());
		}
	}

	private void ToggleAlertIcon(bool isActive)
	{
		alertIcon.gameObject.SetActiveWithCheck(isActive);
	}

	private void EventLoadedHandler()
	{
		// MONTHLY_GENE is tested first and wins if both are active; if neither is active, both
		// panels keep their current state.
		if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY_GENE", true))
		{
			ShowPrepareUI();
		}
		else if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY", true))
		{
			ShowAwakenUI();
		}
	}

	private void ShowPrepareUI()
	{
		prepareUI.SetActive(true);
		awakenUI.SetActive(false);
	}

	private void ShowAwakenUI()
	{
		prepareUI.SetActive(false);
		awakenUI.SetActive(true);
	}

	public void ToggleAwakenMessage(bool isActive)
	{
		if (isActive)
		{
			PlayShowAwaken();
		}
		else
		{
			PlayHideAwaken();
		}

		isMsgShown = isActive;
	}

	private float CalculateTargetDimensionX()
	{
		// The bar's right edge is its x plus its width: a bar at 100 with width 500 and a
		// background at 80 give 600 - 80 + 8 = 528.
		var bossHealthBarEndPoint = MonoSingleton<UIManager>.Instance.monsterHealthBar.slicedSpriteBar.transform.position.x + MonoSingleton<UIManager>.Instance.monsterHealthBar.slicedSpriteBar.dimensions.x;
		var distanceToLeftmostPoint = bossHealthBarEndPoint - MonoSingleton<UIManager>.Instance.ancientScarabButton.slicedBg.transform.position.x;
		return distanceToLeftmostPoint + spriteOffsetX;
	}

	private void SetAwakenMsgState(bool isActive)
	{
		awakenText.SetAlpha(isActive ? 1 : 0);
		slicedBg.SetDimensionX(isActive ? targetDimensionsX : minDimensionsX);

		awakenMsgContainer.SetActive(isActive);
	}

	private void PlayShowAwaken()
	{
		KillCurrentSequence();
		awakenMsgContainer.SetActiveWithCheck(true);

		isPlaying = true;
		currentSequence = ShowSequence().Play();
		currentSequence.OnComplete(() => 
		{
			isPlaying = false;
		});
	}

	private void PlayHideAwaken()
	{
		KillCurrentSequence();
		isPlaying = true;
		currentSequence = HideSequence().Play();

		currentSequence.OnComplete(() => 
		{
			awakenMsgContainer.SetActiveWithCheck(false);
			isPlaying = false;
		});
	}

	private void KillCurrentSequence()
	{
		// Killing without completing skips the old sequence's OnComplete, so an interrupted hide
		// does not deactivate the container that a new show just enabled.
		if (currentSequence != null)
		{
			currentSequence.Kill();
			currentSequence = null;
		}
	}

	private Sequence ShowSequence()
	{
		// Start values are forced first, so the show always starts collapsed and invisible,
		// wherever an interrupted hide stopped.
		awakenText.SetAlpha(0);
		slicedBg.SetDimensionX(minDimensionsX);
		slicedBg.SetAlpha(0);

		var sequence = DOTween.Sequence();

		// The background fades in over 0.1 s while the width grows and the text fades in over 0.5
		// s, all starting together.
		sequence.Append(slicedBg.DOToAlpha(1, 0.1f));
		sequence.Join(BackgroundTween(targetDimensionsX, 0.5f));
		sequence.Join(awakenText.DOToAlpha(1, 0.5f).SetEase(Ease.InCubic));

		return sequence;
	}

	private Sequence HideSequence()
	{
		awakenText.SetAlpha(1);
		slicedBg.SetDimensionX(targetDimensionsX);

		var sequence = DOTween.Sequence();

		// The text fade and the shrink start together; the background fade is appended after the
		// 0.5 s shrink, giving 0.6 s in total.
		sequence.Append(awakenText.DOToAlpha(0, 0.1f));
		sequence.Join(BackgroundTween(minDimensionsX, 0.5f));
		sequence.Append(slicedBg.DOToAlpha(0, 0.1f));

		return sequence;
	}

	private Tween BackgroundTween(float target, float duration)
	{
		return slicedBg.DODimensionsX(target, duration);
	}
}
