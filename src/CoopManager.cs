using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Parse;
using UnityEngine;

/// <summary>
/// The player's coop progress and its side on the game server. Progress: coop exp (and the level it
/// makes), the tier, the highest level unlocked in it, unopened chests and the free entry timer,
/// saved under "Coop". Server: the player's "CoopPlayers" row (name, level, tier and the custom
/// creature others fight beside, as CustomCreatureHelperData JSON), the helpers fetched for a battle
/// (other players' rows), a "CoopBattles" row per battle and a "CoopThanks" row per thanks sent.
/// Thanks other players sent are claimed for exp. Requests are polled in coroutines with a timeout.
/// </summary>
public class CoopManager : MonoSingleton<CoopManager>, ISaveGameDataHandler
{
    public const string PLAYER_CLASS = "CoopPlayers";
    public const string BATTLE_CLASS = "CoopBattles";
    public const string THANKS_CLASS = "CoopThanks";
    private const int MAX_RECENT_THANKS = 20;
    private const float REQUEST_TIMEOUT = 15f;

    /// <summary>Another player fighting beside this one: their name, rank (coop level) and custom creature.</summary>
    public class CoopHelper
    {
        public CoopHelper(string userId, string playerName)
        {
            UserId = userId;
            PlayerName = playerName ?? string.Empty;
            Rank = 1;
        }

        public string UserId { get; private set; }
        public string PlayerName { get; private set; }
        public int Rank { get; private set; }
        public CustomCreatureSlot CustomCreatureSlot { get; private set; }
        public CustomCreatureData CustomCreatureData { get; private set; }

        /// <summary>Called by CustomCreatureManager.InitNewCoopHelper with the creature built from the helper's data.</summary>
        public void Init(CustomCreatureSlot customCreatureSlot, CustomCreatureData customCreatureData, int playerLevel)
        {
            CustomCreatureSlot = customCreatureSlot;
            CustomCreatureData = customCreatureData;
            Rank = Mathf.Max(1, playerLevel);
        }
    }

    /// <summary>What the last finished battle gave.</summary>
    public class BattleResult
    {
        public int level;
        public int tier;
        public bool isBoss;
        public bool isWin;
        public int exp;
        /// <summary>Token that lets each of this battle's helpers be thanked once.</summary>
        public int thankToken;
        public List<CoopHelper> helpers = new List<CoopHelper>();
    }

    [Serializable]
    public class CoopManagerSaveData
    {
        public int Exp;
        public int Tier = 1;
        public int PrevTier;
        public bool UsePrevTier;
        public int Level = 1;
        public int Chests;
        public int EventChests;
        public DateTime LastFreeEntry;
        public int Battles;
        public int Wins;
        public int ThanksClaimed;
        public List<string> Thanked = new List<string>();
    }

    /// <summary>Levels per tier; winning the last one moves the player up a tier.</summary>
    public int levelCount = 6;
    public int maxTier = 5;
    public int maxHelpers = 3;
    public float freeEntryCooldownHours = 4f;
    /// <summary>Gems a battle costs while the free entry is not ready.</summary>
    public int entryGemCost = 20;
    /// <summary>Exp from level L to L + 1 is baseExpPerLevel * L.</summary>
    public int baseExpPerLevel = 100;
    public int chestsPerWin = 1;
    /// <summary>Seconds between checks for new thanks while signed in.</summary>
    public float thanksCheckInterval = 300f;

    public int prevCoopTier;
    public bool usingPrevTier;

    private int exp;
    private int coopTier = 1;
    private int unlockedLevel = 1;
    private int unopenedChests;
    private int unopenedEventChests;
    private DateTime lastFreeEntry = DateTime.MinValue;
    private int battleCount;
    private int winCount;
    private int thanksClaimed;
    private List<string> thanked = new List<string>();
    private int pendingThanks;
    private float nextThanksCheck;
    private bool isCheckingThanks;
    private bool isStartingBattle;

    private readonly List<CoopHelper> coopHelpersList = new List<CoopHelper>();
    private readonly List<CoopHelper> recentThanksList = new List<CoopHelper>();

    public event Action OnChestsChanged;
    public event Action OnThanksClaimed;

    public int Exp { get { return exp; } }
    public int PlayerLevel { get { return GetLevelForExp(exp); } }
    public int CoopTier { get { return coopTier; } }
    /// <summary>The tier battles are fought at: the chosen previous tier, or the current one.</summary>
    public int SelectedTier { get { return usingPrevTier && prevCoopTier > 0 ? prevCoopTier : coopTier; } }
    /// <summary>The highest level open in the current tier (also the recommended one).</summary>
    public int UnlockedLevel { get { return unlockedLevel; } }
    public int UnopenedChests { get { return unopenedChests; } }
    public int UnopenedEventChests { get { return unopenedEventChests; } }
    public bool HasNewChests { get { return unopenedChests > 0 || unopenedEventChests > 0; } }
    /// <summary>Thanks from other players wait to be claimed.</summary>
    public bool HasNotification { get { return pendingThanks > 0; } }
    public List<CoopHelper> CoopHelpersList { get { return coopHelpersList; } }
    public List<CoopHelper> RecentThanksList { get { return recentThanksList; } }
    public int LastRetrievedThanksTotalAmount { get; private set; }
    public int NewThanksAmount { get; private set; }
    public BattleResult LastBattleResult { get; private set; }

    public bool IsFreeEntryAvailable
    {
        get { return Now >= lastFreeEntry.AddHours(freeEntryCooldownHours); }
    }

    public TimeSpan FreeEntryTimeRemaining
    {
        get
        {
            TimeSpan left = lastFreeEntry.AddHours(freeEntryCooldownHours) - Now;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }
    }

    private static DateTime Now
    {
        get { return MonoSingleton<TimeManager>.Instance.ServerUtcTime; }
    }

    private static bool IsLoggedIn
    {
        get { return ParseUser.CurrentUser != null; }
    }

    protected override void init()
    {
        base.init();
        SaveGameSystem.Instance.RegisterSaveGameData("Coop", this);
    }

    private void Update()
    {
        if (IsLoggedIn && !isCheckingThanks && Time.realtimeSinceStartup >= nextThanksCheck)
        {
            nextThanksCheck = Time.realtimeSinceStartup + thanksCheckInterval;
            StartCoroutine(CheckThanksCoroutine());
        }
    }

    #region Progress

    /// <summary>Total exp needed to reach a level (level 1 needs none).</summary>
    public int GetExpForLevel(int level)
    {
        int total = 0;
        for (int l = 1; l < level; l++)
        {
            total += baseExpPerLevel * l;
        }
        return total;
    }

    public int GetLevelForExp(int totalExp)
    {
        int level = 1;
        while (baseExpPerLevel > 0 && totalExp >= GetExpForLevel(level + 1))
        {
            level++;
        }
        return level;
    }

    public void AddExp(int amount)
    {
        if (amount <= 0)
        {
            return;
        }
        int oldLevel = PlayerLevel;
        exp += amount;
        int newLevel = PlayerLevel;
    }

    public void AddChest(int amount)
    {
        unopenedChests = Mathf.Max(0, unopenedChests + amount);
        if (OnChestsChanged != null)
        {
            OnChestsChanged();
        }
    }

    public void AddEventChest(int amount)
    {
        unopenedEventChests = Mathf.Max(0, unopenedEventChests + amount);
        if (OnChestsChanged != null)
        {
            OnChestsChanged();
        }
    }

    /// <summary>Fights at a tier below the current one (or back at the current one).</summary>
    public void SelectTier(int tier)
    {
        tier = Mathf.Clamp(tier, 1, coopTier);
        usingPrevTier = tier < coopTier;
        prevCoopTier = usingPrevTier ? tier : 0;
    }

    /// <summary>Every level of a previous tier is open; in the current tier up to UnlockedLevel.</summary>
    public bool IsLevelUnlocked(int level)
    {
        if (level < 1 || level > levelCount)
        {
            return false;
        }
        return SelectedTier < coopTier || level <= unlockedLevel;
    }

    /// <summary>The monster a level's battle is fought against (Resources path), or null for the default one.</summary>
    public string GetMonsterPrefabPath(int level, bool isBoss)
    {
        MonsterSettings settings = MonsterSettings.Instance;
        if (settings == null)
        {
            return null;
        }
        CoopMonsterData data = isBoss && settings.coopSpecialMonsterDataList != null && settings.coopSpecialMonsterDataList.Length > 0
            ? settings.coopSpecialMonsterDataList[Mathf.Clamp(level - 1, 0, settings.coopSpecialMonsterDataList.Length - 1)]
            : settings.coopNormalMonsterData;
        return data != null ? data.monsterPrefabPath : null;
    }

    #endregion

    #region Battles

    /// <summary>
    /// Pays the entry of a battle: the free entry when ready, else entryGemCost gems when
    /// <paramref name="payWithGems"/>. False when the level is locked or the entry can't be paid.
    /// </summary>
    public bool PayEntry(int level, bool payWithGems)
    {
        if (!IsLevelUnlocked(level))
        {
            return false;
        }
        if (IsFreeEntryAvailable)
        {
            lastFreeEntry = Now;
            return true;
        }
        if (payWithGems && (int)PlayerSystem.Instance.Gems >= entryGemCost)
        {
            PlayerSystem.Instance.AddGems(-entryGemCost);
            PlayerSystem.Instance.AddDisplayedGems(-entryGemCost);
            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", entryGemCost, "CoopMode", "CoopEntry");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pays the entry and starts the battle: helpers are fetched, then CoopGameManager takes over.
    /// False when the entry could not be paid.
    /// </summary>
    public bool StartBattle(int level, bool isBoss, bool payWithGems = false)
    {
        if (isStartingBattle || MonoSingleton<CoopGameManager>.Instance.IsInCoopMode || !PayEntry(level, payWithGems))
        {
            return false;
        }
        isStartingBattle = true;
        int tier = SelectedTier;
        StartCoroutine(FetchHelpersCoroutine(() =>
        {
            isStartingBattle = false;
            MonoSingleton<CoopGameManager>.Instance.EnterCoopMode(level, isBoss, tier, coopHelpersList);
        }));
        return true;
    }

    /// <summary>
    /// Books a finished battle: a win gives exp (the monster's), chests, mission progress and opens
    /// the next level (the last level of the current tier moves the player up a tier). The battle is
    /// recorded on the server.
    /// </summary>
    public BattleResult CompleteBattle(int level, bool isBoss, int tier, bool isWin, List<CoopHelper> helpers)
    {
        battleCount++;
        var result = new BattleResult
        {
            level = level,
            tier = tier,
            isBoss = isBoss,
            isWin = isWin,
            thankToken = battleCount,
            helpers = helpers != null ? new List<CoopHelper>(helpers) : new List<CoopHelper>(),
        };

        if (isWin)
        {
            winCount++;
            result.exp = FormulaCalculations.CalculateMonsterExp(level, isBoss ? Monster.Type.CoopBoss : Monster.Type.CoopNormal, Mathf.Max(0, tier - 1));
            AddExp(result.exp);
            AddChest(chestsPerWin);
            MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedChestsRewarded, chestsPerWin);
            MonoSingleton<MissionManager>.Instance.UpdateObjective(MissionManager.Objective.CoopBattlesWon, 1);

            if (tier == coopTier && level >= unlockedLevel)
            {
                if (level >= levelCount)
                {
                    if (coopTier < maxTier)
                    {
                        coopTier++;
                        unlockedLevel = 1;
                    }
                }
                else
                {
                    unlockedLevel = level + 1;
                }
            }
        }

        LastBattleResult = result;
        MonoSingleton<GameManager>.Instance.SaveGame(true);
        StartCoroutine(RecordBattleCoroutine(result));
        return result;
    }

    private IEnumerator RecordBattleCoroutine(BattleResult result)
    {
        if (!IsLoggedIn)
        {
            yield break;
        }
        var row = new ParseObject(BATTLE_CLASS);
        row["user"] = ParseUser.CurrentUser;
        row["level"] = result.level;
        row["tier"] = result.tier;
        row["isBoss"] = result.isBoss;
        row["isWin"] = result.isWin;
        row["exp"] = result.exp;
        row["token"] = result.thankToken;
        row["helpers"] = result.helpers.Select(h => h.UserId).ToList();
        Exception error = null;
        yield return TimeoutHelper.AwaitTask(row.SaveAsync(), REQUEST_TIMEOUT, e => error = e);
        if (error != null)
        {
            Debug.LogWarning("CoopManager: battle not recorded. " + error.Message);
        }
        // The player's row carries the level and creature other players see.
        yield return StartCoroutine(UploadPlayerCoroutine(null));
    }

    #endregion

    #region Server: players and helpers

    private IEnumerator UploadPlayerCoroutine(Action<bool> done)
    {
        if (!IsLoggedIn)
        {
            if (done != null) done(false);
            yield break;
        }
        ParseUser user = ParseUser.CurrentUser;
        Task<ParseObject> find = new ParseQuery<ParseObject>(PLAYER_CLASS).WhereEqualTo("user", user).FirstOrDefaultAsync();
        Exception error = null;
        yield return TimeoutHelper.AwaitTask(find, REQUEST_TIMEOUT, e => error = e);
        if (error == null)
        {
            ParseObject row = find.Result ?? new ParseObject(PLAYER_CLASS);
            row["user"] = user;
            row["playerName"] = GetPlayerName();
            row["playerLevel"] = PlayerLevel;
            row["coopTier"] = coopTier;
            row["helperData"] = MonoSingleton<CustomCreatureManager>.Instance.GetPlayerCustomCreatureHelperData();
            yield return TimeoutHelper.AwaitTask(row.SaveAsync(), REQUEST_TIMEOUT, e => error = e);
        }
        if (error != null)
        {
            Debug.LogWarning("CoopManager: player data not uploaded. " + error.Message);
        }
        if (done != null) done(error == null);
    }

    private static string GetPlayerName()
    {
        string name = PlayerSystem.Instance.Name;
        if (string.IsNullOrEmpty(name) && ParseUser.CurrentUser != null)
        {
            name = ParseUser.CurrentUser.Username;
        }
        return name ?? string.Empty;
    }

    private IEnumerator FetchHelpersCoroutine(Action done)
    {
        coopHelpersList.Clear();
        if (!IsLoggedIn)
        {
            // A player not signed in joins the game server anonymously first, as the tournament does.
            bool isSigningIn = true;
            MonoSingleton<CloudSaveManager>.Instance.SignInAsAnonymous(result => isSigningIn = false);
            yield return new WaitWhile(() => isSigningIn);
        }
        Task<IEnumerable<ParseObject>> task = null;
        Exception error = null;
        if (IsLoggedIn)
        {
            task = new ParseQuery<ParseObject>(PLAYER_CLASS).WhereNotEqualTo("user", ParseUser.CurrentUser).Limit(100).FindAsync();
            yield return TimeoutHelper.AwaitTask(task, REQUEST_TIMEOUT, e => error = e);
        }
        if (task != null && error == null)
        {
            int tier = SelectedTier;
            var rows = task.Result.OrderBy(r => Math.Abs(ReadInt(r, "coopTier", 1) - tier)).ThenBy(r => UnityEngine.Random.value).Take(maxHelpers);
            foreach (ParseObject row in rows)
            {
                CoopHelper helper = CreateHelper(row);
                if (helper != null)
                {
                    coopHelpersList.Add(helper);
                }
            }
        }
        else if (error != null)
        {
            Debug.LogWarning("CoopManager: helpers not fetched. " + error.Message);
        }
        if (done != null) done();
    }

    /// <summary>A helper from a CoopPlayers row, its creature built from the row's helper data.</summary>
    private CoopHelper CreateHelper(ParseObject row)
    {
        ParseObject user;
        if (row == null || !row.TryGetValue("user", out user) || user == null)
        {
            return null;
        }
        string name;
        row.TryGetValue("playerName", out name);
        var helper = new CoopHelper(user.ObjectId, name);
        string data;
        if (!row.TryGetValue("helperData", out data) || string.IsNullOrEmpty(data))
        {
            data = JsonConvert.SerializeObject(new CustomCreatureHelperData { playerLevel = ReadInt(row, "playerLevel", 1) });
        }
        try
        {
            MonoSingleton<CustomCreatureManager>.Instance.InitNewCoopHelper(helper, SaveGameSystem.Instance.CurrentGameDataVersion, data);
        }
        catch (Exception e)
        {
            Debug.LogWarning("CoopManager: unreadable helper data for " + helper.UserId + ". " + e.Message);
            return null;
        }
        return helper;
    }

    private static int ReadInt(ParseObject row, string key, int fallback)
    {
        object value;
        if (row.TryGetValue(key, out value) && value != null)
        {
            try { return Convert.ToInt32(value); } catch (Exception) { }
        }
        return fallback;
    }

    #endregion

    #region Server: thanks

    /// <summary>
    /// Thanks a helper of a battle once per battle (thankToken = the battle's token): a
    /// "CoopThanks" row to the helper.
    /// </summary>
    public void SendThanks(CoopHelper coopHelper, int thankToken)
    {
        if (coopHelper == null || string.IsNullOrEmpty(coopHelper.UserId))
        {
            return;
        }
        string key = thankToken + ":" + coopHelper.UserId;
        if (thanked.Contains(key))
        {
            return;
        }
        thanked.Add(key);
        StartCoroutine(SendThanksCoroutine(coopHelper, thankToken, key));
    }

    private IEnumerator SendThanksCoroutine(CoopHelper coopHelper, int thankToken, string key)
    {
        Exception error = null;
        if (IsLoggedIn)
        {
            var row = new ParseObject(THANKS_CLASS);
            row["from"] = ParseUser.CurrentUser;
            row["fromName"] = GetPlayerName();
            row["to"] = ParseObject.CreateWithoutData("_User", coopHelper.UserId);
            row["token"] = thankToken;
            row["claimed"] = false;
            yield return TimeoutHelper.AwaitTask(row.SaveAsync(), REQUEST_TIMEOUT, e => error = e);
        }
        else
        {
            error = new InvalidOperationException("Not signed in.");
        }
        if (error != null)
        {
            // Not sent: the helper can be thanked again.
            thanked.Remove(key);
            Debug.LogWarning("CoopManager: thanks not sent. " + error.Message);
        }
    }

    /// <summary>Counts the thanks waiting to be claimed (HasNotification).</summary>
    private IEnumerator CheckThanksCoroutine()
    {
        isCheckingThanks = true;
        if (IsLoggedIn)
        {
            Task<int> task = UnclaimedThanksQuery().CountAsync();
            Exception error = null;
            yield return TimeoutHelper.AwaitTask(task, REQUEST_TIMEOUT, e => error = e);
            if (error == null)
            {
                pendingThanks = task.Result;
            }
        }
        isCheckingThanks = false;
    }

    private static ParseQuery<ParseObject> UnclaimedThanksQuery()
    {
        return new ParseQuery<ParseObject>(THANKS_CLASS).WhereEqualTo("to", ParseUser.CurrentUser).WhereNotEqualTo("claimed", true);
    }

    /// <summary>
    /// Claims the thanks other players sent: NewThanksAmount is how many, their exp
    /// (FormulaCalculations.CalculateExpForThanks) is added, LastRetrievedThanksTotalAmount becomes
    /// all thanks ever received and RecentThanksList the latest senders. done(false) when offline.
    /// </summary>
    public void ClaimThanks(Action<bool> done = null)
    {
        StartCoroutine(ClaimThanksCoroutine(done));
    }

    private IEnumerator ClaimThanksCoroutine(Action<bool> done)
    {
        if (!IsLoggedIn)
        {
            if (done != null) done(false);
            yield break;
        }
        Exception error = null;
        Task<IEnumerable<ParseObject>> unclaimed = UnclaimedThanksQuery().Limit(1000).FindAsync();
        yield return TimeoutHelper.AwaitTask(unclaimed, REQUEST_TIMEOUT, e => error = e);
        if (error != null)
        {
            if (done != null) done(false);
            yield break;
        }

        int claimed = 0;
        foreach (ParseObject row in unclaimed.Result.ToList())
        {
            row["claimed"] = true;
            Exception saveError = null;
            yield return TimeoutHelper.AwaitTask(row.SaveAsync(), REQUEST_TIMEOUT, e => saveError = e);
            if (saveError == null)
            {
                claimed++;
            }
        }
        NewThanksAmount = claimed;
        thanksClaimed += claimed;
        pendingThanks = Mathf.Max(0, pendingThanks - claimed);
        AddExp(FormulaCalculations.CalculateExpForThanks(claimed));

        Task<int> total = new ParseQuery<ParseObject>(THANKS_CLASS).WhereEqualTo("to", ParseUser.CurrentUser).CountAsync();
        yield return TimeoutHelper.AwaitTask(total, REQUEST_TIMEOUT, e => error = e);
        LastRetrievedThanksTotalAmount = error == null ? total.Result : thanksClaimed;

        yield return StartCoroutine(LoadRecentThanksCoroutine());

        MonoSingleton<GameManager>.Instance.SaveGame(true);
        if (OnThanksClaimed != null)
        {
            OnThanksClaimed();
        }
        if (done != null) done(true);
    }

    /// <summary>RecentThanksList: the senders of the latest thanks, one entry per sender.</summary>
    private IEnumerator LoadRecentThanksCoroutine()
    {
        Exception error = null;
        Task<IEnumerable<ParseObject>> recent = new ParseQuery<ParseObject>(THANKS_CLASS)
            .WhereEqualTo("to", ParseUser.CurrentUser).OrderByDescending("createdAt").Limit(200).FindAsync();
        yield return TimeoutHelper.AwaitTask(recent, REQUEST_TIMEOUT, e => error = e);
        if (error != null)
        {
            yield break;
        }
        var senders = new List<ParseObject>();
        foreach (ParseObject row in recent.Result)
        {
            ParseObject from;
            if (row.TryGetValue("from", out from) && from != null && !senders.Any(s => s.ObjectId == from.ObjectId))
            {
                senders.Add(from);
            }
            if (senders.Count >= MAX_RECENT_THANKS)
            {
                break;
            }
        }

        Task<IEnumerable<ParseObject>> players = new ParseQuery<ParseObject>(PLAYER_CLASS).WhereContainedIn("user", senders).FindAsync();
        yield return TimeoutHelper.AwaitTask(players, REQUEST_TIMEOUT, e => error = e);
        if (error != null)
        {
            yield break;
        }
        List<ParseObject> playerRows = players.Result.ToList();
        recentThanksList.Clear();
        foreach (ParseObject sender in senders)
        {
            ParseObject row = playerRows.FirstOrDefault(p => { ParseObject u; return p.TryGetValue("user", out u) && u != null && u.ObjectId == sender.ObjectId; });
            CoopHelper helper = row != null ? CreateHelper(row) : null;
            if (helper != null)
            {
                recentThanksList.Add(helper);
            }
        }
    }

    #endregion

    #region Save

    public string GetSaveGameData()
    {
        return JsonConvert.SerializeObject(new CoopManagerSaveData
        {
            Exp = exp,
            Tier = coopTier,
            PrevTier = prevCoopTier,
            UsePrevTier = usingPrevTier,
            Level = unlockedLevel,
            Chests = unopenedChests,
            EventChests = unopenedEventChests,
            LastFreeEntry = lastFreeEntry,
            Battles = battleCount,
            Wins = winCount,
            ThanksClaimed = thanksClaimed,
            Thanked = new List<string>(thanked),
        });
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        CoopManagerSaveData data = JsonConvert.DeserializeObject<CoopManagerSaveData>(dataString);
        if (data == null)
        {
            return;
        }
        exp = Mathf.Max(0, data.Exp);
        coopTier = Mathf.Clamp(data.Tier, 1, Mathf.Max(1, maxTier));
        prevCoopTier = data.PrevTier;
        usingPrevTier = data.UsePrevTier && data.PrevTier > 0 && data.PrevTier < coopTier;
        unlockedLevel = Mathf.Clamp(data.Level, 1, Mathf.Max(1, levelCount));
        unopenedChests = Mathf.Max(0, data.Chests);
        unopenedEventChests = Mathf.Max(0, data.EventChests);
        lastFreeEntry = data.LastFreeEntry;
        battleCount = data.Battles;
        winCount = data.Wins;
        thanksClaimed = data.ThanksClaimed;
        thanked = data.Thanked ?? new List<string>();
    }

    #endregion
}
