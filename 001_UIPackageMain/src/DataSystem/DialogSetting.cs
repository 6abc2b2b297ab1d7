/*
 * Holds one dialog entry's key and text as serializable data, read back through DialogSetting's
 * Key and Text properties.
 */
using System;
using Utility.DataSystem;


namespace DataSystem
{
    [Serializable]
    public class DialogSettingObject : SettingObject<DialogSetting>
    {
        public string key;
        public string text;

    }
    public class DialogSetting : Setting<DialogSettingObject>
    {
        public string Key => this.SettingObject.key;
        public string Text => this.SettingObject.text;
    }
}
