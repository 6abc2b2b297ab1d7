/*
 * Stores a keyword entry's key, display name and text in a serializable object. KeyWordSetting
 * wraps it and exposes the three fields as read-only properties.
 */
using System;
using Utility.DataSystem;


namespace DataSystem
{
    [Serializable]
    public class KeyWordSettingObject : SettingObject<KeyWordSetting>
    {
        public string key;
        public string showName;
        public string text;

    }
    public class KeyWordSetting : Setting<KeyWordSettingObject>
    {
        public string Key => this.SettingObject.key;
        public string ShowName => this.SettingObject.showName;
        public string Text => this.SettingObject.text;


    }
}
