/*
 * Binds the supply-count button's two images and three transitions after the package XML builds
 * it. OnCreate then marks the button as selected.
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
    public class UI_Button_SupplyCount : GButton
    {
        public GImage m_img_Left;
        public GImage m_img_Right;
        public Transition m_Transition_Show;
        public Transition m_Transition_TearOff;
        public Transition m_Transition_TearOffThenShow;
        public const string URL = "ui://oky0ubd1ttxghl";
        
        public static UI_Button_SupplyCount CreateInstance()
        {
            return (UI_Button_SupplyCount)UIPackage.CreateObject("UIPackage_Main", "Button_SupplyCount");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            m_img_Left = (GImage)GetChildAt(0);
            // Child 1 is skipped; the two images are the children at positions 0 and 2.
            m_img_Right = (GImage)GetChildAt(2);
            m_Transition_Show = GetTransitionAt(0);
            m_Transition_TearOff = GetTransitionAt(1);
            m_Transition_TearOffThenShow = GetTransitionAt(2);
            OnCreate();
        }

        #region CustomCode

        private void OnCreate()
        {
            // Runs during construction, so every new instance begins in the selected state until
            // other code changes it.
            this.selected = true;
        }

        #endregion
    }
}
