/*
 * A co-op level tile showing the monster health and experience for its level, a level icon, a
 * recommended badge and a lock overlay. Init stores the level that UpdateMonster computes its
 * stats from, then resets the tile. ResetLock and PlayUnlockAnimation build DOTween sequences that
 * either lock the tile after a delay or knock the padlock away and then hide the lock.
 */
using DG.Tweening;
using UnityEngine;

public class CoopLevelSelector : SpriteButton {
    // constatnts
    private const float LOCKED_ALPHA = 0.7f;

    public tk2dTextMesh monsterHealthText;
    public tk2dTextMesh expText;
    public tk2dBaseSprite levelSprite;

    public ToggleSprite frameToggleSprite;
    public ToggleSprite smallFrameToggleSprite;
    public GameObject selectionFrameObject;
    public GameObject recommendedContainerObject;

    // for unlock sequence
    public tk2dBaseSprite lockOverlaySprite;
    public tk2dBaseSprite tierUpOverlaySprite;
    public ToggleSprite lockSprite;

    // variables
    private int selectorLevel;

    // property
    public int SelectorLevel {
        get { return selectorLevel; }
    } 

    /// <summary>
    /// Enabled switches on both frame sprites and highlights the exp text; disabled switches them
    /// off, shows the selection frame and turns the exp text white.
    /// </summary>
    public override bool IsEnabled {
        get { return base.IsEnabled; }
        set {
            base.IsEnabled = value;

            frameToggleSprite.IsEnabled = value;
            smallFrameToggleSprite.IsEnabled = value;
            selectionFrameObject.SetActiveWithCheck(!value);               

            if (value)
                expText.color = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor;
            else
                expText.color = Color.white;
        }
    }


    // functions
    public void Init(int level) {
        selectorLevel = level;

        // This must come after selectorLevel is set, because the stats are computed from it; it
        // shows a normal monster at tier 0.
        UpdateMonster(false);

        // update level sprite icon
        if (MonoSingleton<SpriteSettingManager>.Instance.coopReptileLevelSpriteList.HasIndex(level - 1)) {
            levelSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.coopReptileLevelSpriteList[level - 1]);
        }

        IsEnabled = true;
        SetRecommended(false);
    }

    public void UpdateMonster(bool isBoss, int prevTier = 0, bool showAnimation = false) {
        BigNumber health = new BigNumber();
        string expString = string.Empty;
        // A tier of zero or below is computed as tier 0.
        if (prevTier > 0) {
            health = FormulaCalculations.CalculateMonsterHealth(selectorLevel, (isBoss ? Monster.Type.Boss : Monster.Type.Normal), prevTier);
            int exp = FormulaCalculations.CalculateMonsterExp(selectorLevel, (isBoss ? Monster.Type.Boss : Monster.Type.Normal), prevTier);
            expString = exp.ToString();
        }
        else {
            health = FormulaCalculations.CalculateMonsterHealth(selectorLevel, (isBoss ? Monster.Type.Boss : Monster.Type.Normal), 0);
            int exp = FormulaCalculations.CalculateMonsterExp(selectorLevel, (isBoss ? Monster.Type.Boss : Monster.Type.Normal), 0);
            expString = exp.ToString();

        }

        if (showAnimation) {
            var sequence = DOTween.Sequence();

            // The texts change in a callback after the overlay fades in over 0.3 s, so the swap
            // happens at full overlay alpha; the overlay then fades out over another 0.3 s.
            sequence.Insert(0f, tierUpOverlaySprite.DOToAlpha(1f, 0.3f))
                .AppendCallback(() => {
                    monsterHealthText.SetLanguageFormatText("ui_textformat_hp", GameMessageCategory.Game, health.ToGameDisplayString(true));
                    expText.SetLanguageFormatText("ui_textformat_exp", GameMessageCategory.Game, expString);
                })
                .Append(tierUpOverlaySprite.DOToAlpha(0f, 0.3f));
        }
        else {
            monsterHealthText.SetLanguageFormatText("ui_textformat_hp", GameMessageCategory.Game, health.ToGameDisplayString(true));
            expText.SetLanguageFormatText("ui_textformat_exp", GameMessageCategory.Game, expString);
        }
    }

	public void SetRecommended(bool isRecommended) {
		recommendedContainerObject.SetActiveWithCheck(isRecommended);
	}
	
	public void SetLocked(bool isLocked) {
        lockOverlaySprite.gameObject.SetActiveWithCheck(isLocked);
        lockSprite.gameObject.SetActiveWithCheck(isLocked);
        lockSprite.IsEnabled = false;
    } 

    public void ResetLock() {
        // setup sequence of overlaying tier up monster
        var sequence = DOTween.Sequence();

        // After 3.5 s the lock turns on with an overlay flash, while the overlay color and padlock
        // height are reset at once below, undoing what PlayUnlockAnimation changed.
        sequence.InsertCallback(3.5f, () => SetLocked(true))
            .Insert(3.5f, tierUpOverlaySprite.DOToAlpha(1f, 0.3f))
            .Append(tierUpOverlaySprite.DOToAlpha(0f, 0.3f));

        // set lock overlay 
        lockOverlaySprite.color = new Color(0f, 0f, 0f, LOCKED_ALPHA);
        lockSprite.transform.SetLocalPositionY(0f);
    }

    public void PlayUnlockAnimation() {
        var sequence = DOTween.Sequence();

        // Timeline: at 0.5 s the lock sprite enables with a sound, the overlay whitens until 1 s
        // and fades clear by 1.5 s; from 1 s to 2.5 s the padlock drops to local y -2000 with an
        // InBack ease and spins three full turns, then the lock objects are hidden.
        sequence.AppendInterval(0.5f)
            .AppendCallback(() => {
                lockSprite.IsEnabled = true;
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.REPTILE_UNLOCK);
            })
            .Append(lockOverlaySprite.DOToColor(Color.white, 0.5f))
            .Append(lockOverlaySprite.DOToAlpha(0f, 0.5f))
            .Insert(1f, lockSprite.transform.DOLocalMoveY(-2000f, 1.5f).SetEase(Ease.InBack, 1.5f))
            .Insert(1f, lockSprite.transform.DOLocalRotate(new Vector3(0f, 0f, -1080f), 1.5f, RotateMode.LocalAxisAdd))
            .OnComplete(() => SetLocked(false));

    }
}
