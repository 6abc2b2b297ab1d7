/*
 * Binds the continue-game button's sub-item controller, inner button and two transitions by their
 * positions in the package layout once the XML has built it. CreateInstance creates the button
 * from UIPackage_Main and casts it.
 */
using UnityEngine;
using DataSystem;
using Utility.DataSystem;
using Utility;
using FairyGUI;
using FairyGUI.Utils;
using UISystem;
using Fields;
using Utility.PoolSystem;
using EquipmentSystem;
using StatusSystem;
using UnityEngine.Events;
using Priority_Queue;

namespace UIPackage_Main
{
    public class UI_Button_ContinueGame : GButton
    {
        public Controller m_Controller_SubItem;
        public GButton m_Btn_ConcreteItem;
        public Transition m_t0;
        public Transition m_t1;
        public const string URL = "ui://oky0ubd1vo7h9un";
        
        public static UI_Button_ContinueGame CreateInstance()
        {
            return (UI_Button_ContinueGame)UIPackage.CreateObject("UIPackage_Main", "Button_ContinueGame");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            // These indexes must match the package: controller 1, child 1, and transitions 0 and
            // 1.
            m_Controller_SubItem = GetControllerAt(1);
            m_Btn_ConcreteItem = (GButton)GetChildAt(1);
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
        }
    }
}
