/// <summary>
/// Short names of the localization sheets, passed as Language.Get's sheet.
/// </summary>
public static class LANG
{
    public const string GAME = GameMessageCategory.Game;
}
