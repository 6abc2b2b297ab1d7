/*
 * Connects the game to Steam user stats and achievements. Init caches the app's game ID and asks
 * Steam for the current stats. Update is polled: it repeats the stats request until Steam accepts
 * it, then, once the received callback marks stats valid, uploads any pending changes.
 * SyncAchievements and ClearAchievements only change achievements locally and flag an upload for a
 * later Update. The callbacks ignore results for other game IDs, and every entry point does
 * nothing when Steam is disabled in Main or SteamManager is not initialized.
 */
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Steam 监听事件
/// </summary>
public static class SteamCenter
{
    static CGameID gameID;
    /// <summary>
    /// Both conditions must hold: the Steam switch on Main and an initialized SteamManager.
    /// </summary>
    private static bool IsValid { get => SingletonBehaviour<Main>.Inst.enableSteam && SteamManager.Initialized; }

    public static void Init()
    {
        if (!IsValid)
        {
            return;
        }

        // The callbacks compare against this ID, so Init must run before any callback can match.
        gameID = new CGameID(SteamUtils.GetAppID());
        //访问服务器端的数据
        SteamUserStats.RequestCurrentStats();
    }

    /// <summary>
    /// Becomes true once a RequestCurrentStats call returns true; Init's own request result is not
    /// recorded here.
    /// </summary>
    static bool statRequested = false;
    /// <summary>
    /// Set only by OnUserStatsReceived after a successful result for this game.
    /// </summary>
    static bool statValid = false;
    /// <summary>
    /// Set by SyncAchievements and ClearAchievements; cleared only when StoreStats returns true.
    /// </summary>
    static bool statNeedStore = false;
    /// <summary>
    /// 请求统计数据，并在需要时上传统计数据
    /// </summary>
    public static void Update()
    {
        if (!IsValid)
        {
            return;
        }

        if (!statRequested)
        {
            statRequested = SteamUserStats.RequestCurrentStats();
        }

        // Pending uploads wait until stats have been received.
        if (!statValid)
        {
            return;
        }

        if (statNeedStore)
        {
            // If StoreStats returns false, the flag stays set and the next Update tries again.
            statNeedStore = !SteamUserStats.StoreStats();
        }
    }

    //回调函数监听   监听服务器上统计数据发生改变时的回调，注意标识为static。
    static Callback<UserAchievementStored_t> cb_UserAchievementStored = new Callback<UserAchievementStored_t>(OnUserAchievementStored);
    /// <summary>
    /// Static initializers register these handlers on first use of the class and keep them
    /// referenced for as long as the class exists.
    /// </summary>
    static Callback<UserStatsReceived_t> cb_UserStatsRecieved = new Callback<UserStatsReceived_t>(OnUserStatsReceived);
    static Callback<UserStatsStored_t> cb_UserStatsStored = new Callback<UserStatsStored_t>(OnUserStatsStored);

    /// <summary>
    /// 上传统计数据时调用
    /// </summary>
    /// <param name="pCallback"></param>
    static void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        if (!IsValid)
        {
            return;
        }

        if ((ulong)gameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                //重置状态，有些将会失败。
                Debug.Log("StoreStats - some failed to validate");
                // The synthesized result goes through the normal received path, which only logs
                // and sets statValid back to true.
                UserStatsReceived_t callback = new UserStatsReceived_t
                {
                    m_eResult = EResult.k_EResultOK,
                    m_nGameID = (ulong)gameID,
                };
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log($"StoreStats - failed, {pCallback.m_eResult}");
            }
        }
    }
    /// <summary>
    /// 请求统计数据时调用
    /// </summary>
    /// <param name="pCallback"></param>
    static void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!IsValid)
        {
            return;
        }

        if ((ulong)gameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");
                statValid = true;
            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }
    /// <summary>
    /// 获得任意成就的时候调用
    /// </summary>
    /// <param name="pCallback"></param>
    static void OnUserAchievementStored(UserAchievementStored_t pCallback)
    {
        if (!IsValid)
        {
            return;
        }

        if ((ulong)gameID == pCallback.m_nGameID)
        {
            // Zero maximum progress means a full unlock; otherwise progress is logged, e.g.
            // "progress 3/10".
            if (0 == pCallback.m_nMaxProgress)
            {
                Debug.Log("Achievement " + pCallback.m_rgchAchievementName + " unlocked");
            }
            else
            {
                Debug.Log(string.Format("Achievement {0} progress {1}/{2}", pCallback.m_rgchAchievementName,
                    pCallback.m_nCurProgress, pCallback.m_nMaxProgress));
            }
        }
    }

    /// <summary>
    /// 设置Steam成就
    /// </summary>
    /// <param name="keys"></param>
    /// <param name="addOnly"></param>
    public static void SyncAchievements(IEnumerable<string> keys, bool addOnly = true)
    {
        if (!IsValid)
        {
            return;
        }

        // With addOnly false, every achievement is cleared first, so only the given keys end up
        // set.
        if (!addOnly)
        {
            ClearAchievements(null);
        }
        foreach (string key in keys)
        {
            SteamUserStats.SetAchievement(key);
        }
        // No upload happens here; Update stores once stats are valid.
        statNeedStore = true;
    }
    /// <summary>
    /// 清理Steam成就
    /// </summary>
    /// <param name="keys"></param>
    public static void ClearAchievements(IEnumerable<string> keys = null)
    {
        if (!IsValid)
        {
            return;
        }

        // A null argument means every achievement the game defines.
        keys = keys ?? GetAchievementNames();

        foreach (string key in keys)
        {
            SteamUserStats.ClearAchievement(key);
        }
        statNeedStore = true;
    }
    /// <summary>
    /// 取Steam所有成就
    /// </summary>
    /// <returns></returns>
    public static IEnumerable<string> GetAchievementNames()
    {
        // The iterator is lazy, so this check runs on first enumeration and yields nothing when
        // Steam is unavailable.
        if (IsValid)
        {
            var count = SteamUserStats.GetNumAchievements();
            // Indices run from 0 to count minus one, e.g. count 3 gives 0, 1, 2.
            for (uint i = 0; i < count; i++)
            {
                var achievement = SteamUserStats.GetAchievementName(i);
                yield return achievement;
            }
        }
    }
}
