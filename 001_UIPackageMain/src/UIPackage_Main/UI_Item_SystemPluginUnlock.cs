/*
 * Wraps the plugin unlock button and, once ConstructFromXML has run, caches its state and odd/even
 * controllers from controller indices 1 and 2 of the package layout; it has no logic of its own.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
    public class UI_Item_SystemPluginUnlock : GButton
    {
        public Controller m_Controller_State;
        public Controller m_Controller_OddEven;
        public const string URL = "ui://oky0ubd1cfhb9ot";

        public static UI_Item_SystemPluginUnlock CreateInstance()
        {
            return (UI_Item_SystemPluginUnlock)UIPackage.CreateObject("UIPackage_Main", "Item_SystemPluginUnlock");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Controller_State = GetControllerAt(1);
            m_Controller_OddEven = GetControllerAt(2);
        }
    }
}
