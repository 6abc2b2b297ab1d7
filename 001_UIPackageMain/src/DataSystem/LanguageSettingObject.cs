/*
 * Serialized language asset paired with LanguageSetting: a display name, a GUI text asset, and
 * separate lists of text setting objects for buildings, monsters, equipment, tile groups, system
 * plugins and UI, plus keyword and dialog setting objects. It holds data only, with no logic of
 * its own.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility.DataSystem;

namespace DataSystem
{
    public class LanguageSettingObject : SettingScriptableObject<LanguageSetting>
    {
        public string showName;
        public TextAsset gui_Text;
        
        public List<TextSettingObject> textSettings_building = new List<TextSettingObject>();
        public List<TextSettingObject> textSettings_monster = new List<TextSettingObject>();
        public List<TextSettingObject> textSettings_equipment = new List<TextSettingObject>();
        public List<TextSettingObject> textSettings_tilegroup = new List<TextSettingObject>();
        public List<TextSettingObject> textSettings_systemPlugin = new List<TextSettingObject>();

        public List<TextSettingObject> textSettings_UI = new List<TextSettingObject>();
        public List<KeyWordSettingObject> keywords = new List<KeyWordSettingObject>();
        public List<DialogSettingObject> dialogSettings = new List<DialogSettingObject>();
    }
}
