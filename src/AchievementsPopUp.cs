/*
 * Wires the achievements pop-up to the achievement list, the ad achievement item, the gem counter
 * and the game service button. Init registers the gem-collect effect and subscribes to
 * displayed-gem changes so the gem label follows the player's displayed gem count. Before each
 * show, every item's progress is recalculated, and the list is refreshed after the base show runs.
 */
using UnityEngine;

public class AchievementsPopUp : PopUp {
    public AchievementList achievementList;
    public SpriteButton gameCenterButton;
    public IconText achievementsPopUpGemText;
    public ClaimAchievementGemEffect achievementCollectGemEffect;
    public AdsAchievementListItem adsAchievementListItem;

    public override bool Init() {
        if (base.Init()) {
            achievementList.Init();
            adsAchievementListItem.Init();
            MonoSingleton<EffectsManager>.Instance.AddSceneEffect(EffectsManager.Effects.Achievement_CollectGem, achievementCollectGemEffect);
            achievementsPopUpGemText.SetText(PlayerSystem.Instance.DisplayedGems.ToString(), false, false);
            gameCenterButton.OnClick += GameCenterButtonClickHandler;
            PlayerSystem.Instance.OnDisplayedGemsUpdated += PlayerGemsUpdated;

            // Activating and then deactivating lets components under the pop-up that have not been
            // awakened yet run their Awake while the pop-up stays hidden.
            gameObject.SetActive(true);
            gameObject.SetActive(false);
            return true;
        } else {
            return false;
        }
    }

    private void PlayerGemsUpdated() {
        achievementsPopUpGemText.SetText(PlayerSystem.Instance.DisplayedGems.ToString(), false, false);
    }

    private void GameCenterButtonClickHandler() {
        // If the player is not signed in, tapping starts a connect with the cloud-save login
        // handler as callback and does not open the achievements UI on this tap.
        if(GameAgent.Instance.isLogined()){
            MonoSingleton<UIManager>.Instance.ShowGameServiceAchievementUI();
        }
        else{
            GameAgent.Instance.connect(MonoSingleton<CloudSaveManager>.Instance.GameAgentLoginHandler);
        }
    }

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();
        achievementList.UpdateAllItemsProgress();
        adsAchievementListItem.UpdateProgress();
    }

    public override void ShowPopUp(bool isSilent = false) {
        base.ShowPopUp(isSilent);
        achievementList.Refresh();
    }
}
