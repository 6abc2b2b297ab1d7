/*
 * Wraps a main-menu sub item label and caches its left and right arrow buttons, children 2 and 3
 * of the package layout; it adds no handlers of its own.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
    public class UI_MainMenu_SubRightItem : GLabel
    {
        public GButton m_Btn_LeftArrow;
        public GButton m_Btn_RightArrow;
        public const string URL = "ui://oky0ubd1maox5w";

        public static UI_MainMenu_SubRightItem CreateInstance()
        {
            return (UI_MainMenu_SubRightItem)UIPackage.CreateObject("UIPackage_Main", "MainMenu_SubRightItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Btn_LeftArrow = (GButton)GetChildAt(2);
            m_Btn_RightArrow = (GButton)GetChildAt(3);
        }
    }
}
