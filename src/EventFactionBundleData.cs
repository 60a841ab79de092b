/// <summary>
/// Names of the two sides of the faction event and their bundles. The player's chosen side is
/// kept as the name of its Faction value (PlayerSystem.EventFaction); Red is the first side.
/// </summary>
public class EventFactionBundleData
{
    public enum Faction
    {
        Red,
        Blue,
    }
}
