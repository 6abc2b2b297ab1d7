/*
 * Binds the start-battle button's controller for the drawn-card state after the package XML builds
 * the button. CreateInstance creates the button from UIPackage_Main and casts it.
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
    public class UI_Button_StartBattle : GButton
    {
        public Controller m_Controller_HasDrawnCard;
        public const string URL = "ui://oky0ubd1lv1tg";
        
        public static UI_Button_StartBattle CreateInstance()
        {
            return (UI_Button_StartBattle)UIPackage.CreateObject("UIPackage_Main", "Button_StartBattle");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            // The controller is read from index 1 of the button's controllers.
            m_Controller_HasDrawnCard = GetControllerAt(1);
        }
    }
}
