/*
 * Shows a tap-to-dismiss reward pop-up. PlayEffect resets every part to hidden, scales the sprite
 * and glow in, then swaps the sprite and reveals the panel for the reward's type, setting its text
 * and adding to the displayed gold or gems. When the intro finishes it waits for a tap. The tap
 * runs StopEffect, which hides the panels, fires the trigger event, scales everything out, then
 * deactivates the object, stops the glow tweens and fires the complete event.
 */
using UnityEngine;
using DG.Tweening;

public class ReceiveRewardEffect : VisualEffect
{
    public tk2dUIItem uiItem;
    public tk2dBaseSprite sprite;
    public Transform glowTransform;
    public tk2dSpriteData spriteData1;
    public tk2dSpriteData spriteData2;

    public GameObject shadowObject;
    public GameObject goldRewardObject;
    public GameObject gemRewardObject;
    public GameObject crystalRewardObject;

    public tk2dTextMesh goldRewardText;
    public tk2dTextMesh gemRewardText;
    public tk2dBaseSprite crystalRewardSprite;
    public Transform rewardTextContainer;

    public RewardData rewardData;

    /// <summary>
    /// Set true only when the intro sequence completes and cleared in StopEffect, so taps during
    /// the intro are ignored and a second tap cannot run StopEffect twice.
    /// </summary>
    bool isWaitingTap;

    void Awake()
    {
        // Subscribed once for the object's lifetime; the handler itself decides whether a click
        // matters.
        uiItem.OnClick += UiItemClickHandler;
    }

    void UiItemClickHandler()
    {
        if (isWaitingTap)
        {
            StopEffect();
        }
    }

    public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        Debug.Log(rewardData.type.ToString());

        // The object is reused, so every part is reset to its hidden starting state before the
        // intro; nothing from a previous reward stays visible.
        sprite.SetSprite(spriteData1);
        sprite.transform.localScale = Vector3.zero;
        glowTransform.localScale = Vector3.zero;
        rewardTextContainer.SetLocalPositionY(10f);
        shadowObject.gameObject.SetActiveWithCheck(false);
        rewardTextContainer.gameObject.SetActiveWithCheck(false);
        goldRewardObject.SetActiveWithCheck(false);
        gemRewardObject.SetActiveWithCheck(false);
        crystalRewardObject.SetActiveWithCheck(false);

        // The sprite scales in over 0–0.2s and the glow over 0.1–0.3s; the callback runs at 0.3s,
        // once both have finished.
        DOTween.Sequence()
            .Append(
                sprite.transform.DOScale(1f, 0.2f)
            )
            .Insert(0.1f,
                glowTransform.DOScale(1f, 0.2f)
            )
            .AppendCallback(delegate ()
            {
                sprite.SetSprite(spriteData2);
                shadowObject.gameObject.SetActiveWithCheck(true);
                rewardTextContainer.gameObject.SetActiveWithCheck(true);

                // Relic reveals no reward panel, and any other type matches no case; both still
                // show the shadow and the empty text container.
                switch (rewardData.type)
                {
                    case RewardItemData.RewardType.GoldByMonster:

                        goldRewardObject.SetActiveWithCheck(true);

                        // The gold amount is wrapped in a BigNumber so that the same value is used
                        // both for the formatted label and for the displayed-gold increase.
                        BigNumber goldRewardAmount = new BigNumber(((GoldRewardData)rewardData).goldAmount);
                        goldRewardText.SetText(NumberUtils.ToGameDisplayString(goldRewardAmount, true));
                        PlayerSystem.Instance.AddDisplayedGold(goldRewardAmount);

                        break;

                    case RewardItemData.RewardType.Gem:

                        gemRewardObject.SetActiveWithCheck(true);
                        gemRewardText.SetText(rewardData.amount.ToString());
                        PlayerSystem.Instance.AddDisplayedGems(rewardData.amount);

                        break;

                    case RewardItemData.RewardType.Relic:

                        break;

                    case RewardItemData.RewardType.Crystal:

                        crystalRewardObject.SetActiveWithCheck(true);
                        var crystalDataList = ((CrystalRewardData)rewardData).crystalDataList;
                        // Only the first crystal in the list is shown, so the list needs at least
                        // one entry.
                        crystalRewardSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(crystalDataList[0]));

                        break;
                }
            })
            .OnComplete(delegate ()
            {
                isWaitingTap = true;
            });

        // Adds -180 degrees every 4s and loops forever; it only stops when the glow's tweens are
        // killed at the end of StopEffect.
        glowTransform.DORotate(new Vector3(0f, 0f, -180f), 4f, RotateMode.WorldAxisAdd).SetLoops(-1, LoopType.Incremental);

        gameObject.SetActive(true);
    }

    public override void StopEffect()
    {
        base.StopEffect();

        isWaitingTap = false;

        rewardTextContainer.gameObject.SetActiveWithCheck(false);
        goldRewardObject.SetActiveWithCheck(false);
        gemRewardObject.SetActiveWithCheck(false);
        crystalRewardObject.SetActiveWithCheck(false);

        // The trigger fires as soon as the tap is accepted, before the 0.4s outro; the complete
        // event fires only after it.
        InvokeTriggerEvent();

        // Runs one step after the other: the sprite shrinks over 0.2s, then the glow over the next
        // 0.2s.
        DOTween.Sequence()
            .Append(
                sprite.transform.DOScale(0f, 0.2f)
            )
            .Append(
                glowTransform.DOScale(0f, 0.2f)
            )
            .OnComplete(delegate ()
                {
                    gameObject.SetActive(false);
                    glowTransform.DOKill(false);
                    rewardTextContainer.DOKill(false);
                    InvokeCompleteEvent();
                }
            );
    }
}
