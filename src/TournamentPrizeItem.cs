/*
 * Fills a tournament prize row with the rank range it covers and the amount of each reward type.
 * Negative values mean unknown and are shown as "?". Each text is written only when its mesh is
 * assigned, so a row can show any subset of the rewards. The four amount methods share one layout:
 * the number in the highlight color, a switch back to white, then the localized reward name, on
 * one line or two depending on isAmountTwoLines.
 */
using UnityEngine;

public class TournamentPrizeItem : MonoBehaviour 
{
    private const string UNKNOWN_RANK = "?";

    public tk2dTextMesh rankText;

    public tk2dTextMesh trophyText;

    public tk2dTextMesh gemText;

    public tk2dTextMesh crystalText;

    public tk2dTextMesh skillPointText;

    public bool isAmountTwoLines;

    /// <summary>
    /// Argument slots: {0} amount string, {1} localized reward name, {2} highlight color code, {3}
    /// white color code; a space separates the number from the name.
    /// </summary>
    private const string AMOUNT_TEXT_FORMAT = "{2}{0}{3} {1}"; // Ex: 2000 Gem, 2000 Crystal, 2000 Trophies, <color=xxxxxx>2000 Gem</color>.

    /// <summary>
    /// Same argument slots, with a line break in place of the space.
    /// </summary>
    private const string AMOUNT_TEXT_FORMAT_TWOLINE = "{2}{0}{3}\n{1}"; // Ex: 2000 Gem, 2000 Crystal, 2000 Trophies, <color=xxxxxx>2000 Gem</color>. in two lines

    private const string RANK_STRING_FORMAT = "{0}-{1}"; // Ex: 1-99

    #region Updates

    /// <summary>
    /// A negative bound on either side gives "?". Equal bounds give one number, so (1, 1) shows 1,
    /// and (2, 10) shows 2-10.
    /// </summary>
    public void UpdateRankText(int lowerBound, int upperBound)
    {
        string rankString;

        if (lowerBound < 0 || upperBound < 0)
        {
            rankString = UNKNOWN_RANK;
        }
        else if (lowerBound == upperBound)
        {
            rankString = lowerBound.ToString();
        }
        else
        {
            rankString = string.Format(RANK_STRING_FORMAT, lowerBound.ToString(), upperBound.ToString());
            
        }

        // The rank string is built first and only used when rankText is assigned.
        if(rankText != null)
        {
            rankText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_rank", "Game"), rankString));
        }
    }

    

    public void UpdateTrophyText(int amount)
    {
        if (trophyText != null)
        {
            // UNKNOWN_RANK also serves as the marker for an unknown amount, so an amount of -1
            // shows as "?" with the trophy name after it.
            string amountString = amount < 0 ? UNKNOWN_RANK : amount.ToString();
            string amountTextFormat = isAmountTwoLines ? AMOUNT_TEXT_FORMAT_TWOLINE : AMOUNT_TEXT_FORMAT;

            trophyText.SetText(string.Format(amountTextFormat, 
                amountString,
                Evmevan.Language.Get("ui_text_trophies", "Game"),
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
        }
    }

    public void UpdateGemText(int amount)
    {
        if (gemText != null)
        {
            string amountString = amount < 0 ? UNKNOWN_RANK : amount.ToString();
            string amountTextFormat = isAmountTwoLines ? AMOUNT_TEXT_FORMAT_TWOLINE : AMOUNT_TEXT_FORMAT;

            gemText.SetText(string.Format(amountTextFormat,
                amountString,
                Evmevan.Language.Get("ui_text_gem", "Game"),
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
        }
    }

    public void UpdateCrystalText(int amount) {
        if (crystalText != null)
        {
            string amountString = amount < 0 ? UNKNOWN_RANK : amount.ToString();
            string amountTextFormat = isAmountTwoLines ? AMOUNT_TEXT_FORMAT_TWOLINE : AMOUNT_TEXT_FORMAT;

            crystalText.SetText(string.Format(amountTextFormat,
                amountString,
                Evmevan.Language.Get("ui_text_crystal", "Game"),
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
        }
    }

    public void UpdateSkillPointText(int amount) {
        if (skillPointText != null)
        {
            string amountString = amount < 0 ? UNKNOWN_RANK : amount.ToString();
            string amountTextFormat = isAmountTwoLines ? AMOUNT_TEXT_FORMAT_TWOLINE : AMOUNT_TEXT_FORMAT;

            skillPointText.SetText(string.Format(amountTextFormat,
                amountString,
                Evmevan.Language.Get("ui_text_skillpoint", "Game"),
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
        }
    }
    #endregion
}
