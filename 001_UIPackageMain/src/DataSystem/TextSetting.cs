/*
 * Serializable text entry with a key, a display name and three description fields. TextSetting
 * exposes them read-only. LanguageSetting indexes these entries by Key into its per-area
 * dictionaries, and GetShowNameFromTexts_UI reads ShowName from them.
 */
using UnityEngine;
using System;
using Utility.DataSystem;

namespace DataSystem
{
    [Serializable]
    public class TextSettingObject : SettingObject<TextSetting>
    {
        public string key;
        public string showName;
        public string description;
        public string description_effect;
        public string description_effect2;

    }
    public class TextSetting : Setting<TextSettingObject>
    {
        public string Key => this.SettingObject.key;
        public string ShowName => this.SettingObject.showName;
        public string Description => this.SettingObject.description;
        public string Description_Effect => this.SettingObject.description_effect;
        public string Description_Effect2 => this.SettingObject.description_effect2;
    }
}
