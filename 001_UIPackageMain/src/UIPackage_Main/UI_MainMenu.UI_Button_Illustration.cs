/*
 * Binds the illustration button's sub-item controller, inner button, right-side sub item and two
 * transitions after the package XML builds it. CreateInstance creates the button from
 * UIPackage_Main and casts it.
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
    public class UI_Button_Illustration : GButton
    {
        public Controller m_Controller_SubItem;
        public GButton m_Btn_ConcreteItem;
        public UI_MainMenu_SubRightItem m_Label_Difficulty;
        public Transition m_t0;
        public Transition m_t1;
        public const string URL = "ui://oky0ubd1c8549t7";
        
        public static UI_Button_Illustration CreateInstance()
        {
            return (UI_Button_Illustration)UIPackage.CreateObject("UIPackage_Main", "Button_Illustration");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            m_Controller_SubItem = GetControllerAt(1);
            m_Btn_ConcreteItem = (GButton)GetChildAt(1);
            // Each binding uses a fixed position, so moving children in the package changes what
            // these fields hold.
            m_Label_Difficulty = (UI_MainMenu_SubRightItem)GetChildAt(2);
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
        }
    }
}
