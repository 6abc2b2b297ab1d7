/*
 * Binds the level-arrival notification's single type controller from controller index 0 of its
 * package layout; no other children are bound and no behaviour is added.
 */
using FairyGUI;

namespace UIPackage_Main
{
    public class UI_UIPanel_LevelArrivalNotification : GComponent
    {
        public Controller m_Controller_Type;
        public const string URL = "ui://oky0ubd1vccg9mf";

        public static UI_UIPanel_LevelArrivalNotification CreateInstance()
        {
            return (UI_UIPanel_LevelArrivalNotification)UIPackage.CreateObject("UIPackage_Main", "UIPanel_LevelArrivalNotification");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_Controller_Type = GetControllerAt(0);
        }
    }
}
