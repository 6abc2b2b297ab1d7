/*
 * Binds the monster-info button's exclamation controller, exclamation mark child and two
 * transitions once the package XML has built the button. CreateInstance creates it from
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
    public class UI_Button_MonsterInfo : GButton
    {
        public Controller m_Controller_ShowExclamation;
        public UI_Component_ExclamationMark m_Component_ExclamationMark;
        public Transition m_t0;
        public Transition m_t1;
        public const string URL = "ui://oky0ubd1ckkq3j";
        
        public static UI_Button_MonsterInfo CreateInstance()
        {
            return (UI_Button_MonsterInfo)UIPackage.CreateObject("UIPackage_Main", "Button_MonsterInfo");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            m_Controller_ShowExclamation = GetControllerAt(1);
            // Child 1 must be an exclamation mark component, or this cast throws.
            m_Component_ExclamationMark = (UI_Component_ExclamationMark)GetChildAt(1);
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
        }
    }
}
