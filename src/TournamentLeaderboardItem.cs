/*
 * Fills one tournament leaderboard row from a ranking record: rank, player name, progress,
 * trophies and row colors. UpdateItem does not set the level; UpdateLevelText has to be called
 * separately. The level and trophy texts are skipped when their meshes are unassigned, while rank,
 * name, progress and both sprites must be set.
 */
using UnityEngine;

public class TournamentLeaderboardItem : MonoBehaviour 
{
    /// <summary>
    /// Rank 3 shows as "3.".
    /// </summary>
    private const string RANK_TEXT_FORMAT = "{0}.";

    private const string PROGRESS_TEXT_FORMAT = "{0}m";

    public tk2dTextMesh rankText;

    public tk2dTextMesh levelText;

    public tk2dTextMesh trophyText;

    public tk2dTextMesh progressText;

    public tk2dBaseSprite backgroundSprite;

    public tk2dBaseSprite progressFrameSprite;

    public UnityEngine.UI.Text nameUiText;

    #region Updates

    public void UpdateItem(TournamentManager.TournamentRankingData rankingData)
    {
        UpdateRankText(rankingData.rank);

        // Only the player's own row gets the localized "left" format around the name, and only
        // when the manager reports the player has left; every other row shows the name plain.
        if(MonoSingleton<TournamentManager>.Instance.CurrentPlayerStatus == TournamentManager.PlayerStatus.Left && rankingData.isSamePlayer)
        {
            UpdateNameText(string.Format(Evmevan.Language.Get("ui_popup_tournament_textformat_playerleft", "Game"), rankingData.playerName));
        }
        else
        {
            UpdateNameText(rankingData.playerName);
        }


        UpdateProgressText(rankingData.progress);

        // isSamePlayer picks the highlighted background and progress-frame colors for the player's
        // own row.
        UpdateColor(rankingData.isSamePlayer);
        UpdateTrophyText(rankingData.trophies);
    }

    public void UpdateRankText(int rank)
    {
        rankText.SetText(string.Format(RANK_TEXT_FORMAT, rank.ToString()));
    }

    public void UpdateNameText(string name)
    {
        nameUiText.text = name;
    }

    public void UpdateLevelText(int level)
    {
        if(levelText != null)
        {
            // The level is passed as the format argument of the localized rank text.
            levelText.SetLanguageFormatText("ui_textformat_prestigerank", "Game", level);
        }
    }

    public void UpdateTrophyText(int trophies)
    {

        if (trophyText != null)
        {
            trophyText.SetText(trophies.ToString());
        }
    }

    public void UpdateProgressText(int progress)
    {
        // Progress is turned into a string and placed into the localized meter format.
        progressText.SetLanguageFormatText("ui_textformat_meter", "Game", progress.ToString());
    }

    public void UpdateColor(bool isPlayer)
    {
        if(isPlayer)
        {
            backgroundSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiCurrentTournamentLeaderboardItemBackgroundColor;
            progressFrameSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiCurrentTournamentLeaderboardItemProgressColor;
        }
        else
        {
            backgroundSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiTournamentLeaderboardItemBackgroundColor;
            progressFrameSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiTournamentLeaderboardItemProgressColor;
        }
    }
    #endregion
}
