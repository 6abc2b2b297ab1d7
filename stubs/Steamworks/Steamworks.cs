// Stand-in for the Steam client and its achievements service (Steamworks.NET), not rebuilt: the
// client is always there, stats and achievements live in memory, and the results come back
// through the registered Callback<T> handlers on a later frame.
using System;
using System.Collections.Generic;

public static class SteamManager
{
    /// <summary>
    /// Always true here, so code guarded by it always runs against this stub, whereas the
    /// SteamManager of Steamworks.NET reports whether SteamAPI.Init succeeded.
    /// </summary>
    public static bool Initialized => true;
}

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8,
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public struct CGameID
    {
        private readonly ulong id;
        public CGameID(AppId_t appId) { id = appId.m_AppId; }
        public static explicit operator ulong(CGameID gameId) => gameId.id;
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

    /// <summary>
    /// Registers a handler for the results of type T; pending results are handed to the handlers
    /// once per frame.
    /// </summary>
    public class Callback<T>
    {
        internal static readonly List<Action<T>> handlers = new List<Action<T>>();

        public Callback(Action<T> handler)
        {
            handlers.Add(handler);
        }

        internal static void Post(T result)
        {
            SteamUtils.Pending.Enqueue(() => handlers.ForEach(handler => handler(result)));
        }
    }

    public static class SteamUtils
    {
        /// <summary>
        /// A fixed app id of 1 on every run, where Steam reports the id of the app that is running.
        /// </summary>
        internal static readonly AppId_t AppId = new AppId_t(1);
        internal static readonly Queue<Action> Pending = new Queue<Action>();

        static SteamUtils()
        {
            UnityEngine.PlayerLoop.OnFrame += RunCallbacks;
        }

        public static AppId_t GetAppID() => AppId;

        private static void RunCallbacks()
        {
            for (int count = Pending.Count; count > 0; count--)
                Pending.Dequeue()();
        }
    }

    public static class SteamUserStats
    {
        private static readonly List<string> achievements = new List<string>();
        private static readonly HashSet<string> unlocked = new HashSet<string>();
        private static readonly HashSet<string> changed = new HashSet<string>();

        private static ulong GameID => (ulong)new CGameID(SteamUtils.GetAppID());

        public static bool RequestCurrentStats()
        {
            Callback<UserStatsReceived_t>.Post(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>
        /// Any name is accepted and added to the list that GetNumAchievements and
        /// GetAchievementName read, while Steam returns false for a name the app does not define.
        /// </summary>
        public static bool SetAchievement(string name)
        {
            if (!achievements.Contains(name))
                achievements.Add(name);
            if (unlocked.Add(name))
                changed.Add(name);
            return true;
        }

        public static bool ClearAchievement(string name)
        {
            if (unlocked.Remove(name))
                changed.Add(name);
            return true;
        }

        public static bool StoreStats()
        {
            foreach (var name in changed)
            {
                if (unlocked.Contains(name))
                    Callback<UserAchievementStored_t>.Post(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = name });
            }
            changed.Clear();
            Callback<UserStatsStored_t>.Post(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static uint GetNumAchievements() => (uint)achievements.Count;

        public static string GetAchievementName(uint index) => achievements[(int)index];
    }
}
