/*
 * Runs an event pop-up where the player opens a number of chests one at a time. Setup stores the
 * chest count, a completion callback and a reward index, and PrepareBeforeShowPopUp then resets
 * the view and animates the chest in. Each click on uiItem alternates between OpenChest and
 * CloseChest, and uiItem stays disabled while an animation runs so the two cannot overlap. Parts
 * drawn on every open pile up in acquiredChestParts, but they are only granted, counted and
 * reported through the callback when the last chest is opened.
 */
using UnityEngine;
using DG.Tweening;

public class EventInstantChestPopUp : PopUp
{
	public Transform chestSpriteTransform;
	public tk2dBaseSprite chestButtonGlowSprite;
	public AlphaLoopTween chestButtonGlowLoopTween;
	public tk2dUIItem uiItem;
	public OpenChestEffect openChestEffect;
	public ChestCustomCreaturePartUI[] chestCustomCreatureParts;
    public tk2dTextMesh setCompleteText;

    /// <summary>
    /// Holds the chest count as it was at show time, because chestCount is decremented on each
    /// open. With three chests this stays 3 and is what gets added to the statistic.
    /// </summary>
    private int totalChestCount;
	private int chestCount;
    private System.Action<int> completedCallback;
    private int rewardIndex;

    /// <summary>
    /// Decides whether the next click opens or closes, so it must be reset to false before each
    /// show.
    /// </summary>
    private bool isChestOpen;
	private System.Collections.Generic.List<CustomCreaturePartSettings> acquiredChestParts = new System.Collections.Generic.List<CustomCreaturePartSettings>();

	public override bool Init()
	{
		if (base.Init())
		{
			this.uiItem.OnClick += new System.Action(this.UiItemClickHandler);

            this.setCompleteText.gameObject.SetActiveWithCheck(false);

            return true;
		}
			
		return false;
	}

	private void UiItemClickHandler()
	{
		if (!isChestOpen)
		{
			OpenChest();
		}
		else
		{
			CloseChest();
		}
	}

    /// <summary>
    /// Has to be called before the pop-up is shown, because PrepareBeforeShowPopUp copies
    /// chestCount into totalChestCount.
    /// </summary>
    public void Setup(int chestCount, System.Action<int> completedCallback, int rewardIndex)
	{
        this.chestCount = chestCount;
        this.completedCallback = completedCallback;
        this.rewardIndex = rewardIndex;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();

        this.totalChestCount = this.chestCount;

		// Clearing here stops parts from an earlier showing from being granted again on the final
		// open.
		this.acquiredChestParts.Clear();

		this.chestSpriteTransform.localScale = Vector3.one;
		this.chestButtonGlowLoopTween.StartTween();

		this.isChestOpen = false;
		// Clicks stay off until the intro sequence's OnComplete turns them back on.
		this.uiItem.enabled = false;

		this.chestSpriteTransform.localScale = Vector3.zero;

        if (this.setCompleteText != null)
        {
            this.setCompleteText.gameObject.SetActiveWithCheck(false);
        }

        // 보상 파츠들 세팅
        for (int i = 0; i < chestCustomCreatureParts.Length; i++)
        {
            chestCustomCreatureParts[i].gameObject.SetActiveWithCheck(false);
            chestCustomCreatureParts[i].transform.localScale = Vector3.one;
        }

		// 뚜껑의 알파값과 크기 변경
		Sequence openSequence = DOTween.Sequence();

		chestButtonGlowSprite.SetAlpha(0f);
		chestSpriteTransform.localScale = Vector3.zero;

		// The chest grows from zero over 0.3s while the glow, joined to the same step, fades to
		// the loop tween's minimum alpha. The glow loop restarts only after that fade ends.
		openSequence.Append(chestSpriteTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBounce));
		openSequence.Join(chestButtonGlowSprite.DOToAlpha(chestButtonGlowLoopTween.minAlpha, 0.2f).SetEase(Ease.OutBounce).OnComplete(delegate()
		{
			chestButtonGlowLoopTween.StartTween();
		}));

		openSequence.OnComplete(delegate()
		{
			uiItem.enabled = true;
		});
	}

	private void OpenChest()
	{
        // When no chests are left, the click does nothing and isChestOpen stays false, so the next
        // click tries to open again.
        if(this.chestCount > 0)
        {
            this.isChestOpen = true;
            this.uiItem.enabled = false;
            this.setCompleteText.gameObject.SetActive(false);

            GiveChestParts();
            this.chestCount--;

            // Parts are granted only on the last open. With chestCount 3, the three opens build up
            // nine parts, and all nine are passed to AcquireNewPart together on the third.
            if(this.chestCount <= 0)
            {
                for(int i = 0; i < this.acquiredChestParts.Count; i++)
                {
                    MonoSingleton<CustomCreatureManager>.Instance.AcquireNewPart(this.acquiredChestParts[i], false);
                }

                MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedEventChestsRewarded, this.totalChestCount);

                if (this.completedCallback != null)
                {
                    this.completedCallback(this.rewardIndex);
                }
            }

            // This runs on every open, not only the last, so it shows whatever
            // ThisChestNewSetCount the manager holds at that moment.
            Tk2dExtensions.SetText(this.setCompleteText, string.Format(Evmevan.Language.Get("ui_text_collection_complete"), MonoSingleton<CustomCreatureManager>.Instance.ThisChestNewSetCount), true);

            this.setCompleteText.gameObject.SetActive(true);

			// Clicks come back only when the effect reports it has finished, so the close click
			// cannot cut the effect short.
			this.openChestEffect.PlayEffect(delegate()
			{
                uiItem.enabled = true;
			}, null);
		}
	}

	private void CloseChest()
	{
		isChestOpen = false;
		uiItem.enabled = false;
		chestSpriteTransform.localScale = Vector3.zero;

		Sequence closeSequence = DOTween.Sequence();

        for(int i = 0; i < this.chestCustomCreatureParts.Length; i++)
        {
            ChestCustomCreaturePartUI chestCustomCreaturePartUI = this.chestCustomCreatureParts[i];
            // Every part slot shrinks and moves back to the chest's position, all starting at time
            // zero and lasting 0.3s.
            closeSequence.Insert(0f, chestCustomCreaturePartUI.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutBounce));
            closeSequence.Insert(0f, chestCustomCreaturePartUI.transform.DOLocalMove(chestSpriteTransform.localPosition, 0.3f).SetEase(Ease.OutBounce));
        }

		// Append places this step after the 0.3s part tweens. If chests remain, the chest regrows
		// for the next open; otherwise the pop-up hides once the parts have collapsed.
		if(chestCount > 0)
		{
			closeSequence.Append(chestSpriteTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBounce));
			closeSequence.Join(chestButtonGlowSprite.DOToAlpha(chestButtonGlowLoopTween.minAlpha, 0.2f).SetEase(Ease.OutBounce).OnComplete(delegate() {
				chestButtonGlowLoopTween.StartTween();
			}));
		}
		else
		{
			closeSequence.AppendCallback(delegate() {
				HidePopUp(true);
			});
		}

		
		// Parts are hidden and set back to full scale so the next OpenChest can show them at
		// normal size.
		closeSequence.OnComplete(delegate() {
            for (int i = 0; i < this.chestCustomCreatureParts.Length; i++)
            {
                chestCustomCreatureParts[i].gameObject.SetActiveWithCheck(false);
                chestCustomCreatureParts[i].transform.localScale = Vector3.one;
            }

			uiItem.enabled = true;
		});
	}

	/// <summary>
	/// Always draws exactly three parts, so chestCustomCreatureParts needs at least three entries.
	/// Each part is stored for the final grant and also shown in the matching slot.
	/// </summary>
	protected void GiveChestParts()
	{
        for (int i = 0; i < 3; i++)
        {
            var partSettings = MonoSingleton<CustomCreatureManager>.Instance.GetRandomCustomCreaturePartSettings(1, 0, 0);
            this.acquiredChestParts.Add(partSettings);
            this.chestCustomCreatureParts[i].UpdateItem(partSettings);
        }
	}
}
