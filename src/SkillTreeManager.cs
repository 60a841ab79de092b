/*
 * Drives the skill screen, which has two tabs: a node tree where skills are learned one by one,
 * and a lab where repeatable upgrades and one-off shop skills are bought with skill points. Start
 * wires the clicks for nodes, buttons, camera zoom and pop-ups. Load then binds the lab shop items
 * to SkillManager data and returns to the tree tab, and Show fits the UI to the camera once and
 * refreshes the counters. Every purchase goes through SkillManager and then re-reads its balance
 * to refresh the points text and the lab upgrade button. After a node is learned, the sliding
 * upgrade panel can reopen on a neighbour that is now learnable.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class SkillTreeManager : MonoSingleton<SkillTreeManager>
{
    /// <summary>
    /// Height in local units added above the screen bottom when Show places the upgrade panel.
    /// </summary>
    private const float UPGRADE_UI_HEIGHT = 186;
    
    public GameObject skillTreeObject;
    
    [Header("Nodes")] 
    public SkillTreeNodeItem skillNodePrefab;
    
    public Transform skillNodesContainer;

    public SkillTreeNodeItem baseNode;
    
    /// <summary>
    /// Every node here is refreshed in Start and Load, wired for clicks in Start, and reset by
    /// ResetTree.
    /// </summary>
    public System.Collections.Generic.List<SkillTreeNodeItem> skillNodes;

    public Transform skillTreeLinesContainer;
    
    
    [Header("UI")]
    public Camera uiCamera;

    public tk2dUILayout skillTreeUiLayout;

    public IconText skillPointsText;

    public SpriteButton closeButton;

    public SpriteButton treeButton;

    public SpriteButton labButton;

    public tk2dTextMesh skillTreeTitleText;

    
    [Header("Skill Tree UI")]
    public tk2dUIItem deselectUiItem;

    public Transform selectedHighlight;
    
    public GameObject skillTreeTabObject;

    public Transform uiTopBarTransform;
    
    [Header("Skill Lab UI")]
    public GameObject skillLabTabObject;
    public SkillShopItem[] skillLabShopItems;
    public SkillLabUpgradeItem[] skillLabUpgradeItems;
    public SkillLabUpgradeUI skillLabUpgradeUI;
    
    [Header("Upgrade UI")]
    public tk2dBaseSprite upgradeSpriteIcon;
    public tk2dTextMesh upgradeNameText;
    public tk2dTextMesh upgradeDescriptionText;
    public BuyButton upgradeButton;
    public Transform upgradeUiTransform;
    public GameObject learnedPanel;
    public BuyButton resetButton;
    
    [Header("Other UI")]
    public ResetSkillTreePopUp resetPopUp;
    public NotEnoughGemPopUp notEnoughGemPopUp;
    public SkillTreeTutorialPopUp skillTreeTutorialPopUp;
    public GeneralMessagePopUp lockedPopUp;
    public ResetSkillTreeEffect resetSkillTreeEffect;
    public GeneralMessagePopUp skillLabLockedPopUp;
    public GeneralMessagePopUp skillLabUnlockedPopUp;
    public Transform tutorialArrowTransform;

    [Header("Camera")]
    public SkillTreeCamera skillTreeCamera;

    public Vector2 cameraTargetAspectRatio;

    [Header("Background")]
    public SpriteRenderer[] backgroundSprites;

    public SpriteRenderer shadow;

    public Vector3 shadowSmallScale;

    public Vector3 shadowBigScale;
    
    /// <summary>
    /// Index into skillLabUpgradeItems of the selected lab upgrade; it starts at 0, so Start
    /// selects the first item.
    /// </summary>
    int selectedSkillUpgradeItemIndex;

    /// <summary>
    /// Node whose details the upgrade panel shows; it is null until a node is first clicked and is
    /// not cleared when the panel is dismissed.
    /// </summary>
    SkillTreeNodeItem selectedSkillNodeItem;

    /// <summary>
    /// Guards the one-time layout and camera sizing in Show, which changes the camera's zoomed-out
    /// size in place and so must not run twice.
    /// </summary>
    bool isCameraInit;

    /// <summary>
    /// Local Y of the upgrade panel when it is shown; it is computed on the first Show and is 0
    /// before that.
    /// </summary>
    float upgradeUiTransformVisiblePosition;
    
    public event Action OnShown;

    public event Action OnHidden;

    /// <summary>
    /// Value the animated counter in UpdateSkillPointsText tweens from and displays.
    /// </summary>
    int currentSkillPoints;

    public bool IsSkillTreeActive => skillTreeObject.activeSelf;

    void Start()
    {
        for (int i = 0; i < skillNodes.Count; i++)
        {
            skillNodes[i].UpdateNode();
            
            skillNodes[i].OnClick += SkillNodeClickHandler;
        }

        closeButton.OnClick += CloseButtonClickHandler;
        treeButton.OnClick += TreeButtonClickHandler;
        labButton.OnClick += LabButtonClickHandler;
        upgradeButton.OnClick += UpgradeButtonClickHandler;
        resetButton.OnClick += ResetButtonClickHandler;
        
        deselectUiItem.OnClick += DeselectUiItemClickHandler;

        skillTreeCamera.OnZoomAdjusted += SkillTreeCameraZoomAdjustedHandler;

        // Buying anything from the not-enough-gems pop-up closes that pop-up.
        for (int i = 0; i < notEnoughGemPopUp.items.Length; i++)
        {
            notEnoughGemPopUp.items[i].OnItemPurchased += NotEnoughGemItemPurchasedHandler;
        }
        
        // Hiding the panel only needs the fixed off-screen Y, not the visible position that Show
        // computes later.
        ToggleUpgradeUI(false);
        
        selectedHighlight.gameObject.SetActiveWithCheck(false);

        // Lab item i shows SkillManager's upgradeSkillList[i], so that list needs at least as many
        // entries as skillLabUpgradeItems.
        for (int i = 0; i < skillLabUpgradeItems.Length; i++)
        {
            skillLabUpgradeItems[i].SetUpgradeSkill(SkillManager.Instance.upgradeSkillList[i]);

            skillLabUpgradeItems[i].OnClick += SkillLabUpgradeItemClickHandler;
            
            skillLabUpgradeItems[i].ToggleSelect(false);
        }
        
        // Selects the item at the stored index, which is 0 on first start, and shows its details
        // and button state.
        skillLabUpgradeItems[selectedSkillUpgradeItemIndex].ToggleSelect(true);
        skillLabUpgradeUI.UpdateUI(skillLabUpgradeItems[selectedSkillUpgradeItemIndex].CurrentUpgradeSkill);
        UpdateSkillLabUpgradeUIButton();

        skillLabUpgradeUI.OnUpgradeButtonClick += SkillLabUpgradeUIUpgradeButtonClickHandler;
    }

    /// <summary>
    /// Buys one level of the selected lab upgrade. It returns without change if the balance, cast
    /// to int, is below CostPerLevel. Otherwise it deducts the cost, raises the level, and
    /// refreshes the text, panel and button before the effect and sound play.
    /// </summary>
    void SkillLabUpgradeUIUpgradeButtonClickHandler()
    {
        SkillManager.UpgradeSkill upgradeSkill = skillLabUpgradeItems[selectedSkillUpgradeItemIndex].CurrentUpgradeSkill;
        
        if ((int)SkillManager.Instance.SkillPoints < upgradeSkill.CostPerLevel)
        {
            return;
        }

        // The cost is deducted by adding its negative; for example, 12 points and a cost of 5
        // leave 7.
        SkillManager.Instance.AddSkillPoints(-upgradeSkill.CostPerLevel);
        
        SkillManager.Instance.UpgradeSkillLevel(upgradeSkill);
        
        UpdateSkillPointsText((int)SkillManager.Instance.SkillPoints);
                    
        skillLabUpgradeUI.UpdateUI(upgradeSkill);
        
        UpdateSkillLabUpgradeUIButton();
        
        Vector3 effectPosition = skillLabUpgradeItems[selectedSkillUpgradeItemIndex].iconSprite.transform.position;
        
        EffectsManager.Instance.PlayEffect(EffectsManager.Effects.SkillTree_LearnUpgrade, effectPosition);
        
        AudioManager.Instance.PlaySoundEffect(Audio.SKILLTREE_LEARN);
    }

    /// <summary>
    /// Switches the selection. The old item is deselected through the old index before the index is
    /// replaced, so this order matters.
    /// </summary>
    void SkillLabUpgradeItemClickHandler(SkillLabUpgradeItem item)
    {
        skillLabUpgradeItems[selectedSkillUpgradeItemIndex].ToggleSelect(false);
        item.ToggleSelect(true);

        selectedSkillUpgradeItemIndex = Array.IndexOf(skillLabUpgradeItems, item);
        skillLabUpgradeUI.UpdateUI(item.CurrentUpgradeSkill);

        UpdateSkillLabUpgradeUIButton();
        
        AudioManager.Instance.PlaySoundEffect(Audio.SKILLTREE_SELECT);
    }
    
    void NotEnoughGemItemPurchasedHandler()
    {
        notEnoughGemPopUp.HidePopUp(false);
    }
    
    /// <summary>
    /// Prepares the screen while it is hidden. It deactivates the root, selects the tree tab and
    /// refreshes the nodes. It binds shop item i to shopSkillList[i] and subscribes to its buy
    /// button, then refreshes the lab panel and initialises both pop-ups.
    /// </summary>
    public void Load()
    {
        skillTreeObject.SetActive(false);

        ShowTree();

        for (int i = 0; i < skillNodes.Count; i++)
        {
            skillNodes[i].UpdateNode();
        }

        for (int i = 0; i < skillLabShopItems.Length; i++)
        {
            skillLabShopItems[i].SetShopSkill(SkillManager.Instance.shopSkillList[i]);

            skillLabShopItems[i].OnBuyButtonClick += SkillLabShopItemBuyButtonClickHandler;
        }
        
        skillLabUpgradeUI.UpdateUI(skillLabUpgradeItems[selectedSkillUpgradeItemIndex].CurrentUpgradeSkill);
        UpdateSkillLabUpgradeUIButton();
        
        resetPopUp.Init();
        
        notEnoughGemPopUp.Init();
    }
    
    /// <summary>
    /// Buys a one-off lab shop skill. It does nothing when the item has no skill or the int balance
    /// is below Cost. Otherwise it deducts the cost, activates the skill, and refreshes the points
    /// text and the lab button.
    /// </summary>
    void SkillLabShopItemBuyButtonClickHandler(SkillShopItem skillShopItem)
    {
        if (skillShopItem.CurrentShopSkill == null)
        {
            return;
        }

        if ((int)SkillManager.Instance.SkillPoints < skillShopItem.CurrentShopSkill.Cost)
        {
            return;
        }

        SkillManager.Instance.AddSkillPoints(-skillShopItem.CurrentShopSkill.Cost);
        
        skillShopItem.CurrentShopSkill.Activate();

        UpdateSkillPointsText((int)SkillManager.Instance.SkillPoints);

        UpdateSkillLabUpgradeUIButton();
    }
    
    void CloseButtonClickHandler()
    {
        Hide();
    }
    
    void TreeButtonClickHandler()
    {
        ShowTree();
    }

    void LabButtonClickHandler()
    {
        ShowLab();
    }
	
	void ResetButtonClickHandler()
    {
        resetPopUp.ShowPopUp(false);
    }

    /// <summary>
    /// Ties background opacity and shadow size to the camera's zoom ratio. For example, a ratio of
    /// 0.5 sets alpha 0.5 and a shadow scale halfway between the small and big scales. Vector3.Lerp
    /// clamps the ratio to 0..1 for the scale.
    /// </summary>
    void SkillTreeCameraZoomAdjustedHandler(float ratio)
    {
        foreach (SpriteRenderer backgroundSprite in backgroundSprites)
        {
            backgroundSprite.SetAlpha(ratio);
        }
        
        shadow.transform.localScale = Vector3.Lerp(shadowSmallScale, shadowBigScale, ratio);
    }

    void SkillTreeCameraZoomOutHandler()
    {
        foreach (SpriteRenderer backgroundSprite in backgroundSprites)
        {
            backgroundSprite.DOToAlpha(1, 0.5f);
        }
    }

    void SkillTreeCameraZoomInHandler()
    {
        foreach (SpriteRenderer backgroundSprite in backgroundSprites)
        {
            backgroundSprite.DOToAlpha(0, 0.5f);
        }
    }

    /// <summary>
    /// Learns the selected tree node, then refreshes the points text and the lab button, because
    /// learning spends points.
    /// </summary>
    void UpgradeButtonClickHandler()
    {
        if (selectedSkillNodeItem == null)
        {
            return;
        }
        
        UpgradeSkill(selectedSkillNodeItem);

        UpdateSkillPointsText((int)SkillManager.Instance.SkillPoints);

        UpdateSkillLabUpgradeUIButton();
        
        AudioManager.Instance.PlaySoundEffect(Audio.SKILLTREE_LEARN);    
    }
    
    /// <summary>
    /// Dismisses the panel and the highlight; selectedSkillNodeItem stays set.
    /// </summary>
    void DeselectUiItemClickHandler()
    {
        ToggleUpgradeUI(false);
        
        selectedHighlight.gameObject.SetActiveWithCheck(false);
    }

    /// <summary>
    /// Selects a node: the panel slides in and is filled for the node. The highlight moves to the
    /// node's position, offset 10 along z, and is sized by the node's settings.
    /// </summary>
    void SkillNodeClickHandler(SkillTreeNodeItem nodeItem)
    {
        ToggleUpgradeUI(true);

        selectedSkillNodeItem = nodeItem;
        UpdateUpgradeUI(selectedSkillNodeItem);
        
        selectedHighlight.gameObject.SetActiveWithCheck(true);
        
        selectedHighlight.position  = nodeItem.transform.position + new Vector3(0, 0, 10);
        selectedHighlight.localScale = nodeItem.Skill.settings.GetSelectedSize();
        
        AudioManager.Instance.PlaySoundEffect(Audio.SKILLTREE_SELECT);
    }

    /// <summary>
    /// Chooses which control the panel shows. The base node shows only the reset button, enabled
    /// once any points have been spent. A learned node shows the learned panel. Any other node
    /// shows the buy button with its cost, enabled only when a neighbour is learned and the cost is
    /// at most the int balance; for example, a cost of 3 with 2 points leaves it disabled.
    /// </summary>
    public void UpdateUpgradeUI(SkillTreeNodeItem nodeItem)
    {
        SkillManager.Skill skill = nodeItem.Skill;

        upgradeSpriteIcon.SetSprite(skill.settings.icon);
        upgradeNameText.SetText(skill.settings.Name);
        upgradeDescriptionText.SetText(skill.settings.Description);
        
        if(nodeItem.isBaseNode)
        {
            resetButton.gameObject.SetActiveWithCheck(true);
            upgradeButton.gameObject.SetActiveWithCheck(false);
            learnedPanel.SetActiveWithCheck(false);

            if (SkillManager.Instance.SkillPointsSpent > 0)
                resetButton.IsEnabled = true;
            else
                resetButton.IsEnabled = false;
        }
        else
        {
            resetButton.gameObject.SetActiveWithCheck(false);
            
            if (skill.learned)
            {
                learnedPanel.SetActiveWithCheck(true);
                upgradeButton.gameObject.SetActiveWithCheck(false);
            }
            else
            {
                learnedPanel.SetActiveWithCheck(false);
                upgradeButton.gameObject.SetActiveWithCheck(true);

                upgradeButton.UpdateCostText(skill.settings.cost);
                upgradeButton.IsEnabled = 
                    skill.learned == false &&
                    nodeItem.CanBeLearned && 
                    skill.settings.cost <= (int)SkillManager.Instance.SkillPoints;
            }
        }
        
        
        
    }

    /// <summary>
    /// Learns a node only if it is unlearned, has a learned neighbour, and SkillManager.LearnSkill
    /// succeeds. It then refreshes the panel, the node and each neighbour, because a neighbour's
    /// CanBeLearned depends on this node. The last neighbour that is now learnable but unlearned is
    /// kept as nextNode.
    /// </summary>
    public void UpgradeSkill(SkillTreeNodeItem nodeItem)
    {
        SkillManager.Skill skill = nodeItem.Skill;
        
        if (skill.learned)
        {
            return;
        }

        if (nodeItem.CanBeLearned == false)
        {
            return;
        }

        bool skillUpgraded = SkillManager.Instance.LearnSkill(skill);
        
        if (skillUpgraded == false)
        {
            return;
        }
        
        UpdateUpgradeUI(nodeItem);

        nodeItem.UpdateNode();

        SkillTreeNodeItem nextNode = null;
        
        for (int i = 0; i < nodeItem.adjacentItems.Count; i++)
        {
            nodeItem.adjacentItems[i].UpdateNode();

            if (nodeItem.adjacentItems[i].CanBeLearned && nodeItem.adjacentItems[i].IsLearned == false)
            {
                nextNode = nodeItem.adjacentItems[i];
            }
        }
        
        // The effect follows the node size; any size not listed falls back to the big effect.
        EffectsManager.Effects effectType;
        
        switch (nodeItem.Skill.settings.nodeSize)
        {
            case SkillSettings.NodeSize.Large:
                effectType = EffectsManager.Effects.SkillTree_LearnBig;
                break;
            
            case SkillSettings.NodeSize.Medium:
                effectType = EffectsManager.Effects.SkillTree_LearnMedium;
                break;
            
            case SkillSettings.NodeSize.Small:
                effectType = EffectsManager.Effects.SkillTree_LearnSmall;
                break;
            
            default:
                effectType = EffectsManager.Effects.SkillTree_LearnBig;
                break;
        }
        
        EffectsManager.Instance.PlayEffect(effectType, nodeItem.transform.position);

        // After 0.3 s the panel slides out and, if a nextNode was found, reopens on it.
        DOVirtual.DelayedCall(0.3f, () =>
        {
            ToggleUpgradeUI(false, true, nextNode);
        });
    }

    /// <summary>
    /// Moves the upgrade panel between its visible Y and the fixed off-screen Y of -2334. It either
    /// animates at 1200 units per second with easing or snaps when hasAnimation is false. Running
    /// tweens are killed first so that a show and a hide never fight. A hide that finishes with a
    /// nextNode selects that node, which slides the panel back in.
    /// </summary>
    void ToggleUpgradeUI(bool show, bool hasAnimation = true, SkillTreeNodeItem nextNode = null)
    {
        upgradeUiTransform.DOKill();
        
        if (hasAnimation)
        {
            if (show)
            {
                upgradeUiTransform.DOLocalMoveY(upgradeUiTransformVisiblePosition, 1200).SetSpeedBased().SetEase(Ease.InOutSine);
            }
            else
            {
                upgradeUiTransform.DOLocalMoveY(-2334, 1200).SetSpeedBased().SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    if (nextNode != null)
                    {
                        SkillNodeClickHandler(nextNode);
                    }
                });
            }
        }
        else
        {
            upgradeUiTransform.SetLocalPositionY(show ? (upgradeUiTransformVisiblePosition) : -2334);
        }
    }
    
    /// <summary>
    /// Refreshes the counters and lock pop-ups, activates the screen, and fires OnShown. On the
    /// first call only, it also fits the layout to uiCamera and places the panels and top bar from
    /// the camera's viewport.
    /// </summary>
    public void Show()
    {
        UpdateSkillPointsText((int)SkillManager.Instance.SkillPoints);
        UpdateSkillLabUpgradeUIButton();
        
        CheckLockedPopUps();
        
        TutorialManager.Instance.CheckGeneLabUnlocked();

        skillTreeObject.SetActive(true);

        if (isCameraInit == false)
        {
            skillTreeUiLayout.FitToCamera(uiCamera);

            Rect screenRect = uiCamera.GetViewportRect2D();

            float screenBotY = screenRect.yMin;
            float screenTopY = screenRect.yMax;

            // The panel sits UPGRADE_UI_HEIGHT above the screen bottom, relative to its parent,
            // clamped to -1830..-1734. For example, a parent Y of 0 and a bottom of -2000 give
            // -1814, which stays as is.
            upgradeUiTransformVisiblePosition = Mathf.Clamp(-upgradeUiTransform.parent.position.y + screenBotY + UPGRADE_UI_HEIGHT, -1830, -1734);

            // The lab upgrade panel uses the same Y.
            skillLabUpgradeUI.transform.SetLocalPositionY(upgradeUiTransformVisiblePosition);

            // The top bar is pinned to the screen top, relative to its parent, and clamped to
            // 0..80.
            uiTopBarTransform.SetLocalPositionY(Mathf.Clamp(-uiTopBarTransform.parent.position.y + screenTopY, 0, 80));
            
            float cameraTargetRatio = cameraTargetAspectRatio.y / cameraTargetAspectRatio.x;
            float screenAspectRatio = screenRect.height / screenRect.width;

            // On screens taller than the target aspect, the zoomed-out size grows so the view
            // still fits. For example, a 9:16 target gives 1.78, and a 2.17 screen with size 10
            // gives 10 / 1.78 * 2.17 ≈ 12.2. Wider screens keep the size.
            if (screenAspectRatio > cameraTargetRatio)
            {
                float newOrthographicSize = (skillTreeCamera.zoomedOutOrthographicSize / cameraTargetRatio) * screenAspectRatio;
                skillTreeCamera.zoomedOutOrthographicSize = newOrthographicSize;
            }

            isCameraInit = true;
        }
        
        OnShown?.Invoke();
    }

    /// <summary>
    /// Deactivates the screen, asks AdManager for a chance-based interstitial under the key
    /// gene_tree, then fires OnHidden.
    /// </summary>
    public void Hide()
    {
        skillTreeObject.SetActive(false);
        
        AdManager.Instance.ShowInterstitialWithChance("gene_tree");

        OnHidden?.Invoke();
    }

    /// <summary>
    /// Switches to the tree tab: the lab button becomes the clickable one and pinch zoom is
    /// allowed. Lock pop-ups are checked after the tab objects switch, because CheckLockedPopUps
    /// reads which tab is active.
    /// </summary>
    public void ShowTree()
    {
        skillTreeTabObject.SetActiveWithCheck(true);
        skillLabTabObject.SetActiveWithCheck(false);

        labButton.IsEnabled = true;
        treeButton.IsEnabled = false;

        skillTreeCamera.isPinchZoomEnabled = true;
        
        CheckLockedPopUps();
        
        skillTreeTitleText.SetText(Evmevan.Language.Get("ui_skilltree_title", "Game"));
    }

    /// <summary>
    /// Switches to the lab tab: pinch zoom is turned off and the node panel snaps off-screen
    /// without animation.
    /// </summary>
    public void ShowLab()
    {
        skillTreeTabObject.SetActiveWithCheck(false);
        skillLabTabObject.SetActiveWithCheck(true);

        labButton.IsEnabled = false;
        treeButton.IsEnabled = true;

        skillTreeCamera.isPinchZoomEnabled = false;
        
        CheckLockedPopUps();
        
        skillTreeTitleText.SetText(Evmevan.Language.Get("ui_skilllab_title", "Game"));
        
        ToggleUpgradeUI(false, false);
    }

    /// <summary>
    /// Shows the lock pop-up for the active tab only. The tree stays locked until PrestigeCount is
    /// above 0, and the lab until the all-time count of collected skill points reaches 50; for
    /// example, 49 keeps it locked. With neither tab active, nothing changes.
    /// </summary>
    void CheckLockedPopUps()
    {
        if (skillTreeTabObject.activeSelf)
        {
            skillLabLockedPopUp.gameObject.SetActive(false);
        
            if (PlayerSystem.Instance.PrestigeCount > 0)
                lockedPopUp.gameObject.SetActive(false);
            else
                lockedPopUp.gameObject.SetActive(true);
        }
        else if (skillLabTabObject.activeSelf)
        {
            lockedPopUp.gameObject.SetActive(false);

            var generalStats = StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected);
            if (generalStats >= 50f)
                skillLabLockedPopUp.gameObject.SetActive(false);
            else
                skillLabLockedPopUp.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the points text at once or counts currentSkillPoints to the new value over 1 s.
    /// DOComplete first finishes any earlier count that uses skillPointsText as its id, so two
    /// counts never overlap. The immediate path also stores the value, so the next count starts
    /// from it.
    /// </summary>
    public void UpdateSkillPointsText(int skillPoints, bool showAnimation = false)
    {
        skillPointsText.DOComplete();

        if (showAnimation)
        {
            DOTween.To(() => currentSkillPoints, x => currentSkillPoints = x, skillPoints, 1.0f)
                .OnUpdate(() =>
                {
                    skillPointsText.SetText(currentSkillPoints.ToString());
                })
                .SetId(skillPointsText);
        }
        else
        {
            skillPointsText.SetText(skillPoints.ToString());
            currentSkillPoints = skillPoints;
        }
    }
    
    /// <summary>
    /// Fills the pop-up's items for the gem shortfall before showing it.
    /// </summary>
    public void ShowNotEnoughGemPopUp(int gemsNeeded)
    {
        notEnoughGemPopUp.UpdateListItems(gemsNeeded);
        notEnoughGemPopUp.ShowPopUp(false);
    }

    /// <summary>
    /// Resets the look and lines of every non-base node, then refreshes the base node and its
    /// neighbours so they show as learnable. It refreshes the panel for the selected node and plays
    /// the reset effect with 10 pieces. In the effect's callback, the counter animates to
    /// SkillManager's balance.
    /// </summary>
    public void ResetTree(int skillPointAmount)
    {
        for (int i = 0; i < skillNodes.Count; i++)
        {
            skillNodes[i].ResetNode();
        }
        
        baseNode.UpdateNode();
        
        for (int i = 0; i < baseNode.adjacentItems.Count; i++)
        {
            baseNode.adjacentItems[i].UpdateNode();
        }

        UpdateUpgradeUI(selectedSkillNodeItem);

        resetSkillTreeEffect.skillPointAmount = skillPointAmount;
        resetSkillTreeEffect.skillPointCount = 10;
        resetSkillTreeEffect.PlayEffect(null, () =>
        {
            UpdateSkillPointsText((int)SkillManager.Instance.SkillPoints, true);
            UpdateSkillLabUpgradeUIButton();
        });
    }
    
    /// <summary>
    /// Plays the reset effect with an amount of 3 in 3 pieces and, in its callback, animates the
    /// counter to SkillManager's current balance. No balance is changed directly here.
    /// </summary>
    public void GiveFreeSkillPoints()
    {
        resetSkillTreeEffect.skillPointAmount = 3;
        resetSkillTreeEffect.skillPointCount = 3;
        resetSkillTreeEffect.PlayEffect(null, () =>
        {
            UpdateSkillPointsText((int)SkillManager.Instance.SkillPoints, true);
            UpdateSkillLabUpgradeUIButton();
        });
    }
    
    public void ShowTutorialPopUp1()
    {
        skillTreeTutorialPopUp.ShowSkillTreeTutorialPopUp();
    }

    public void ShowTutorialPopUp2()
    {
        skillTreeTutorialPopUp.ShowSkillPointTutorialPopUp();
    }

    public void ShowGeneLabTutorialPopUp()
    {
        skillLabUnlockedPopUp.ShowPopUp(false);
    }

    public void HideGeneLabTutorialPopUp()
    {
        skillLabUnlockedPopUp.HidePopUp(false);
    }

    /// <summary>
    /// Enables the lab upgrade button when the int balance covers the selected item's CostPerLevel;
    /// for example, 5 points and a cost of 5 enable it. It is called after every change to the
    /// balance or the selection.
    /// </summary>
    void UpdateSkillLabUpgradeUIButton()
    {
        SkillManager.UpgradeSkill upgradeSkill = skillLabUpgradeItems[selectedSkillUpgradeItemIndex].CurrentUpgradeSkill;
        
        if ((int)SkillManager.Instance.SkillPoints >= upgradeSkill.CostPerLevel)
        {
            skillLabUpgradeUI.ToggleUpgradeButton(true);
        }
        else
        {
            skillLabUpgradeUI.ToggleUpgradeButton(false);
        }
    }
}
