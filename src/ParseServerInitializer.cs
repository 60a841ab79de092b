/*
 * Configures the Parse client when the singleton initializes: it picks a settings entry by enum
 * index, copies that entry's id and key onto an added ParseInitializeBehaviour, then hands server,
 * id and key to ParseClient.Initialize.
 */
using Parse;
using UnityEngine;

public class ParseServerInitializer : MonoSingleton<ParseServerInitializer>
{
    #region Variables
    public ParseServerType serverType;
    public ParseServerSettings[] serverSettings;
    #endregion 

    #region Methods
    protected override void init() {
        // Base initialization runs before the client is configured.
        base.init();

        ParseServerSettings server = GetServerSetting();
        
        var parseBehaviour = gameObject.AddComponent<ParseInitializeBehaviour>();
        parseBehaviour.applicationID = server.applicationId;
        parseBehaviour.dotnetKey = server.dotNetKey;
        // dotNetKey doubles as the configuration's WindowsKey.
        ParseClient.Initialize(new ParseClient.Configuration() {
            Server = server.server,
            ApplicationId = server.applicationId,
            WindowsKey = server.dotNetKey
        });
    }

    public ParseServerSettings GetServerSetting() {
        // Enum order sets the index: Live is 3, so with only three entries the fallback picks
        // entry 0.
        int index = (int)serverType;
        if(!serverSettings.HasIndex(index))
            index = 0;

        return serverSettings[index];
    }
    #endregion

    #region Enums
    public enum ParseServerType {
        Parse,
        Development,
        Testing,
        Live,
        Xiaomi,
    }
    #endregion

    #region Structs
    [System.Serializable]
    public struct ParseServerSettings {
        public string name;
        public string server;
        public string applicationId;
        public string dotNetKey;
    }
    #endregion
}
