/*
 * Binds the final-challenge button's sub-item controller, inner button and two transitions by
 * position after the package XML builds it. CreateInstance creates the button from UIPackage_Main
 * and casts it.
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
    public class UI_Button_FinalChallenge : GButton
    {
        public Controller m_Controller_SubItem;
        public GButton m_Btn_ConcreteItem;
        public Transition m_t0;
        public Transition m_t1;
        public const string URL = "ui://oky0ubd1g4e0ax";
        
        public static UI_Button_FinalChallenge CreateInstance()
        {
            return (UI_Button_FinalChallenge)UIPackage.CreateObject("UIPackage_Main", "Button_FinalChallenge");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            m_Controller_SubItem = GetControllerAt(1);
            // The cast to GButton needs a button at child position 1 in the package.
            m_Btn_ConcreteItem = (GButton)GetChildAt(1);
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
        }
    }
}
