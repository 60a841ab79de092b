// Stand-in for the Parse client and the game's server (Parse): the scene component that sets up the client from its application id and key.
using UnityEngine;

namespace Parse
{
    public class ParseInitializeBehaviour : MonoBehaviour
    {
        public string applicationID;
        public string dotnetKey;

        // Runs after the scene (or the code that added it) has filled the fields in; an explicit
        // ParseClient.Initialize made before then wins.
        void Start()
        {
            if (!ParseClient.IsInitialized)
                ParseClient.Initialize(applicationID, dotnetKey);
        }
    }
}
