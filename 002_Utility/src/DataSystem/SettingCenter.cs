/*
 * Loads every enabled SettingScriptableObject from Resources, groups the objects by the Setting
 * type they create, and serves those settings by type and asset name. The static constructor runs
 * LoadSettings, so the lookup exists before any query. Per-type records are built lazily on first
 * request and cached in settingDict until a reload replaces both caches. A query for a type that
 * is not a Setting subclass, or for an unknown key, returns null. SettingConverter relies on
 * GetSetting to turn a stored name back into a setting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Utility.DataSystem
{
    public static class SettingCenter
    {
        /// <summary> 快取型別與 SettingObject </summary>
        private static ILookup<Type, SettingScriptableObject> settingObjectLookup;
        /// <summary> 快取型別與 Setting </summary>
        private static Dictionary<Type, Settings> settingDict;

        /// <summary>
        /// Per-type cache holding a name-to-setting map, the name array, and one prebuilt
        /// ReadOnlyCollection of the concrete setting type.
        /// </summary>
        private class Settings
        {
            public Dictionary<string, Setting> dict;

            public Type SettingType { get; }
            public string[] Names { get; }

            object _list;

            public Settings(Type settingType, IEnumerable<SettingScriptableObject> settings)
            {
                this.SettingType = settingType;

                // Asset names become keys, so two enabled objects of one type with the same name
                // make ToDictionary throw.
                this.dict = settings.ToDictionary(obj => obj.name, obj => obj.GetSetting());

                Names = dict.Keys.ToArray();

                // e.g. ReadOnlyCollection<settingType>
                Type listType = typeof(ReadOnlyCollection<>).MakeGenericType(SettingType);
                Array arr = Array.CreateInstance(settingType, dict.Count);
                int i = 0;
                foreach (var item in dict.Values)
                {
                    arr.SetValue(item, i++);
                }
                // Building the list with the concrete element type lets GetList cast it to
                // IReadOnlyList<Setting> through covariance, and lets GetList<TSetting> cast it
                // when TSetting is that type or one of its bases.
                _list = Activator.CreateInstance(listType, arr);
            }

            public IReadOnlyList<Setting> GetList()
            {
                return (IReadOnlyList<Setting>)_list;
            }
            public IReadOnlyList<TSetting> GetList<TSetting>()
                where TSetting : Setting
            {
                return (IReadOnlyList<TSetting>)_list;
            }
        }

        //-- Contructor --------------------------------------------------------

        static SettingCenter()
        {
            LoadSettings();
        }

        //-- Method ------------------------------------------------------------

        /// <summary>
        /// 以 UnityEngine.Resources 載入 SettingObject, 然後取得 Setting
        /// </summary>
        /// <param name="reload"> 重新創建 Setting object </param>
        public static void LoadSettings(bool reload = false)
        {
            // A first call or a reload rescans Resources and discards the per-type cache, so
            // records, lists and names are rebuilt on demand.
            if (settingObjectLookup == null || reload)
            {
                // 只需要啟用中的物件
                settingObjectLookup = Resources.LoadAll<SettingScriptableObject>("")
                    .Where(obj => obj.enabled)
                    .ToLookup(obj => obj.SettingType);

                settingDict = new Dictionary<Type, Settings>();
            }

            // 建立 Setting
            foreach (var grouping in settingObjectLookup)
            {
                // GetSetting(true) creates each object's setting if needed and runs its Init even
                // in play mode, a second time for a setting it has just created.
                foreach (var settingObj in grouping)
                {
                    settingObj.GetSetting(true);
                }
            }
        }

        /// <summary>
        /// 取得某型別底下的 settings
        /// </summary>
        /// <param name="type"> 為 Setting 的子型別 </param>
        private static Settings _GetSettings(Type type)
        {
            Settings settings;
            // A missing entry is built only for Setting subclasses, and any other type leaves
            // settings null. A Setting type with no enabled assets gets an empty record, because
            // the lookup returns an empty group.
            if (!settingDict.TryGetValue(type, out settings)
                && type.IsSubclassOf(typeof(Setting)))
            {
                settings = new Settings(type, settingObjectLookup[type]);
                settingDict[type] = settings;
            }
            return settings;
        }

        public static Setting GetSetting(Type settingType, string key)
        {
            var settings = _GetSettings(settingType);
            Setting setting;
            // A null key returns null instead of reaching the dictionary, which would throw on it.
            if (settings != null && key != null && settings.dict.TryGetValue(key, out setting))
            {
                return setting;
            }
            return null;
        }

        public static TSetting GetSetting<TSetting>(string key)
            where TSetting : Setting
        {
            return (TSetting)GetSetting(typeof(TSetting), key);
        }

        public static IReadOnlyList<Setting> GetSettings(Type settingType)
        {
            var settings = _GetSettings(settingType);
            return settings?.GetList();
        }

        public static IReadOnlyList<TSetting> GetSettings<TSetting>()
            where TSetting : Setting
        {
            var settings = _GetSettings(typeof(TSetting));
            return settings?.GetList<TSetting>();
        }

        public static string[] GetNameArray(Type settingType)
        {
            var settings = _GetSettings(settingType);
            // Names follow the dictionary's key order, which is the same order the list was filled
            // in from Values.
            return settings?.Names;
        }

        public static string[] GetNameArray<TSetting>()
            where TSetting : Setting
        {
            return GetNameArray(typeof(TSetting));
        }

        public static IEnumerable<TSetting> GetSettings<TSetting>(Func<TSetting,bool> predicate)
            where TSetting : Setting
        {
            return GetSettings<TSetting>().Where(predicate);
        }


        //-- Debug -------------------------------------------------------------

        static StringBuilder sb = new StringBuilder();

        /// <summary>
        /// Writes the type name with its setting count, then one SettingName per line, as a single
        /// log entry; the shared builder is cleared before and after.
        /// </summary>
        public static void LogSettings(Type settingType)
        {
            sb.Clear();
            var settings = GetSettings(settingType);
            sb.AppendLine(string.Format("{0}[{1}]", settingType.Name, settings?.Count ?? 0));
            if (settings != null)
            {
                foreach (var item in settings)
                {
                    sb.AppendLine(item.SettingName);
                }
            }
            UnityEngine.Debug.Log(sb);
            sb.Clear();
        }

        public static void LogSettings<TSetting>()
            where TSetting : Setting
        {
            LogSettings(typeof(TSetting));
        }

        public static void LogAllSettings()
        {
            // Only types requested since the last load are in settingDict, so types never
            // requested are not logged.
            foreach (Type type in settingDict.Keys)
            {
                LogSettings(type);
            }
        }
    }
}
