// Stand-in for the Parse client and the game's server (Parse): ParseUser, accounts and sessions on the in-memory server.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseUser : ParseObject
    {
        internal const string UserClassName = "_User";
        string password;
        bool isSigningUp;

        public ParseUser() : base(UserClassName) { }

        /// <summary>The signed-in user of this client, or null.</summary>
        public static ParseUser CurrentUser { get; private set; }

        public string Username
        {
            get { string value; return TryGetValue("username", out value) ? value : null; }
            set { this["username"] = value; }
        }

        /// <summary>Sent on sign-up only; never stored in the object's fields.</summary>
        public string Password
        {
            set { password = value; }
        }

        public string SessionToken { get; private set; }

        /// <summary>Creates the account (username and password required, username unique) and signs it in.</summary>
        public Task SignUpAsync() => ParseServerStandIn.Request(() =>
        {
            if (string.IsNullOrEmpty(Username))
                throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name.");
            if (string.IsNullOrEmpty(password))
                throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password.");
            if (ObjectId != null)
                throw new InvalidOperationException("Cannot sign up a user that already exists.");
            isSigningUp = true;
            try { Save(); }
            finally { isSigningUp = false; }
            ParseServerStandIn.passwords[ObjectId] = password;
            password = null;
            BecomeCurrent(ParseServerStandIn.NewSession(ObjectId));
            return true;
        });

        internal override void OnSaving()
        {
            if (ObjectId == null && !isSigningUp)
                throw new InvalidOperationException("A new ParseUser must be created with SignUpAsync.");
            if (operations.ContainsKey("username") && ParseStore.All(UserClassName).Any(row =>
                    row.ObjectId != ObjectId && Equals(row.GetField("username"), operations["username"])))
                throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
        }

        public static Task<ParseUser> LogInAsync(string username, string password) => ParseServerStandIn.Request(() =>
        {
            ParseRow row = ParseStore.All(UserClassName).FirstOrDefault(r => Equals(r.GetField("username"), username));
            string stored;
            if (row == null || !ParseServerStandIn.passwords.TryGetValue(row.ObjectId, out stored) || stored != password)
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password.");
            var user = (ParseUser)FromRow(row, null, null);
            user.BecomeCurrent(ParseServerStandIn.NewSession(row.ObjectId));
            return user;
        });

        /// <summary>Signs in the user that owns <paramref name="sessionToken"/>.</summary>
        public static Task<ParseUser> BecomeAsync(string sessionToken) => ParseServerStandIn.Request(() =>
        {
            ParseRow row = ParseServerStandIn.SessionUser(sessionToken);
            if (row == null)
                throw new ParseException(ParseException.ErrorCode.InvalidSessionToken, "Invalid session token.");
            var user = (ParseUser)FromRow(row, null, null);
            user.BecomeCurrent(sessionToken);
            return user;
        });

        /// <summary>Signs out locally and ends the session on the server (when it can be reached).</summary>
        public static void LogOut()
        {
            if (CurrentUser != null && CurrentUser.SessionToken != null)
                lock (ParseStore.Sync) ParseServerStandIn.sessions.Remove(CurrentUser.SessionToken);
            CurrentUser = null;
        }

        public static Task LogOutAsync()
        {
            LogOut();
            return Task.CompletedTask;
        }

        void BecomeCurrent(string sessionToken)
        {
            SessionToken = sessionToken;
            CurrentUser = this;
        }

        internal static void ClearCurrentUser() => CurrentUser = null;
    }
}
