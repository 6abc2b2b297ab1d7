/*
 * Binds a game-over panel's result controller and its main-menu and restart buttons by position in
 * the package layout. Child 0 is left unbound, and no click handlers are attached in this class.
 */
using FairyGUI;

namespace UIPackage_Main
{
    public class UI_UIPanel_GameOver : GComponent
    {
        public Controller m_Controller_Result;
        public GButton m_Btn_MainMenu;
        public GButton m_Btn_Restart;
        public const string URL = "ui://oky0ubd1q3g6v";

        public static UI_UIPanel_GameOver CreateInstance()
        {
            return (UI_UIPanel_GameOver)UIPackage.CreateObject("UIPackage_Main", "UIPanel_GameOver");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_Controller_Result = GetControllerAt(0);
            m_Btn_MainMenu = (GButton)GetChildAt(1);
            m_Btn_Restart = (GButton)GetChildAt(2);
        }
    }
}
