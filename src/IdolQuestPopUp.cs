/*
 * Rebuilds every text, the bar and the claim button from IdolQuestManager and MissionManager. It
 * does this before showing and then on every frame, and it caches no quest state of its own.
 * Whether the claim button is enabled depends on two things: areButtonsEnabled, set by
 * EnableButtons and DisableButtons, and CanClaim, checked again when the button is clicked.
 */
using UnityEngine;

/// <summary>
/// The idol quest in progress: its main mission's progress and its sub-missions with theirs, kept
/// up to date while open. Once the main mission's target is reached the claim button completes the
/// quest (IdolQuestManager.CompleteQuest hides this pop-up, plays the idol's effect and gives its
/// reward).
/// </summary>
public class IdolQuestPopUp : PopUp
{
    public SpriteButton claimButton;
    public tk2dTextMesh titleText;
    public tk2dTextMesh progressText;
    public tk2dUIProgressBar progressBar;
    public tk2dTextMesh[] subMissionTexts;

    private bool areButtonsEnabled = true;

    /// <summary>The quest's missions, or null while no quest is active.</summary>
    public IdolEventMission CurrentQuest
    {
        get
        {
            MissionManager missions = MonoSingleton<MissionManager>.Instance;
            // Only three quest values map to a mission set. Any other value gives null, which
            // makes Refresh hide all sub-mission texts.
            switch (MonoSingleton<IdolQuestManager>.Instance.CurrentIdolQuest)
            {
                case IdolQuestManager.IdolQuests.GoldenRayIdol: return missions.goldenRayIdolQuest;
                case IdolQuestManager.IdolQuests.BurrowerCrabIdol: return missions.burrowerCrabIdolQuest;
                case IdolQuestManager.IdolQuests.MiniCrabIdol: return missions.evmevanMiniCrabIdolQuest;
                default: return null;
            }
        }
    }

    public bool CanClaim
    {
        get
        {
            MissionManager.Mission main = MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission;
            // True from the moment the target is met until the mission is marked complete.
            return main != null && main.IsTargetComplete && !main.IsMissionComplete;
        }
    }

    public override bool Init()
    {
        if (base.Init())
        {
            // The click handler is only wired when the base Init succeeds.
            claimButton.OnClick += ClaimButtonClickHandler;
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        Refresh();
    }

    private void Update()
    {
        // Refreshes on every frame so that progress made in play shows while the pop-up is open.
        Refresh();
    }

    public void Refresh()
    {
        IdolQuestManager.IdolQuests quest = MonoSingleton<IdolQuestManager>.Instance.CurrentIdolQuest;
        titleText.SetLanguageText("ui_popup_idolquest_title_" + quest.ToString().ToLowerInvariant(), "Game");

        MissionManager.Mission main = MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission;
        // Clamps the shown progress to the target, so progress of 12 toward a target of 10 reads
        // "10/10".
        progressText.SetText(main != null ? string.Format("{0}/{1}", Mathf.Min(main.CurrentProgress, main.Target), main.Target) : string.Empty);
        progressBar.Value = main != null ? main.ProgressRatio : 0f;

        IdolEventMission missions = CurrentQuest;
        int count = missions != null && missions.MissionList != null ? missions.MissionList.Count : 0;
        // Text slots past the mission count are hidden, and missions past the number of slots are
        // not shown. For example, with 3 slots and 2 missions the third slot is hidden.
        for (int i = 0; i < subMissionTexts.Length; i++)
        {
            subMissionTexts[i].gameObject.SetActiveWithCheck(i < count);
            if (i < count)
            {
                MissionManager.Mission mission = missions.MissionList[i];
                subMissionTexts[i].SetLanguageFormatText("ui_textformat_mission_" + mission.MissionObjective.ToString().ToLowerInvariant(), "Game",
                    Mathf.Min(mission.CurrentProgress, mission.Target), mission.Target);
            }
        }

        // areButtonsEnabled keeps this per-frame update from enabling the button again while
        // DisableButtons is in force.
        claimButton.IsEnabled = areButtonsEnabled && CanClaim;
    }

    private void ClaimButtonClickHandler()
    {
        // CanClaim is checked again at click time, so a click on a quest that is no longer
        // claimable does nothing.
        if (CanClaim)
        {
            MonoSingleton<IdolQuestManager>.Instance.CompleteQuest();
        }
    }

    public override void EnableButtons()
    {
        base.EnableButtons();
        areButtonsEnabled = true;
        // Sets the button right away from CanClaim instead of waiting for the next Refresh.
        claimButton.IsEnabled = CanClaim;
    }

    public override void DisableButtons()
    {
        base.DisableButtons();
        areButtonsEnabled = false;
        claimButton.IsEnabled = false;
    }
}
