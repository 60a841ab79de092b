using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Runs the game's tutorial steps once each and remembers which ran: the opening introduction,
/// the skill tree pages (with the free skill points), the gene lab unlock message, the free
/// massive gold gift once progress gets far enough (then the rating prompt), and the VIP
/// subscription hint.
/// </summary>
public class TutorialManager : MonoSingleton<TutorialManager>, ISaveGameDataHandler
{
    public const string SAVE_KEY = "Tutorial";

    /// <summary>All-time skill points at which the gene lab opens (the lab tab's lock uses the same).</summary>
    public const int GENE_LAB_UNLOCK_SKILL_POINTS = 50;

    /// <summary>Skill points given with the skill point page of the skill tree tutorial.</summary>
    public const int FREE_SKILL_POINTS = 3;

    [Serializable]
    public class SaveData
    {
        public bool Intro;
        public bool EnteredSkillTree;
        public bool SkillTreeTutorial;
        public bool FreeSkillPoints;
        public bool GeneLab;
        public bool MassiveGold;
        public bool VipShown;
        public bool VipRemoved;
    }

    public FreeGoldenRayPopUp freeGoldenRayPopUp;
    public IntroductionController introductionController;

    public bool HasPlayedIntroduction { get; private set; }
    public bool HasEnteredSkillTree { get; private set; }
    public bool HasShownSkillTreeTutorial { get; private set; }
    public bool HasGivenFreeSkillPoints { get; private set; }
    public bool HasShownGeneLabTutorial { get; private set; }
    public bool HasGiftedMassiveGold { get; private set; }
    /// <summary>True while the VIP subscription hint is up (until bought or reset).</summary>
    public bool IsVipSubscriptionTutorialShown { get; private set; }
    /// <summary>True once the player subscribed: the hint is not shown again until a reset.</summary>
    public bool IsVipSubscriptionTutorialRemoved { get; private set; }

    /// <summary>True while a tutorial pop-up is open.</summary>
    public bool IsTutorialRunning
    {
        get { return runningPopUp != null; }
    }

    private PopUp runningPopUp;
    private SkillTreeManager hookedSkillTree;
    private PlayerSystem hookedPlayerSystem;

    protected override void init()
    {
        base.init();
        SaveGameSystem.Instance.RegisterSaveGameData(SAVE_KEY, this);
    }

    void Start()
    {
        HookSkillTree();
        if (PlayerSystem.IsInstanceReady && hookedPlayerSystem == null)
        {
            hookedPlayerSystem = PlayerSystem.Instance;
            hookedPlayerSystem.OnProgressIncrease += ProgressIncreaseHandler;
        }
    }

    void OnDestroy()
    {
        if (hookedSkillTree != null)
        {
            hookedSkillTree.OnShown -= SkillTreeShownHandler;
        }
        if (hookedPlayerSystem != null)
        {
            hookedPlayerSystem.OnProgressIncrease -= ProgressIncreaseHandler;
        }
    }

    #region Introduction
    /// <summary>
    /// The first start plays the introduction, remembered once it has ended; onDone runs then (at
    /// once when it was played before).
    /// </summary>
    public void PlayIntroduction(Action onDone)
    {
        if (HasPlayedIntroduction)
        {
            onDone();
            return;
        }
        StepStarted("Intro");
        introductionController.Init();
        introductionController.Play(() =>
        {
            HasPlayedIntroduction = true;
            introductionController.gameObject.SetActive(false);
            MonoSingleton<GameManager>.Instance.SaveGame(true);
            onDone();
        });
    }
    #endregion

    #region Skill tree and gene lab
    /// <summary>
    /// Called when the skill tree opens: once the player has collected enough skill points over all
    /// time, the gene lab unlock message is shown, the first time only.
    /// </summary>
    public void CheckGeneLabUnlocked()
    {
        HookSkillTree();
        if (HasShownGeneLabTutorial || IsTutorialRunning)
        {
            return;
        }
        double collected = MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected);
        if (collected < GENE_LAB_UNLOCK_SKILL_POINTS)
        {
            return;
        }

        HasShownGeneLabTutorial = true;
        StepStarted("GeneLab");
        var skillTree = MonoSingleton<SkillTreeManager>.Instance;
        if (skillTree.skillLabUnlockedPopUp != null)
        {
            RunPopUp(skillTree.skillLabUnlockedPopUp, null);
            skillTree.ShowGeneLabTutorialPopUp();
        }
    }

    private void HookSkillTree()
    {
        if (hookedSkillTree == null && MonoSingleton<SkillTreeManager>.isInstanceReady)
        {
            hookedSkillTree = MonoSingleton<SkillTreeManager>.Instance;
            hookedSkillTree.OnShown += SkillTreeShownHandler;
        }
    }

    private void SkillTreeShownHandler()
    {
        HasEnteredSkillTree = true;
        CheckSkillTreeTutorial();
    }

    /// <summary>
    /// First visit of the skill tree: the page on how the tree works. First visit after a prestige
    /// (when the tree is open): free skill points and the page on where skill points come from.
    /// </summary>
    public void CheckSkillTreeTutorial()
    {
        if (IsTutorialRunning || !MonoSingleton<SkillTreeManager>.isInstanceReady)
        {
            return;
        }
        var skillTree = MonoSingleton<SkillTreeManager>.Instance;
        if (skillTree.skillTreeTutorialPopUp == null)
        {
            return;
        }

        if (!HasShownSkillTreeTutorial)
        {
            HasShownSkillTreeTutorial = true;
            StepStarted("SkillTree");
            RunPopUp(skillTree.skillTreeTutorialPopUp, CheckFreeSkillPoints);
            skillTree.ShowTutorialPopUp1();
            return;
        }
        CheckFreeSkillPoints();
    }

    private void CheckFreeSkillPoints()
    {
        if (HasGivenFreeSkillPoints || IsTutorialRunning || PlayerSystem.Instance.PrestigeCount <= 0)
        {
            return;
        }
        var skillTree = MonoSingleton<SkillTreeManager>.Instance;
        HasGivenFreeSkillPoints = true;
        StepStarted("SkillPoints");
        SkillManager.Instance.AddSkillPoints(FREE_SKILL_POINTS);
        skillTree.GiveFreeSkillPoints();
        RunPopUp(skillTree.skillTreeTutorialPopUp, null);
        skillTree.ShowTutorialPopUp2();
    }
    #endregion

    #region Massive gold gift
    /// <summary>
    /// Checks the steps that wait on progress: once the player reaches the massive gold progress
    /// requirement, the massive gold power-up is gifted (through its pop-up when the scene has one).
    /// </summary>
    public void TriggerTutorial()
    {
        if (HasGiftedMassiveGold || IsTutorialRunning)
        {
            return;
        }
        if ((int)PlayerSystem.Instance.Progress < FormulaSettings.Instance.gameVars.massiveGoldPowerUpProgressRequirement)
        {
            return;
        }

        HasGiftedMassiveGold = true;
        StepStarted("MassiveGold");
        if (freeGoldenRayPopUp != null)
        {
            RunPopUp(freeGoldenRayPopUp, null);
            freeGoldenRayPopUp.ShowPopUp();
        }
        else
        {
            MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.Activate();
        }
    }

    private void ProgressIncreaseHandler(int progress)
    {
        TriggerTutorial();
        // Progress after the massive gold gift (and its pop-up) asks for a rating until it is answered yes or no.
        PopUp rateApp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.RATE_APP);
        if (!IsTutorialRunning && MonoSingleton<RewardManager>.Instance.ShouldAskForRating && !rateApp.gameObject.activeSelf)
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.RATE_APP);
        }
    }
    #endregion

    #region VIP subscription
    /// <summary>After the VIP offer closes unbought, points the player at it once (the menu's VIP alert).</summary>
    public void TriggerVipSubscriptionTutorial()
    {
        if (IsVipSubscriptionTutorialShown || IsVipSubscriptionTutorialRemoved)
        {
            return;
        }
        if (MonoSingleton<ShopManager>.isInstanceReady)
        {
            var vipItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
            if (vipItem != null && vipItem.IsActive)
            {
                RemoveVipSubscriptionTutorial();
                return;
            }
        }

        IsVipSubscriptionTutorialShown = true;
        StepStarted("VipSubscription");
        SetVipAlert(true);
    }

    /// <summary>The subscription ended: the hint may be shown again.</summary>
    public void ResetVipSubscriptionTutorial()
    {
        IsVipSubscriptionTutorialShown = false;
        IsVipSubscriptionTutorialRemoved = false;
    }

    /// <summary>The player subscribed: the hint goes away and is not shown again.</summary>
    public void RemoveVipSubscriptionTutorial()
    {
        if (IsVipSubscriptionTutorialShown)
        {
            SetVipAlert(false);
        }
        IsVipSubscriptionTutorialShown = false;
        IsVipSubscriptionTutorialRemoved = true;
    }

    private void SetVipAlert(bool value)
    {
        if (MonoSingleton<UIManager>.isInstanceReady && UIManager.Instance.vipSubscriptionAlertIcon != null)
        {
            UIManager.Instance.vipSubscriptionAlertIcon.SetActive(value);
        }
    }
    #endregion

    /// <summary>Marks popUp as the running tutorial until it is hidden, then runs onClosed.</summary>
    private void RunPopUp(PopUp popUp, Action onClosed)
    {
        runningPopUp = popUp;
        Action<PopUp> handler = null;
        handler = p =>
        {
            p.OnPopUpHidden -= handler;
            if (runningPopUp == p)
            {
                runningPopUp = null;
            }
            if (onClosed != null)
            {
                onClosed();
            }
        };
        popUp.OnPopUpHidden += handler;
    }

    private void StepStarted(string step)
    {
        AnalyticsManager.SendDesignEvent("Tutorial:" + step);
    }

    public string GetSaveGameData()
    {
        return JsonConvert.SerializeObject(new SaveData
        {
            Intro = HasPlayedIntroduction,
            EnteredSkillTree = HasEnteredSkillTree,
            SkillTreeTutorial = HasShownSkillTreeTutorial,
            FreeSkillPoints = HasGivenFreeSkillPoints,
            GeneLab = HasShownGeneLabTutorial,
            MassiveGold = HasGiftedMassiveGold,
            VipShown = IsVipSubscriptionTutorialShown,
            VipRemoved = IsVipSubscriptionTutorialRemoved,
        });
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var data = JsonConvert.DeserializeObject<SaveData>(dataString) ?? new SaveData();
        HasPlayedIntroduction = data.Intro;
        HasEnteredSkillTree = data.EnteredSkillTree;
        HasShownSkillTreeTutorial = data.SkillTreeTutorial;
        HasGivenFreeSkillPoints = data.FreeSkillPoints;
        HasShownGeneLabTutorial = data.GeneLab;
        HasGiftedMassiveGold = data.MassiveGold;
        IsVipSubscriptionTutorialShown = data.VipShown;
        IsVipSubscriptionTutorialRemoved = data.VipRemoved;
    }
}
