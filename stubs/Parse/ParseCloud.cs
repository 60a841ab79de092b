// Stand-in for the Parse client and the game's server (Parse): ParseCloud, calls to the cloud functions of ParseServerStandIn.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParseCloud
    {
        /// <summary>Runs cloud function <paramref name="name"/> on the server stand-in as the current user;
        /// the answer is converted to <typeparamref name="T"/> like the real client does
        /// (an unknown function or a failing one faults with ScriptFailed).</summary>
        public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
        {
            string sessionToken = ParseUser.CurrentUser != null ? ParseUser.CurrentUser.SessionToken : null;
            return ParseServerStandIn.Request(() =>
                (T)ParseCodec.ConvertTo(ParseCodec.ToClient(ParseCodec.Encode(ParseServerStandIn.RunFunction(name, parameters, sessionToken))), typeof(T)));
        }
    }
}
