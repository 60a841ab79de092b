using UnityEngine;

/// <summary>
/// The colours the UI shares: highlighted numbers and names in texts, the crab family colours,
/// skill tree states and tournament leaderboard rows. Set in the scene; the defaults below are
/// used when none is set.
/// </summary>
public class ColorSettingManager : MonoSingleton<ColorSettingManager>
{
    /// <summary>
    /// The colour theme an artifact set is drawn with.
    /// </summary>
    public enum UIArtifactColor
    {
        Default,
        Red,
        Green,
        Blue,
        Purple,
        Gold,
    }

    [Header("Text")]
    public Color uiStatHighlightColor = new Color(1f, 0.85f, 0.2f, 1f);
    public Color uiStatHighlightColor2 = new Color(0.4f, 0.9f, 1f, 1f);
    public Color uiNameColor = new Color(1f, 0.6f, 0.2f, 1f);
    public Color uiOfferHighlightColor = new Color(1f, 0.4f, 0.6f, 1f);
    public Color uiQueenDPSToDmgColor = new Color(1f, 0.45f, 0.35f, 1f);

    [Header("Crab families")]
    public Color uiTextCrabFamily1Color = new Color(0.7f, 0.5f, 1f, 1f);
    public Color uiTextCrabFamily2Color = new Color(0.4f, 0.9f, 0.4f, 1f);
    public Color uiTextCrabFamily3Color = new Color(1f, 0.35f, 0.35f, 1f);

    [Header("Skill tree")]
    public Color uiSkillTreeCanLearnColor = new Color(1f, 1f, 1f, 1f);
    public Color uiSkillTreeCannotLearnColor = new Color(0.45f, 0.45f, 0.45f, 1f);
    public Color uiSkillTreeHasLearnedColor = new Color(1f, 0.85f, 0.2f, 1f);

    [Header("Tournament leaderboard")]
    public Color uiTournamentLeaderboardItemBackgroundColor = new Color(0.16f, 0.22f, 0.35f, 1f);
    public Color uiTournamentLeaderboardItemProgressColor = new Color(0.25f, 0.33f, 0.5f, 1f);
    public Color uiCurrentTournamentLeaderboardItemBackgroundColor = new Color(0.55f, 0.4f, 0.1f, 1f);
    public Color uiCurrentTournamentLeaderboardItemProgressColor = new Color(0.75f, 0.55f, 0.15f, 1f);

    /// <summary>
    /// The text colour of a crab family: Krill, Crab and Lobster are families 1, 2 and 3; any
    /// other family is shown in white.
    /// </summary>
    public Color GetUiTextCrabFamilyColor(Creature.Family family)
    {
        switch (family)
        {
            case Creature.Family.Krill:
                return uiTextCrabFamily1Color;
            case Creature.Family.Crab:
                return uiTextCrabFamily2Color;
            case Creature.Family.Lobster:
                return uiTextCrabFamily3Color;
            default:
                return Color.white;
        }
    }
}
