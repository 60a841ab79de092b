/// <summary>
/// Sheet names of the localization table, passed as Language.Get's sheet.
/// </summary>
public static class GameMessageCategory
{
    public const string Game = "Game";
}
