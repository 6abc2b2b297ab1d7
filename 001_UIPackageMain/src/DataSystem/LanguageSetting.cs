/*
 * Builds the per-language lookup tables for one language. The serialized object holds lists of
 * text, keyword and dialog entries, one list per area: building, monster, equipment, tile group,
 * system plugin, UI, keywords and dialogs. Init turns each list into a read-only dictionary keyed
 * by the entry's Key. Callers then look text up by key through the Texts_*, Keywords and Dialogs
 * properties, or through GetShowNameFromTexts_UI. These properties stay unset until Init has run.
 */
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Utility;
using Utility.DataStructure;
using Utility.DataSystem;
using Utility.Serializable;

namespace DataSystem
{
    public class LanguageSetting : Setting<LanguageSettingObject>
    {
        public string ShowName => SettingObject.showName;

        public TextAsset GUI_Text => SettingObject.gui_Text;

        public ReadOnlyDictionary<string, TextSetting> Texts_Building { get; private set; }
        public ReadOnlyDictionary<string, TextSetting> Texts_Monster { get; private set; }
        public ReadOnlyDictionary<string, TextSetting> Texts_Equipment { get; private set; }
        public ReadOnlyDictionary<string, TextSetting> Texts_TileGroup { get; private set; }
        public ReadOnlyDictionary<string, TextSetting> Texts_SystemPlugin { get; private set; }
        public ReadOnlyDictionary<string, TextSetting> Texts_UI { get; private set; }
        public ReadOnlyDictionary<string, KeyWordSetting> Keywords { get; private set; }
        public ReadOnlyDictionary<string, DialogSetting> Dialogs { get; private set; }

        /// <summary>
        /// Returns the UI entry's ShowName, or the key itself when no entry exists or the stored
        /// entry is null. A missing translation therefore shows the raw key rather than failing.
        /// </summary>
        public string GetShowNameFromTexts_UI(string key)
        {
            if(this.Texts_UI.TryGetValue(key,out var value) && value != null)
            {
                return value.ShowName;
            }
            return key;
        }

        /// <summary>
        /// Enumerable.ToDictionary throws if two entries in the same list share a Key or a Key is
        /// null. So each list needs unique, non-null keys, though the same key may appear in
        /// different lists.
        /// </summary>
        protected override void Init()
        {
            this.Texts_Building = this.SettingObject.textSettings_building
                .TakeSettings().ToDictionary(s => s.Key).ToReadOnly();

            this.Texts_Monster = this.SettingObject.textSettings_monster
                .TakeSettings().ToDictionary(s => s.Key).ToReadOnly();

            this.Texts_Equipment = this.SettingObject.textSettings_equipment
                .TakeSettings().ToDictionary(s => s.Key).ToReadOnly();

            this.Texts_TileGroup = this.SettingObject.textSettings_tilegroup
                .TakeSettings().ToDictionary(s => s.Key).ToReadOnly();

            this.Texts_SystemPlugin = this.SettingObject.textSettings_systemPlugin
                .TakeSettings().ToDictionary(s => s.Key).ToReadOnly();

            this.Texts_UI = this.SettingObject.textSettings_UI
                .TakeSettings().ToDictionary(s => s.Key).ToReadOnly();

            this.Keywords = this.SettingObject.keywords.TakeSettings()
                .ToDictionary(s => s.Key).ToReadOnly();

            this.Dialogs = this.SettingObject.dialogSettings.TakeSettings()
                .ToDictionary(s => s.Key).ToReadOnly();
        }
    }
}
