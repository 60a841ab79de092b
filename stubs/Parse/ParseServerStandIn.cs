// Stand-in for the Parse client and the game's server (Parse): the server itself - store, sessions, cloud-function registry, cipher and the hooks a host or test drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse
{
    /// <summary>
    /// The game's server, in memory. Requests complete at once (already-completed tasks), so a coroutine
    /// polling IsCompleted sees the answer on its next check, and ContinueWith/await run straight away.
    /// Hooks: <see cref="Reset"/>, <see cref="IsReachable"/>, <see cref="IsResponding"/>, <see cref="Clock"/>,
    /// <see cref="SetCipher"/>, <see cref="Define"/>, <see cref="LoadData"/>, <see cref="AddEvent"/>.
    /// Classes the game's cloud features keep here through ParseObject/ParseQuery: a cloud save is a row per user
    /// (e.g. "CloudSaves": user pointer, data text, saveVersion); coop players are "CoopPlayers" rows (user pointer,
    /// playerName, playerLevel, coopTier, helperData text), seeded with a few other players from server_data.json;
    /// battle results or thanks are rows the client saves (e.g. "CoopBattles", "CoopThanks"); the gifts sent to a
    /// player are "Gift" rows (player pointer, type, amount) that the game queries by player and creation date.
    /// </summary>
    public static partial class ParseServerStandIn
    {
        /// <summary>What a cloud function receives: the parameters as sent and the calling user (or null).</summary>
        public sealed class CloudRequest
        {
            internal Dictionary<string, object> wireParams;
            internal ParseRow userRow;
            public string FunctionName { get; internal set; }
        }

        static readonly Dictionary<string, Func<CloudRequest, object>> functions = new Dictionary<string, Func<CloudRequest, object>>();
        internal static readonly Dictionary<string, string> passwords = new Dictionary<string, string>(); // user id -> password
        internal static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();  // token -> user id
        static bool seeded;
        static Func<string, string> encrypt, decrypt;

        static ParseServerStandIn()
        {
            Reset();
        }

        /// <summary>False: every request faults with ParseException ConnectionFailed (the server is unreachable).</summary>
        public static bool IsReachable { get; set; }

        /// <summary>False: requests never complete (the server hangs), so callers reach their timeouts.</summary>
        public static bool IsResponding { get; set; }

        /// <summary>The server's clock (UTC); null means the machine's clock.</summary>
        public static Func<DateTime> Clock { get; set; }

        public static DateTime UtcNow => Clock != null ? DateTime.SpecifyKind(Clock(), DateTimeKind.Utc) : DateTime.UtcNow;

        /// <summary>The seed file read on the first request after a reset; null looks for stubs/Parse/server_data.json
        /// above the running program's folder.</summary>
        public static string DataFile { get; set; }

        /// <summary>
        /// Empties the server (rows, users, sessions, custom functions), signs the client out, makes the server
        /// reachable and responding, restores the machine clock and the default settings. The seed file is
        /// loaded again on the next request. The cipher and <see cref="DataFile"/> are kept.
        /// </summary>
        public static void Reset()
        {
            lock (ParseStore.Sync)
            {
                ParseStore.Clear();
                passwords.Clear();
                sessions.Clear();
                functions.Clear();
                RegisterBuiltInFunctions();
                ParseUser.ClearCurrentUser();
                IsReachable = true;
                IsResponding = true;
                Clock = null;
                MinGameVersionCode = 0;
                TournamentPeriod = TimeSpan.FromDays(1);
                TournamentJoinWindow = TimeSpan.FromHours(20);
                TournamentRoomSize = 50;
                seeded = false;
            }
        }

        /// <summary>Adds or replaces a cloud function; its return value is the answer (a thrown exception faults
        /// the call with ScriptFailed).</summary>
        public static void Define(string name, Func<CloudRequest, object> function)
        {
            lock (ParseStore.Sync) functions[name] = function;
        }

        /// <summary>
        /// The game's cipher for the "Enc" functions and the encrypted answers: <paramref name="encryptText"/>
        /// turns text into cipher text, <paramref name="decryptText"/> gives the text back or null when it cannot.
        /// When none is set, the game's own ISec (with SecureUtils' password) is looked up in the loaded assemblies.
        /// </summary>
        public static void SetCipher(Func<string, string> encryptText, Func<string, string> decryptText)
        {
            encrypt = encryptText;
            decrypt = decryptText;
        }

        /// <summary>Runs a request the way the server answers it: faulted when unreachable, pending when not
        /// responding, otherwise completed with the result or faulted with the ParseException it raised.</summary>
        internal static Task<T> Request<T>(Func<T> work)
        {
            if (!IsReachable)
                return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ConnectionFailed, "Unable to connect to the server."));
            if (!IsResponding)
                return new TaskCompletionSource<T>().Task;
            try
            {
                lock (ParseStore.Sync)
                {
                    EnsureSeeded();
                    return Task.FromResult(work());
                }
            }
            catch (ParseException e)
            {
                return Task.FromException<T>(e);
            }
            catch (Exception e)
            {
                return Task.FromException<T>(new ParseException(ParseException.ErrorCode.OtherCause, e.Message, e));
            }
        }

        internal static object RunFunction(string name, IDictionary<string, object> parameters, string sessionToken)
        {
            Func<CloudRequest, object> function;
            if (!functions.TryGetValue(name, out function))
                throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid function: \"" + name + "\"");
            var request = new CloudRequest
            {
                FunctionName = name,
                wireParams = (Dictionary<string, object>)ParseCodec.Encode(parameters ?? new Dictionary<string, object>()),
            };
            if (sessionToken != null)
            {
                request.userRow = SessionUser(sessionToken);
                if (request.userRow == null)
                    throw new ParseException(ParseException.ErrorCode.InvalidSessionToken, "Invalid session token.");
            }
            try
            {
                return function(request);
            }
            catch (ParseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ParseException(ParseException.ErrorCode.ScriptFailed, e.Message, e);
            }
        }

        internal static string NewSession(string userId)
        {
            string token = "r:" + Guid.NewGuid().ToString("N");
            sessions[token] = userId;
            return token;
        }

        internal static ParseRow SessionUser(string sessionToken)
        {
            string userId;
            return sessionToken != null && sessions.TryGetValue(sessionToken, out userId) ? ParseStore.Get(ParseUser.UserClassName, userId) : null;
        }

        #region Cipher

        static string EncryptText(string text)
        {
            ResolveCipher();
            return encrypt(text);
        }

        static string DecryptText(string cipherText)
        {
            ResolveCipher();
            return cipherText == null ? null : decrypt(cipherText);
        }

        static void ResolveCipher()
        {
            if (encrypt != null && decrypt != null)
                return;
            // The game ships its cipher as ISec, keyed with SecureUtils' password; the server shares both.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type utils = assembly.GetType("SecureUtils"), cipher = assembly.GetType("ISec");
                FieldInfo password = utils?.GetField("CIPHER_PASS", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                ConstructorInfo create = cipher?.GetConstructor(new[] { typeof(string) });
                MethodInfo encryptS = cipher?.GetMethod("EncryptS", new[] { typeof(string) });
                MethodInfo tryDecryptS = cipher?.GetMethod("TryDecryptS", new[] { typeof(string), typeof(string).MakeByRefType() });
                if (password == null || create == null || encryptS == null || tryDecryptS == null)
                    continue;
                string key = (string)(password.IsLiteral ? password.GetRawConstantValue() : password.GetValue(null));
                SetCipher(
                    text => (string)encryptS.Invoke(create.Invoke(new object[] { key }), new object[] { text }),
                    text =>
                    {
                        var args = new object[] { text, null };
                        return (bool)tryDecryptS.Invoke(create.Invoke(new object[] { key }), args) ? (string)args[1] : null;
                    });
                return;
            }
            throw new ParseException(ParseException.ErrorCode.ScriptFailed, "No cipher: call ParseServerStandIn.SetCipher or load the game's ISec.");
        }

        /// <summary>The parameters of an "Enc" function: the "values" entry decrypted and read as JSON.</summary>
        static Dictionary<string, object> DecryptParams(CloudRequest request)
        {
            object values;
            request.wireParams.TryGetValue("values", out values);
            string json = DecryptText(values as string);
            if (json == null)
                throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid parameters.");
            return (Dictionary<string, object>)ParseCodec.FromJson(JObject.Parse(json));
        }

        /// <summary>An answer as the game reads it: the JSON of a wire value, encrypted.</summary>
        static string EncryptAnswer(object wireValue) => EncryptText(ParseCodec.ToJson(ParseCodec.Encode(wireValue)).ToString(Formatting.None));

        #endregion

        #region Seed data

        static void EnsureSeeded()
        {
            if (seeded)
                return;
            seeded = true;
            string path = DataFile ?? FindDataFile();
            if (path != null && File.Exists(path))
                LoadData(File.ReadAllText(path));
        }

        static string FindDataFile()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "stubs", "Parse", "server_data.json");
                if (File.Exists(path))
                    return path;
            }
            return null;
        }

        /// <summary>
        /// Adds seed data (called before the first request, in place of the seed file): {"events": [...], "objects": {"ClassName": [{fields in Parse's JSON encoding}]}}.
        /// An event has "eventCode", "eventData" (text or object), optional "minVersionCode", and either
        /// "startDate"/"endDate" (ISO, UTC), "startInHours"/"endInHours" (from now), or "recurrence"
        /// ("daily", "weekly", "monthly") with optional "durationHours". A "_User" row's "password" becomes its password.
        /// </summary>
        public static void LoadData(string json)
        {
            lock (ParseStore.Sync)
            {
                seeded = true;
                JObject root = JObject.Parse(json);
                DateTime now = UtcNow;
                foreach (JObject spec in (root["events"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    var fields = new Dictionary<string, object>
                    {
                        ["eventCode"] = (string)spec["eventCode"],
                        ["eventData"] = spec["eventData"] == null ? "" : spec["eventData"].Type == JTokenType.String ? (string)spec["eventData"] : spec["eventData"].ToString(Formatting.None),
                    };
                    if (spec["minVersionCode"] != null) fields["minVersionCode"] = (long)spec["minVersionCode"];
                    if (spec["recurrence"] != null)
                    {
                        fields["recurrence"] = (string)spec["recurrence"];
                        if (spec["durationHours"] != null) fields["durationHours"] = (double)spec["durationHours"];
                    }
                    else
                    {
                        fields["startDate"] = spec["startInHours"] != null ? now.AddHours((double)spec["startInHours"]) : ParseCodec.FromJson(spec["startDate"]);
                        fields["endDate"] = spec["endInHours"] != null ? now.AddHours((double)spec["endInHours"]) : ParseCodec.FromJson(spec["endDate"]);
                    }
                    ParseStore.Insert(EventClass, fields, (string)spec["objectId"]);
                }
                foreach (JProperty table in (root["objects"] as JObject ?? new JObject()).Properties())
                {
                    foreach (JObject item in table.Value.OfType<JObject>())
                    {
                        var fields = (Dictionary<string, object>)ParseCodec.FromJson(item);
                        object id, password;
                        fields.TryGetValue("objectId", out id);
                        fields.Remove("objectId");
                        if (fields.TryGetValue("password", out password))
                            fields.Remove("password");
                        ParseRow row = ParseStore.Insert(table.Name, fields, id as string);
                        if (password is string text && table.Name == ParseUser.UserClassName)
                            passwords[row.ObjectId] = text;
                    }
                }
            }
        }

        /// <summary>Adds an event that runs from <paramref name="startUtc"/> to <paramref name="endUtc"/>; returns its id.</summary>
        public static string AddEvent(string eventCode, DateTime startUtc, DateTime endUtc, string eventData = "")
        {
            lock (ParseStore.Sync)
            {
                EnsureSeeded();
                return ParseStore.Insert(EventClass, new Dictionary<string, object>
                {
                    ["eventCode"] = eventCode,
                    ["startDate"] = startUtc,
                    ["endDate"] = endUtc,
                    ["eventData"] = eventData ?? "",
                }).ObjectId;
            }
        }

        #endregion
    }
}
