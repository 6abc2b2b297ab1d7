/*
 * Binds the backpack button's notification controller and exclamation mark child after the package
 * XML builds it. The button adds no behavior of its own.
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
    public class UI_Button_Backpack : GButton
    {
        public Controller m_Controller_Notification;
        public UI_Component_ExclamationMark m_Component_ExclamationMark;
        public const string URL = "ui://oky0ubd1ttxghm";
        
        public static UI_Button_Backpack CreateInstance()
        {
            return (UI_Button_Backpack)UIPackage.CreateObject("UIPackage_Main", "Button_Backpack");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            // Controller index 1 and child index 1 are positions in the package layout, and both
            // bindings depend on that layout.
            m_Controller_Notification = GetControllerAt(1);
            m_Component_ExclamationMark = (UI_Component_ExclamationMark)GetChildAt(1);
        }
    }
}
