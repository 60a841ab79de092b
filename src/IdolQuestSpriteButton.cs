using UnityEngine;

/// <summary>
/// Sits on the idol quest side button: shows the icon of the idol quest in progress and lights its
/// alert when a mission of the quest is completed, until the player opens the quest.
/// </summary>
public class IdolQuestSpriteButton : MonoBehaviour
{
    public tk2dBaseSprite questIcon;
    public tk2dSpriteData goldenRayIdolIcon;
    public tk2dSpriteData burrowerCrabIdolIcon;
    public tk2dSpriteData miniCrabIdolIcon;
    public AlertIcon alertIcon;

    public bool IsInit { get; private set; }

    /// <summary>Hooks the quest events once and shows the current quest.</summary>
    public void Init()
    {
        if (IsInit)
        {
            Refresh();
            return;
        }
        IsInit = true;

        var quests = MonoSingleton<IdolQuestManager>.Instance;
        quests.OnReceiveIdolQuest += ReceiveIdolQuestHandler;
        quests.OnActiveSubMissionComplete += MissionCompleteHandler;
        quests.OnActiveIdolQuestComplete += MissionCompleteHandler;

        var button = GetComponent<SpriteButton>();
        if (button != null)
        {
            button.OnClick += ClickHandler;
        }
        Refresh();
    }

    private void OnDestroy()
    {
        if (IsInit && MonoSingleton<IdolQuestManager>.isInstanceReady)
        {
            var quests = MonoSingleton<IdolQuestManager>.Instance;
            quests.OnReceiveIdolQuest -= ReceiveIdolQuestHandler;
            quests.OnActiveSubMissionComplete -= MissionCompleteHandler;
            quests.OnActiveIdolQuestComplete -= MissionCompleteHandler;
        }
    }

    /// <summary>Shows the icon of the quest in progress (none while no quest is active).</summary>
    public void Refresh()
    {
        if (questIcon == null)
        {
            return;
        }
        tk2dSpriteData icon = GetIcon(MonoSingleton<IdolQuestManager>.Instance.CurrentIdolQuest);
        if (icon != null)
        {
            questIcon.SetSprite(icon);
        }
    }

    public tk2dSpriteData GetIcon(IdolQuestManager.IdolQuests quest)
    {
        switch (quest)
        {
            case IdolQuestManager.IdolQuests.GoldenRayIdol: return goldenRayIdolIcon;
            case IdolQuestManager.IdolQuests.BurrowerCrabIdol: return burrowerCrabIdolIcon;
            case IdolQuestManager.IdolQuests.MiniCrabIdol: return miniCrabIdolIcon;
            default: return null;
        }
    }

    private void ReceiveIdolQuestHandler(IdolQuestManager.IdolQuests quest)
    {
        Refresh();
        SetAlert(true);
    }

    private void MissionCompleteHandler()
    {
        SetAlert(true);
    }

    private void ClickHandler()
    {
        SetAlert(false);
    }

    private void SetAlert(bool value)
    {
        if (alertIcon != null)
        {
            alertIcon.SetActive(value);
        }
    }
}
