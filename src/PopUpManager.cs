using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the game's pop-ups by type and keeps the stack of open ones. A pop-up joins the stack
/// when it is shown (through here or by itself) and leaves it when hidden. Showing a pop-up that
/// minimizes what is below sends a minimizable top pop-up to the back; when the pop-up above it
/// closes, it is brought to the front again. The back key cancels the top of the stack
/// (UIManager uses StackCount and PeekStack).
/// </summary>
public class PopUpManager : MonoSingleton<PopUpManager>
{
    public enum PopUpType
    {
        MENU,
        GENERAL_MESSAGE,
        AUTOSIZE_MESSAGE,
        ERROR,
        ERROR_CODE,
        INTERNET_REQUIRED,
        NOT_ENOUGH_GEM,
        CHANGE_ACCOUNT,
        WELCOME,
        COMPENSATION,
        GIFT,
        ENTRY_GIFT,
        RATE_APP,
        OFFLINE_GOLD,
        PRESTIGE,
        ARTIFACT_DETAILS,
        AUTO_CREATURE_DETAILS,
        PLAYER_CREATURE_DETAILS,
        SPECIAL_CREATURE_DETAILS,
        CUSTOM_CREATURE_DETAILS,
        CUSTOM_CREATURE_UNLOCKED,
        POWERUP_DETAILS,
        BUY_SKIN,
        DAILY_DUNGEON,
        DAILY_DUNGEON_REWARD,
        FAIRY_AD,
        MONSTER_GOLD_BOOST,
        MONSTER_GOLD_ABYSS_BOOST,
        TOURNAMENT,
        TOURNAMENT_INTERNET_REQUIRED,
        TOURNAMENT_CLAIM_OLD,
        COOP_MAIN,
        IDOLQUEST,
        ANCIENT_SCARAB_POPUP,
        FACTION,
        FACTION_SELECT,
        FACTION_END,
        EVENTNOTICE,
        MILESTONEEVENT,
        EVENTINSTANTCHEST,
        DYNAMIC_REWARD,
        UNLOCKAT,
        EVMEVAN_CRAB_LIMITED_OFFER,
        EVMEVAN_CRAB_LIMITED_OFFER_PROMO,
        PEARL_VALUE_PACK_LIMITED_OFFER,
        GARNET_GEMS_PACK_LIMITED_OFFER,
        GEMS_PACK_LIMITED_OFFER,
        SUPER_BUNDLE_OFFER,
        VIP_PACK_OFFER,
        VIP_PACK_OFFER_PROMO,
        VIP_PACK_CLAIM,
        VALUEPACK_GENE1,
        VALUEPACK_GENE2,
        VALUEPACK_GENE3,
        VALUEPACK_CONCH1,
        VALUEPACK_CONCH2,
        VALUEPACK_CONCH3,
        VALUEPACK_LEGENDARY,
        VALUEPACK_BURROW,
        VALUEPACK_GEM,
        VALUEPACK_BEGINNER,
        VALUEPACK_GOLDENRAY,
        FAIRY_OFFER,
        FAIRY_BUNDLE_OFFER,
    }

    [Serializable]
    public class PopUpEntry
    {
        public PopUpType type;
        public PopUp popUp;
    }

    /// <summary>The pop-ups of the scene with their types.</summary>
    public PopUpEntry[] popUps;

    private readonly Dictionary<PopUpType, PopUp> popUpsByType = new Dictionary<PopUpType, PopUp>();
    private readonly HashSet<PopUp> watchedPopUps = new HashSet<PopUp>();
    /// <summary>Open pop-ups, the last one on top.</summary>
    private readonly List<PopUp> stack = new List<PopUp>();
    /// <summary>Pop-ups this manager sent to the back, to bring to the front again.</summary>
    private readonly HashSet<PopUp> sentToBack = new HashSet<PopUp>();

    public int StackCount
    {
        get
        {
            RemoveDestroyed();
            return stack.Count;
        }
    }

    protected override void init()
    {
        base.init();

        if (popUps != null)
        {
            foreach (var entry in popUps)
            {
                if (entry != null && entry.popUp != null)
                {
                    RegisterPopUp(entry.type, entry.popUp);
                }
            }
        }
    }

    /// <summary>
    /// Makes a pop-up reachable by its type (a later one replaces an earlier one of that type) and
    /// follows its show and hide events to keep the stack.
    /// </summary>
    public void RegisterPopUp(PopUpType type, PopUp popUp)
    {
        if (popUp == null)
        {
            return;
        }

        popUpsByType[type] = popUp;
        if (watchedPopUps.Add(popUp))
        {
            popUp.OnPopUpShown += PopUpShownHandler;
            popUp.OnPopUpHidden += PopUpHiddenHandler;
        }
    }

    /// <summary>The pop-up of that type, or null when the scene has none.</summary>
    public PopUp GetPopUp(PopUpType type)
    {
        PopUp popUp;
        if (popUpsByType.TryGetValue(type, out popUp) && popUp != null)
        {
            return popUp;
        }
        return null;
    }

    /// <summary>
    /// Shows the pop-up of that type on top of the stack and returns it (null when none is
    /// registered). With useEffect it opens through its own opening effect.
    /// </summary>
    public PopUp ShowPopUp(PopUpType type, bool isSilent = false, bool useEffect = false)
    {
        PopUp popUp = GetPopUp(type);
        if (popUp == null)
        {
            Debug.LogWarning("PopUpManager: no pop-up registered for " + type);
            return null;
        }

        PushOnStack(popUp);

        if (useEffect)
        {
            popUp.ShowPopUpWithEffect(isSilent);
        }
        else
        {
            popUp.ShowPopUp(isSilent);
        }
        return popUp;
    }

    public void HidePopUp(PopUpType type, bool isSilent = false)
    {
        PopUp popUp = GetPopUp(type);
        if (popUp != null)
        {
            popUp.HidePopUp(isSilent);
        }
    }

    /// <summary>The open pop-up on top, or null when none is open.</summary>
    public PopUp PeekStack()
    {
        RemoveDestroyed();
        return stack.Count > 0 ? stack[stack.Count - 1] : null;
    }

    private void PopUpShownHandler(PopUp popUp)
    {
        // Pop-ups shown through ShowPopUp are already on the stack; an effect opening reports
        // shown only when its tween ends and must not jump above what opened meanwhile.
        if (!stack.Contains(popUp))
        {
            PushOnStack(popUp);
        }
    }

    private void PopUpHiddenHandler(PopUp popUp)
    {
        sentToBack.Remove(popUp);
        int index = stack.IndexOf(popUp);
        if (index < 0)
        {
            return;
        }

        bool wasOnTop = index == stack.Count - 1;
        stack.RemoveAt(index);
        RemoveDestroyed();

        if (wasOnTop && stack.Count > 0)
        {
            PopUp top = stack[stack.Count - 1];
            if (sentToBack.Remove(top))
            {
                top.BringToFront();
            }
        }
    }

    private void PushOnStack(PopUp popUp)
    {
        RemoveDestroyed();
        stack.Remove(popUp);
        sentToBack.Remove(popUp);

        if (stack.Count > 0 && popUp.willMinimizeBelow)
        {
            PopUp below = stack[stack.Count - 1];
            if (below.canMinimize && !sentToBack.Contains(below))
            {
                sentToBack.Add(below);
                below.SendToBack();
            }
        }
        stack.Add(popUp);
    }

    private void RemoveDestroyed()
    {
        stack.RemoveAll(p => p == null);
        sentToBack.RemoveWhere(p => p == null);
    }
}
