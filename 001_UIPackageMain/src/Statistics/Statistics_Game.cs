/*
 * Holds the statistics for one game as plain public fields, plus a dictionary of per-level records
 * keyed by the time each level was entered. Every date field starts at DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using Utility;

namespace Statistics
{
    /// <summary>
    /// 游戏相关统计信息。
    /// </summary>
    public class Statistics_Game
    {
        public bool isInTestLevel;

        public bool isLastBattleSucceed;
        public int EquipmentGainCount;

        public int MonsterKillTotalCountInOneGame;
        public bool result;

        /// <summary>
        /// Looks up the record stored under exactly the current date_enterLevel and returns null
        /// when no entry has that key.
        /// </summary>
        public Statistics_Level CurrentStatisticsLevel => statistics_Level.TryGetValue(date_enterLevel, out var v) ? v : null;

        public DateTime date_enterLevel = DateTime.MinValue;
        public DateTime date_exitLevel = DateTime.MinValue;
        public DateTime date_LastEnterLevel = DateTime.MinValue;
        public DateTime date_LastExitLevel = DateTime.MinValue;

        /// <summary>
        /// The keys are timestamps, so two levels entered at the same DateTime would share one
        /// entry.
        /// </summary>
        public Dictionary<DateTime, Statistics_Level> statistics_Level = new Dictionary<DateTime, Statistics_Level>();
    }
    public class Statistics_Level
    {
        public bool hasDrawnCard;

        public int count_Passed;

        #region --- 计时 ---
        public DateTime date_enterConstruction = DateTime.MinValue;
        public DateTime date_exitConstruction = DateTime.MinValue;
        public DateTime date_LastEnterConstruction = DateTime.MinValue;
        public DateTime date_LastExitConstruction = DateTime.MinValue;
        public DateTime date_enterBattle = DateTime.MinValue;
        public DateTime date_exitBattle = DateTime.MinValue;
        public DateTime date_LastEnterBattle = DateTime.MinValue;
        public DateTime date_LastExitBattle = DateTime.MinValue;
        #endregion
    }
}
