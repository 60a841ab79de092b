/// <summary>
/// The game's one-shot sound effects. NULL means "no sound" (a button with clickAudio = NULL is
/// silent). Values are stored by number in scenes, so new entries go at the end.
/// </summary>
public enum Audio
{
    NULL = 0,
    BUTTON_CLICK_SUCCESS,
    BUTTON_CLICK_FAIL,
    POPUP_SHOW,
    POPUP_HIDE,
    MENU_SLIDE,
    MONSTER_ATTACK,
    PICKUP_GEM,
    ICE_BREAK,
    ARTIFACT_BOUGHT,
    COLLECT_ACHIEVEMENT,
    CHEST_SHAKE,
    CHEST_ITEM,
    CHEST_BURST,
    GEM_REROLL,
    GOLDEN_LEECH_EXPLODE,
    REPTILE_UNLOCK,
    DAILY_DUNGEON_SUCCESS,
    SKILLTREE_SELECT,
    SKILLTREE_LEARN,
    TALENT_SELECT,
    TALENT_LEARNED,
    TALENT_RESET,
    COLOSSAL_CRAB_ACTIVATE,
    COLOSSAL_CRAB_CHILD_SPAWN,
    COLOSSAL_CRAB_COMMANDER,
    COLOSSAL_CRAB_GUARDIAN,
    EASTER_SPECIAL_BURST,
    EASTER_SPECIAL_FLY,
    CNY_SPECIAL_FIREWORK,
}
