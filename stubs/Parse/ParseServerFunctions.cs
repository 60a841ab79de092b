// Stand-in for the Parse client and the game's server (Parse): the cloud functions the game calls (clock, events, factions, tournaments), computed from the store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse
{
    public static partial class ParseServerStandIn
    {
        const string EventClass = "Events";
        const string FactionClass = "EventFaction";
        const string FactionPlayerClass = "EventFactionPlayers";
        const string RoomClass = "TournamentRooms";
        const string RoomPlayerClass = "TournamentRoomPlayers";

        // Status codes the game casts straight to its ServerResult enums.
        const long StatusServerError = 0, StatusSuccess = 1, StatusFailed = 2, StatusNotAvailable = 401, StatusVersionMismatch = 402;

        /// <summary>A player's tournament lasts this long from joining (the game assumes 24 hours).</summary>
        static readonly TimeSpan TournamentPlayTime = TimeSpan.FromHours(24);
        static readonly DateTime Epoch = new DateTime(2000, 1, 3, 0, 0, 0, DateTimeKind.Utc); // a Monday

        /// <summary>Joins from game versions below this are refused with VERSION_MISMATCH (402).</summary>
        public static int MinGameVersionCode { get; set; }
        /// <summary>A tournament starts every period (from a Monday 00:00 UTC)...</summary>
        public static TimeSpan TournamentPeriod { get; set; }
        /// <summary>...and can be joined during this window from its start.</summary>
        public static TimeSpan TournamentJoinWindow { get; set; }
        /// <summary>Players per tournament room; a full room makes the next joiner open a new one.</summary>
        public static int TournamentRoomSize { get; set; }

        static void RegisterBuiltInFunctions()
        {
            functions["getServerUtcDateTime"] = r => UtcNow.ToString("o");
            functions["getActiveEvents2"] = r => EncryptAnswer(FindEvents(r, future: false));
            functions["getFutureEvents"] = r => EncryptAnswer(FindEvents(r, future: true));
            functions["initializeFaction"] = InitializeFaction;
            functions["updateFactionPlayer"] = UpdateFactionPlayer;
            functions["getTournamentTime2"] = GetTournamentTime;
            functions["joinTournamentEnc2"] = JoinTournament;
            functions["updateTournamentRoomPlayerEnc"] = UpdateTournamentRoomPlayer;
            functions["getTournamentEndTimeForNotification"] = GetTournamentEndTimeForNotification;
        }

        static T Param<T>(Dictionary<string, object> parameters, string key, T fallback = default(T))
        {
            object value;
            return parameters.TryGetValue(key, out value) && value != null ? (T)ParseCodec.ConvertTo(value, typeof(T)) : fallback;
        }

        static ParseRow RequireUser(CloudRequest request)
        {
            if (request.userRow == null)
                throw new ParseException(ParseException.ErrorCode.SessionMissing, "A signed-in user is required.");
            return request.userRow;
        }

        #region Events

        /// <summary>The start and end of an event row now (or of its next run when <paramref name="next"/>);
        /// a recurring event gets a new id each run.</summary>
        static bool EventWindow(ParseRow row, DateTime now, bool next, out DateTime start, out DateTime end, out string id)
        {
            id = row.ObjectId;
            string recurrence = row.GetField("recurrence") as string;
            if (recurrence == null)
            {
                start = row.GetField("startDate") as DateTime? ?? DateTime.MaxValue;
                end = row.GetField("endDate") as DateTime? ?? DateTime.MinValue;
                return true;
            }
            Func<DateTime, DateTime> after;
            switch (recurrence)
            {
                case "daily": start = now.Date; after = d => d.AddDays(1); break;
                case "weekly": start = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7)); after = d => d.AddDays(7); break;
                case "monthly": start = new DateTime(now.Year, now.Month, 1); after = d => d.AddMonths(1); break;
                default: end = start = DateTime.MinValue; return false;
            }
            start = DateTime.SpecifyKind(next ? after(start) : start, DateTimeKind.Utc);
            object hours = row.GetField("durationHours");
            end = hours != null ? start.AddHours(Convert.ToDouble(hours)) : after(start);
            id = row.ObjectId + "_" + start.ToString("yyyyMMdd");
            return true;
        }

        /// <summary>Events running now (future: starting later) for the sender's game version, in the shape the
        /// game reads: objectId, eventCode, startDate/endDate as Parse dates, eventData as text.</summary>
        static List<object> FindEvents(CloudRequest request, bool future)
        {
            DateTime now = UtcNow;
            long version = Param<long>(request.wireParams, "gameVersionCode", long.MaxValue);
            var result = new List<object>();
            foreach (ParseRow row in ParseStore.All(EventClass).OrderBy(r => r.CreatedAt))
            {
                object minVersion = row.GetField("minVersionCode");
                if (minVersion != null && Convert.ToInt64(minVersion) > version)
                    continue;
                DateTime start, end;
                string id;
                if (!EventWindow(row, now, false, out start, out end, out id))
                    continue;
                bool running = start <= now && now <= end;
                if (future && !running && start <= now)
                    EventWindow(row, now, true, out start, out end, out id);
                if (future ? start > now : running)
                    result.Add(new Dictionary<string, object>
                    {
                        ["objectId"] = id,
                        ["eventCode"] = row.GetField("eventCode"),
                        ["startDate"] = start,
                        ["endDate"] = end,
                        ["eventData"] = row.GetField("eventData") ?? "",
                    });
            }
            return result;
        }

        static bool IsEventRunning(string eventCode)
        {
            var request = new CloudRequest { wireParams = new Dictionary<string, object>() };
            return FindEvents(request, false).Cast<Dictionary<string, object>>().Any(e => Equals(e["eventCode"], eventCode));
        }

        #endregion

        #region Factions

        /// <summary>Puts the user in a faction of an event (moving them if they were in another); answers the
        /// encrypted {"statusCode"}.</summary>
        static object InitializeFaction(CloudRequest request)
        {
            ParseRow user = RequireUser(request);
            string eventId = Param<string>(request.wireParams, "eventId");
            string factionName = Param<string>(request.wireParams, "factionName");
            if (string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(factionName))
                return EncryptAnswer(new Dictionary<string, object> { ["statusCode"] = StatusFailed });
            if (!IsEventRunning(eventId))
                return EncryptAnswer(new Dictionary<string, object> { ["statusCode"] = StatusNotAvailable });

            ParseRow faction = ParseStore.All(FactionClass).FirstOrDefault(r => Equals(r.GetField("eventId"), eventId) && Equals(r.GetField("factionName"), factionName))
                ?? ParseStore.Insert(FactionClass, new Dictionary<string, object> { ["eventId"] = eventId, ["factionName"] = factionName, ["totalCount"] = 0L, ["totalPlayers"] = 0L });
            ParseRow member = FindFactionPlayer(eventId, user);
            if (member == null)
                member = ParseStore.Insert(FactionPlayerClass, new Dictionary<string, object> { ["eventId"] = eventId, ["player"] = user.ToPointer(), ["totalCount"] = 0L });
            else
            {
                ParseRow old = ParseStore.Get(member.GetField("faction") as ParsePointer);
                if (old == faction)
                    return EncryptAnswer(new Dictionary<string, object> { ["statusCode"] = StatusSuccess });
                if (old != null)
                {
                    AddTo(old, "totalPlayers", -1);
                    AddTo(old, "totalCount", -Convert.ToInt64(member.GetField("totalCount") ?? 0L));
                }
            }
            member.Fields["faction"] = faction.ToPointer();
            member.UpdatedAt = UtcNow;
            AddTo(faction, "totalPlayers", 1);
            AddTo(faction, "totalCount", Convert.ToInt64(member.GetField("totalCount") ?? 0L));
            return EncryptAnswer(new Dictionary<string, object> { ["statusCode"] = StatusSuccess });
        }

        /// <summary>Records the user's event progress (encrypted {eventId, totalCount}); the faction's total grows by
        /// the difference. Answers the encrypted {"statusCode"}: SERVER_ERROR (0) when the user has no faction yet.</summary>
        static object UpdateFactionPlayer(CloudRequest request)
        {
            ParseRow user = RequireUser(request);
            Dictionary<string, object> values = DecryptParams(request);
            string eventId = Param<string>(values, "eventId");
            long totalCount = Param<long>(values, "totalCount");
            long status;
            ParseRow member = FindFactionPlayer(eventId, user);
            ParseRow faction = member == null ? null : ParseStore.Get(member.GetField("faction") as ParsePointer);
            if (!IsEventRunning(eventId))
                status = StatusNotAvailable;
            else if (faction == null)
                status = StatusServerError;
            else
            {
                long previous = Convert.ToInt64(member.GetField("totalCount") ?? 0L);
                if (totalCount > previous)
                {
                    member.Fields["totalCount"] = totalCount;
                    member.UpdatedAt = UtcNow;
                    AddTo(faction, "totalCount", totalCount - previous);
                }
                status = StatusSuccess;
            }
            return EncryptAnswer(new Dictionary<string, object> { ["statusCode"] = status });
        }

        static ParseRow FindFactionPlayer(string eventId, ParseRow user) =>
            ParseStore.All(FactionPlayerClass).FirstOrDefault(r => Equals(r.GetField("eventId"), eventId) && user.ToPointer().Equals(r.GetField("player")));

        static void AddTo(ParseRow row, string key, long amount)
        {
            row.Fields[key] = Convert.ToInt64(row.GetField(key) ?? 0L) + amount;
            row.UpdatedAt = UtcNow;
        }

        #endregion

        #region Tournaments

        /// <summary>The tournament that can be joined now, or else the next one: its start and the end of its
        /// join window.</summary>
        static void TournamentWindow(DateTime now, out DateTime start, out DateTime joinEnd)
        {
            long periods = (now - Epoch).Ticks / TournamentPeriod.Ticks;
            start = Epoch.AddTicks(periods * TournamentPeriod.Ticks);
            joinEnd = start + TournamentJoinWindow;
            if (now > joinEnd)
            {
                start += TournamentPeriod;
                joinEnd += TournamentPeriod;
            }
        }

        /// <summary>Encrypted {statusCode, tournamentJoinStartTimeInSeconds, tournamentJoinEndTimeInSeconds},
        /// seconds from now (the start is negative while the window is open).</summary>
        static object GetTournamentTime(CloudRequest request)
        {
            DateTime now = UtcNow, start, joinEnd;
            TournamentWindow(now, out start, out joinEnd);
            return EncryptAnswer(new Dictionary<string, object>
            {
                ["statusCode"] = StatusSuccess,
                ["tournamentJoinStartTimeInSeconds"] = (start - now).TotalSeconds,
                ["tournamentJoinEndTimeInSeconds"] = (joinEnd - now).TotalSeconds,
            });
        }

        /// <summary>
        /// Joins the user to a room of the open tournament (encrypted {prestigeLevel, playerName, startingProgress,
        /// cheatAttempts, platform, currency, keyhash, gameVersionCode, trophies}). A player already in this
        /// tournament gets their room again; one with cheat attempts joins as a ghost that only they can see.
        /// Answers encrypted {statusCode, tournamentRoomId}.
        /// </summary>
        static object JoinTournament(CloudRequest request)
        {
            Dictionary<string, object> values = DecryptParams(request);
            if (request.userRow == null)
                return EncryptAnswer(new Dictionary<string, object> { ["statusCode"] = StatusFailed });
            if (Param<long>(values, "gameVersionCode") < MinGameVersionCode)
                return EncryptAnswer(new Dictionary<string, object> { ["statusCode"] = StatusVersionMismatch });
            DateTime now = UtcNow, start, joinEnd;
            TournamentWindow(now, out start, out joinEnd);
            if (now < start)
                return EncryptAnswer(new Dictionary<string, object> { ["statusCode"] = StatusNotAvailable });

            ParsePointer user = request.userRow.ToPointer();
            string platform = Param<string>(values, "platform", "");
            List<ParseRow> rooms = ParseStore.All(RoomClass)
                .Where(r => Equals(r.GetField("tournamentDate"), start) && Equals(r.GetField("platform"), platform))
                .OrderBy(r => r.CreatedAt).ToList();
            ParseRow joined = ParseStore.All(RoomPlayerClass).FirstOrDefault(p => user.Equals(p.GetField("user")) &&
                rooms.Any(r => r.ToPointer().Equals(p.GetField("tournamentRoom"))));
            if (joined != null)
                return EncryptAnswer(new Dictionary<string, object> { ["statusCode"] = StatusSuccess, ["tournamentRoomId"] = ((ParsePointer)joined.GetField("tournamentRoom")).ObjectId });

            ParseRow room = rooms.FirstOrDefault(r => Convert.ToInt64(r.GetField("playerCount") ?? 0L) < TournamentRoomSize)
                ?? ParseStore.Insert(RoomClass, new Dictionary<string, object>
                {
                    ["tournamentDate"] = start,
                    ["tournamentEndTime"] = joinEnd + TournamentPlayTime,
                    ["platform"] = platform,
                    ["playerCount"] = 0L,
                    ["maxPlayers"] = (long)TournamentRoomSize,
                });
            AddTo(room, "playerCount", 1);
            long startingProgress = Param<long>(values, "startingProgress");
            ParseStore.Insert(RoomPlayerClass, new Dictionary<string, object>
            {
                ["tournamentRoom"] = room.ToPointer(),
                ["user"] = user,
                ["playerName"] = Param<string>(values, "playerName", ""),
                ["prestigeLevel"] = Param<long>(values, "prestigeLevel"),
                ["startingProgress"] = startingProgress,
                ["progress"] = startingProgress,
                ["trophies"] = Param<long>(values, "trophies"),
                ["currency"] = Param<long>(values, "currency"),
                ["platform"] = platform,
                ["isGhost"] = Param<List<object>>(values, "cheatAttempts", new List<object>()).Count > 0,
                ["joinRoomTime"] = now,
            });
            return EncryptAnswer(new Dictionary<string, object> { ["statusCode"] = StatusSuccess, ["tournamentRoomId"] = room.ObjectId });
        }

        /// <summary>Stores the user's progress in their room row (encrypted {tournamentRoomPlayerId, playerName,
        /// prestigeLevel, currency, warpCount, warpDistance, warpMultiplier, chargeCount, superChargeCount, progress});
        /// progress never goes down. Answers true; fails for another user's row or after the player's 24 hours.</summary>
        static object UpdateTournamentRoomPlayer(CloudRequest request)
        {
            ParseRow user = RequireUser(request);
            Dictionary<string, object> values = DecryptParams(request);
            ParseRow row = ParseStore.Get(RoomPlayerClass, Param<string>(values, "tournamentRoomPlayerId"));
            if (row == null || !user.ToPointer().Equals(row.GetField("user")))
                throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Tournament room player not found.");
            if (row.GetField("joinRoomTime") is DateTime joined && UtcNow > joined + TournamentPlayTime)
                throw new ParseException(ParseException.ErrorCode.ScriptFailed, "The player's tournament has ended.");
            foreach (string key in new[] { "playerName", "prestigeLevel", "currency", "warpCount", "warpDistance", "warpMultiplier", "chargeCount", "superChargeCount" })
                if (values.ContainsKey(key))
                    row.Fields[key] = values[key];
            row.Fields["progress"] = Math.Max(Convert.ToInt64(row.GetField("progress") ?? 0L), Param<long>(values, "progress"));
            row.UpdatedAt = UtcNow;
            return true;
        }

        /// <summary>Seconds until the end the reminder is about: the user's own 24 hours when "inTournament" and
        /// they are in a room, otherwise the end of the current (or next) join window.</summary>
        static object GetTournamentEndTimeForNotification(CloudRequest request)
        {
            DateTime now = UtcNow, start, joinEnd;
            if (Param<bool>(request.wireParams, "inTournament") && request.userRow != null)
            {
                ParsePointer user = request.userRow.ToPointer();
                DateTime? joined = ParseStore.All(RoomPlayerClass)
                    .Where(p => user.Equals(p.GetField("user")) && p.GetField("joinRoomTime") is DateTime)
                    .Select(p => (DateTime?)(DateTime)p.GetField("joinRoomTime")).Max();
                if (joined.HasValue && joined.Value + TournamentPlayTime > now)
                    return (joined.Value + TournamentPlayTime - now).TotalSeconds;
            }
            TournamentWindow(now, out start, out joinEnd);
            return (joinEnd - now).TotalSeconds;
        }

        #endregion
    }
}
