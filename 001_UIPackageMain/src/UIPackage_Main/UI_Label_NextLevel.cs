/*
 * Wraps the next-level label. After ConstructFromXML it caches a level-or-time controller and four
 * text fields for battle time, level, test level and elite level, taken from child indices 0 to 3.
 * It has no logic; callers fill the texts and pick the controller page.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
    public class UI_Label_NextLevel : GLabel
    {
        public Controller m_Controller_LevelOrTime;
        public GTextField m_TextField_BattleTime;
        public GTextField m_TextField_Level;
        public GTextField m_TextField_TestLevel;
        public GTextField m_TextField_EliteLevel;
        public const string URL = "ui://oky0ubd1lv1tk";

        public static UI_Label_NextLevel CreateInstance()
        {
            return (UI_Label_NextLevel)UIPackage.CreateObject("UIPackage_Main", "Label_NextLevel");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Controller_LevelOrTime = GetControllerAt(0);
            m_TextField_BattleTime = (GTextField)GetChildAt(0);
            m_TextField_Level = (GTextField)GetChildAt(1);
            m_TextField_TestLevel = (GTextField)GetChildAt(2);
            m_TextField_EliteLevel = (GTextField)GetChildAt(3);
        }
    }
}
