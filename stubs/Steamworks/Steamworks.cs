// Stand-in for Steamworks.NET (namespace Steamworks) and its SteamManager: a local Steam client that signs nobody
// in and charges nothing. Stats and achievements are kept per name in steam_stats.txt under
// Application.persistentDataPath: RequestCurrentStats reads the file and StoreStats writes it, and each answers
// through the Callback<T> handlers on the next SteamAPI.RunCallbacks, which SteamManager runs every frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultInvalidParam = 8,
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    /// <summary>A game id; for a plain app it is the app id.</summary>
    public struct CGameID
    {
        public ulong m_GameID;
        public CGameID(AppId_t appId) { m_GameID = appId.m_AppId; }
        public static explicit operator ulong(CGameID that) { return that.m_GameID; }
        public override string ToString() { return m_GameID.ToString(); }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    /// <summary>A handler for one kind of callback result, registered until the Unity object it
    /// belongs to is destroyed.</summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly DispatchDelegate func;

        Callback(DispatchDelegate func) { this.func = func ?? throw new ArgumentNullException(nameof(func)); }

        /// <summary>Registers a handler. A handler with the same target and method replaces the earlier one.</summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            registered.RemoveAll(c => c.func.Method == func.Method && ReferenceEquals(c.func.Target, func.Target));
            registered.Add(callback);
            return callback;
        }

        internal static void Dispatch(T result)
        {
            foreach (Callback<T> c in registered.ToArray())
            {
                if (c.func.Target is UnityEngine.Object owner && owner == null) { registered.Remove(c); continue; }
                try { c.func(result); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class SteamAPI
    {
        static readonly Queue<Action> pending = new Queue<Action>();

        internal static void Post<T>(T result) { pending.Enqueue(() => Callback<T>.Dispatch(result)); }

        /// <summary>Delivers the results queued before this call to their handlers.</summary>
        public static void RunCallbacks()
        {
            int count = pending.Count;
            for (int i = 0; i < count; i++) pending.Dequeue()();
        }
    }

    public static class SteamUtils
    {
        /// <summary>The app id this stand-in runs as.</summary>
        public const uint AppId = 480;

        public static AppId_t GetAppID() { return new AppId_t(AppId); }
    }

    public static class SteamUserStats
    {
        const string FileName = "steam_stats.txt";

        static bool loaded;
        static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
        static readonly Dictionary<string, float> floatStats = new Dictionary<string, float>();
        static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        static readonly HashSet<string> unlockedSinceStore = new HashSet<string>();

        static ulong GameId { get { return (ulong)new CGameID(SteamUtils.GetAppID()); } }
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        /// <summary>Reads the stored stats; UserStatsReceived_t follows on the next RunCallbacks.</summary>
        public static bool RequestCurrentStats()
        {
            EResult result = EResult.k_EResultOK;
            intStats.Clear(); floatStats.Clear(); achievements.Clear(); unlockedSinceStore.Clear();
            try
            {
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] f = line.Split('\t');
                        if (f.Length != 3) continue;
                        if (f[0] == "int") intStats[f[1]] = int.Parse(f[2], CultureInfo.InvariantCulture);
                        else if (f[0] == "float") floatStats[f[1]] = float.Parse(f[2], CultureInfo.InvariantCulture);
                        else if (f[0] == "achievement") achievements[f[1]] = f[2] == "1";
                    }
                loaded = true;
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is OverflowException || e is UnauthorizedAccessException)
            {
                Debug.LogWarning("Steam stand-in: could not read " + FilePath + ": " + e.Message);
                result = EResult.k_EResultFail;
            }
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = GameId, m_eResult = result });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (!loaded || pchName == null) return false;
            intStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0f;
            if (!loaded || pchName == null) return false;
            floatStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!loaded || pchName == null) return false;
            intStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (!loaded || pchName == null) return false;
            floatStats[pchName] = fData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!loaded || pchName == null) return false;
            achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!loaded || pchName == null) return false;
            if (!(achievements.TryGetValue(pchName, out bool had) && had)) unlockedSinceStore.Add(pchName);
            achievements[pchName] = true;
            return true;
        }

        /// <summary>"name" is the achievement's API name (no display names are known), "desc" is empty and
        /// "hidden" is "0".</summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            switch (pchKey)
            {
                case "name": return pchName ?? "";
                case "hidden": return "0";
                default: return "";
            }
        }

        /// <summary>Writes the stats and achievements; UserStatsStored_t (and UserAchievementStored_t for each
        /// newly unlocked achievement) follow on the next RunCallbacks.</summary>
        public static bool StoreStats()
        {
            if (!loaded) return false;
            EResult result = EResult.k_EResultOK;
            var lines = new List<string>();
            foreach (var s in intStats) lines.Add("int\t" + s.Key + "\t" + s.Value.ToString(CultureInfo.InvariantCulture));
            foreach (var s in floatStats) lines.Add("float\t" + s.Key + "\t" + s.Value.ToString("R", CultureInfo.InvariantCulture));
            foreach (var a in achievements) lines.Add("achievement\t" + a.Key + "\t" + (a.Value ? "1" : "0"));
            lines.Sort(StringComparer.Ordinal);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, lines);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogWarning("Steam stand-in: could not write " + FilePath + ": " + e.Message);
                result = EResult.k_EResultFail;
            }
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = GameId, m_eResult = result });
            if (result == EResult.k_EResultOK)
            {
                var names = new List<string>(unlockedSinceStore);
                names.Sort(StringComparer.Ordinal);
                foreach (string name in names)
                    SteamAPI.Post(new UserAchievementStored_t { m_nGameID = GameId, m_rgchAchievementName = name });
                unlockedSinceStore.Clear();
            }
            return true;
        }
    }
}

// SteamManager is a script of the game's project in the real plugin, so it lives outside the Steamworks namespace.
/// <summary>Keeps the Steam client running: one lives across scenes (made on first use if the scene has
/// none) and runs SteamAPI.RunCallbacks every frame.</summary>
public class SteamManager : MonoBehaviour
{
    static SteamManager instance;

    /// <summary>Always true here (the stand-in client is always up); makes the manager if there is none.</summary>
    public static bool Initialized
    {
        get
        {
            if (instance == null) instance = new GameObject("SteamManager").AddComponent<SteamManager>();
            return true;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy() { if (instance == this) instance = null; }

    void Update() { Steamworks.SteamAPI.RunCallbacks(); }
}
