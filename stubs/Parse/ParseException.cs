// Stand-in for the Parse client and the game's server (Parse): the error a failed request faults its task with.
using System;

namespace Parse
{
    /// <summary>Faults a task (inside its AggregateException) when a request fails.</summary>
    public class ParseException : Exception
    {
        /// <summary>Parse's error numbers, for the errors this stand-in can raise.</summary>
        public enum ErrorCode
        {
            OtherCause = -1,
            InternalServerError = 1,
            ConnectionFailed = 100,
            ObjectNotFound = 101,
            InvalidQuery = 102,
            MissingObjectId = 104,
            IncorrectType = 111,
            Timeout = 124,
            ScriptFailed = 141,
            UsernameMissing = 200,
            PasswordMissing = 201,
            UsernameTaken = 202,
            SessionMissing = 206,
            InvalidSessionToken = 209,
        }

        public ErrorCode Code { get; private set; }

        public ParseException(ErrorCode code, string message, Exception innerException = null)
            : base(message, innerException)
        {
            Code = code;
        }
    }
}
