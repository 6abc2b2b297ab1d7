/*
 * Binds the draw-card button's notification controller and two transitions after the package XML
 * builds it. Nothing else is added to the base button.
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
    public class UI_Button_DrawCard : GButton
    {
        public Controller m_Controller_Notification;
        public Transition m_t0;
        public Transition m_t1;
        public const string URL = "ui://oky0ubd1maox67";
        
        public static UI_Button_DrawCard CreateInstance()
        {
            return (UI_Button_DrawCard)UIPackage.CreateObject("UIPackage_Main", "Button_DrawCard");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            // Controller index 1 and transition indexes 0 and 1 follow the order in the package.
            m_Controller_Notification = GetControllerAt(1);
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
        }
    }
}
