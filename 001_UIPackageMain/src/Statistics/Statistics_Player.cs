/*
 * Defines saved player statistics: a value-type record of counters and flags for each difficulty,
 * and a class that gathers game dates, per-item dictionaries, activity totals and the names of
 * unlocked achievements. The elapsed-time properties subtract a stored date from
 * Main.CurrentDataTime and return 0 while that date is still DateTime.MinValue. For example, a
 * date_enterGame 90 seconds before the current time makes time_SinceEnterGame 90.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility;

namespace Statistics
{
    /// <summary>
    /// 不同难度下的统计信息。
    /// </summary>
    public struct Statistics_PerDifficulty
    {
        /// <summary>
        /// Because this is a struct, a copy read from statistics_perDifficulty must be written back
        /// into the dictionary for any counter change to be kept.
        /// </summary>
        public int count_win;
        public int count_lose;
        public int count_surrender;
        public int count_game;

        public bool unlock; /// 是否触发TABLE难度解锁。
        public bool passUnlockLevel;
        public bool passLevel30;

        public decimal unlockProgress_Last;
        public decimal unlockProgress_Current;

        public decimal testHP_Enter;
        public decimal testHP_Exit;
        /// <summary>
        /// Positive when HP fell between entry and exit. For example, testHP_Enter 100 and
        /// testHP_Exit 65 give 35. The result is negative if HP rose.
        /// </summary>
        public decimal testDamage => testHP_Enter - testHP_Exit;
    }
    /// <summary>
    /// 玩家游戏相关的统计信息。
    /// </summary>
    public class Statistics_Player
    {
        /// <summary>
        /// 退出游戏时的时间。
        /// </summary>
        public DateTime date_CloseApplication = DateTime.MinValue;
        /// <summary>
        /// 从上次关闭程序到现在经过了多久。
        /// </summary>
        public double time_SinceLastCloseApplication => date_CloseApplication == DateTime.MinValue ? 0 : (Main.CurrentDataTime - date_CloseApplication).TotalSeconds;
        /// <summary>
        /// 最近一次进入游戏的那一刻。
        /// </summary>
        public DateTime date_enterGame = DateTime.MinValue;
        /// <summary>
        /// Like date_enterGame, these start at DateTime.MinValue, but only date_enterGame feeds
        /// time_SinceEnterGame.
        /// </summary>
        public DateTime date_exitGame = DateTime.MinValue;
        public DateTime date_LastEnterGame = DateTime.MinValue;
        public DateTime date_LastExitGame = DateTime.MinValue;
        /// <summary>
        /// 从进入游戏界面到现在经过了多久（单位：s）。
        /// </summary>
        public double time_SinceEnterGame => date_enterGame == DateTime.MinValue ? 0 : (Main.CurrentDataTime - date_enterGame).TotalSeconds;
        /// <summary>
        /// 当前局游戏的相关统计信息。
        /// </summary>
        public Statistics_Game currentStatisticsGame = new Statistics_Game();
        #region --- 关卡相关统计信息 ---
        /// <summary>
        /// 每个难度下的统计信息。
        /// </summary>
        public Dictionary<int, Statistics_PerDifficulty> statistics_perDifficulty = new Dictionary<int, Statistics_PerDifficulty>();
        public Dictionary<string, Statistics_PerEquipment> statistics_perEquipment = new Dictionary<string, Statistics_PerEquipment>();
        public Dictionary<string, Statistics_PerSystemPlugin> statistics_perSystemPlugin = new Dictionary<string, Statistics_PerSystemPlugin>();
        public Dictionary<string, Statistics_PerMonster> statistics_perMonster = new Dictionary<string, Statistics_PerMonster>();
        public Dictionary<string, Statistics_PerBuilding> statistics_perBuilding = new Dictionary<string, Statistics_PerBuilding>();
        public Dictionary<string, Statistics_PerTileGroup> statistics_perTileGroup = new Dictionary<string, Statistics_PerTileGroup>();
        /// <summary>
        /// Keyed by string, unlike Statistics_Game.statistics_Level, which is keyed by the time a
        /// level was entered.
        /// </summary>
        public Dictionary<string, Statistics_Level> statistics_perLevel = new Dictionary<string, Statistics_Level>(); /// 不能记录在General中，否则随机关卡很容易爆内存。
        #endregion

        public int difficulty_lastPassed;
        public int difficulty_highestPassed;
        public int difficulty_lastPlayed;


        #region --- 活跃度 ---
        /// <summary>
        /// 在游戏中待了多久（单位：小时）。
        /// </summary>
        public float time_inGame;
        /// <summary>
        /// 在战斗中待了多久（单位：小时）。
        /// </summary>
        public float time_inBattle;
        #endregion
        #region --- 照妖 ---
        /// <summary>
        /// Lifetime total, kept apart from MonsterKillTotalCountInOneGame in Statistics_Game.
        /// </summary>
        public int MonsterKillTotalCount;
        #endregion

        /// <summary>
        /// 玩家已解锁的成就。
        /// </summary>
        public HashSet<string> achievements_unlocked = new HashSet<string> { };
    }
}
