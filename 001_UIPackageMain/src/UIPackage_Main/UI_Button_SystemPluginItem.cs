/*
 * Binds a list button to one system plugin and shows that plugin's name in the button title.
 * UpdateUI keeps the plugin and looks its name up in the current language texts. If no text is
 * found, or the shown name is empty, the title falls back to the plugin's setting name.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Button_SystemPluginItem : GButton
    {
        public Controller m_Controller_State;
        public Controller m_Controller_OddEven;
        public const string URL = "ui://oky0ubd1z2mkid";

        public SystemPluginSystem.SystemPlugin systemPlugin;

        public static UI_Button_SystemPluginItem CreateInstance()
        {
            return (UI_Button_SystemPluginItem)UIPackage.CreateObject("UIPackage_Main", "Button_SystemPluginItem");
        }

        public UI_Button_SystemPluginItem()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Controllers are fetched by their position in the package layout, so reordering
            // controllers in the package changes which one each field holds.
            m_Controller_State = GetControllerAt(1);
            m_Controller_OddEven = GetControllerAt(2);
            OnCreate();
        }

        private void OnCreate()
        {

        }

        public void UpdateUI(SystemPluginSystem.SystemPlugin systemPlugin)
        {
            this.systemPlugin = systemPlugin;
            // The text setting stays null when no language setting is loaded, because the
            // null-conditional call skips the lookup.
            DataSystem.TextSetting textSetting = null;
            Main.Game.LanguageSetting?.Texts_SystemPlugin
                .TryGetValue(systemPlugin.Setting.SettingName, out textSetting);

            // The title falls back on empty as well as on null, so a text entry with ShowName ""
            // still shows the setting name.
            title = string.IsNullOrEmpty(textSetting?.ShowName)? systemPlugin.Setting.SettingName : textSetting?.ShowName;
        }
    }
}
