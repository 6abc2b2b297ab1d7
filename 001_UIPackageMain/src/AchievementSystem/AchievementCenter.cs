/*
 * Tracks which achievement keys the player has unlocked, using the hash set kept in the saved
 * player data, and mirrors that set to SteamCenter. TryUnlock adds a key once, pushes the whole
 * set through SyncAchievements, logs the key and raises the game's unlock event. ResetAchievements
 * clears both the local set and SteamCenter's copy. LockedSettings yields the event actions of
 * each achievement setting not yet unlocked.
 */
using System.Collections.Generic;
using System.Linq;
using DataSystem;
using Fields;
using UnityEngine;
using Utility.DataSystem;

namespace AchievementSystem
{
    public static class AchievementCenter
    {
        static IEnumerable<EventActionSetting> _lockedSettings;

        static HashSet<string> unlockedSet => SaveCenter.Data.PlayerData.achievements_unlocked;

        public static int UnlockedCount => unlockedSet.Count;

        public static IEnumerable<EventActionSetting> LockedSettings
        {
            get
            {
                // The query is built once and cached, but Where is deferred, so IsUnlocked is
                // re-checked on every enumeration and newly unlocked achievements drop out.
                if (_lockedSettings == null)
                {
                    _lockedSettings =
                        SettingCenter.GetSettings<AchievementSetting>()
                        .Where(a => !IsUnlocked(a.SettingName))
                        .SelectMany(a => a.EventActions,
                                    (a, ea) => ea);
                }

                return _lockedSettings;
            }
        }

        public static bool IsUnlocked(string key) => unlockedSet.Contains(key);

        public static void TryUnlock(string key)
        {
            // A duplicate key returns here, so the sync, log and event happen only on the first
            // unlock.
            if (!IsUnlocked(key))
            {
                unlockedSet.Add(key);
                SyncAchievements();
                Debug.Log($"Unlocked Achievement: {key}");
                Main.Game.Context.InvokeEvent(Events_Game.Game_OnUnlockAchievement);
            }
        }

        public static void ResetAchievements()
        {
            unlockedSet.Clear();
            SteamCenter.ClearAchievements();
        }

        public static void SyncAchievements()
        {
            SteamCenter.SyncAchievements(unlockedSet, true);
        }
    }
}
