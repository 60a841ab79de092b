/*
 * Victory screen for a daily dungeon, which leaves the dungeon when tapped. Setup must be called
 * before showing, because PrepareBeforeShowPopUp puts the stored firefly counts into the texts.
 * ShowPopUp scales the victory banner in from zero. After 0.7 s it starts the stars and enables
 * the tap item, and the stars stop 1.5 s after that.
 */
using UnityEngine;
using DG.Tweening;

public class DailyDungeonBattleWinPopUp : PopUp
{
    public tk2dTextMesh infoText1;
    public tk2dTextMesh infoText2;
    public Transform victoryTransform;
    public ParticleSystem starsParticleEffect;
    public tk2dUIItem uiItem;

    private int lightningBugTapped;
    private int goldenLightningBugTapped;

    public override bool Init()
    {
        if (base.Init())
        {
            this.uiItem.OnClick += this.UiItemClickHandler;

            return true;
        }

        return false;
    }

    public void Setup(int lightningBugTapped, int goldenLightningBugTapped)
    {
        this.lightningBugTapped = lightningBugTapped;
        this.goldenLightningBugTapped = goldenLightningBugTapped;
    }

    private void UiItemClickHandler()
    {
        this.HidePopUp(true);
        MonoSingleton<DailyDungeonGameManager>.Instance.LeaveDailyDungeon();
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        this.infoText1.SetLanguageFormatText("ui_textformat_firefliestapped", "Game", this.lightningBugTapped);
        this.infoText2.SetLanguageFormatText("ui_textformat_goldenfirefliestapped", "Game", this.goldenLightningBugTapped);
        this.victoryTransform.gameObject.SetActive(false);
        // The tap item stays disabled until the show sequence turns it on, so the screen cannot be
        // dismissed before the banner has scaled in.
        this.uiItem.enabled = false;
    }

    public override void ShowPopUp(bool isSilent = false)
    {
        base.ShowPopUp(isSilent);

        // The banner is set to zero scale before it is activated, so it never shows at full size
        // before the tween starts.
        this.victoryTransform.localScale = Vector3.zero;
        this.victoryTransform.gameObject.SetActive(true);

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.DAILY_DUNGEON_SUCCESS, false, 1f);

        DOTween.Sequence()
            .Append(this.victoryTransform.DOScale(Vector3.one, 0.5f)
                .SetEase(Ease.OutBack))
            .AppendInterval(0.2f)
            .AppendCallback(() =>
            {
                this.starsParticleEffect.Play();
                this.uiItem.enabled = true;
            })
            .AppendInterval(1.5f)
            .AppendCallback(() =>
            {
                this.starsParticleEffect.Stop();
            });
    }
}
