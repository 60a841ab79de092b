// Stand-in for the Parse client and the game's server (Parse): client configuration (no network; requests go to ParseServerStandIn).
namespace Parse
{
    public static class ParseClient
    {
        /// <summary>Where the client would connect; kept so callers can read it back.</summary>
        public struct Configuration
        {
            public string Server { get; set; }
            public string ApplicationId { get; set; }
            public string WindowsKey { get; set; }
        }

        public static Configuration CurrentConfiguration { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Initialize(Configuration configuration)
        {
            CurrentConfiguration = configuration;
            IsInitialized = true;
        }

        public static void Initialize(string applicationId, string dotnetKey)
        {
            Initialize(new Configuration { ApplicationId = applicationId, WindowsKey = dotnetKey });
        }
    }
}
