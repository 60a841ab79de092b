/// <summary>
/// A part of the game that SaveGameSystem saves under its key: its data as a string, and that
/// string fed back on load with the version it was saved with.
/// </summary>
public interface ISaveGameDataHandler
{
    string GetSaveGameData();

    void LoadSaveGameData(int versionNumber, string dataString);
}
