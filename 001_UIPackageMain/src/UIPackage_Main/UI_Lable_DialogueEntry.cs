/*
 * Wraps a dialogue entry label and caches its background image, close button and two transitions
 * by index in ConstructFromXML, which also wires the close button to Hide.
 */
using FairyGUI;
using FairyGUI.Utils;
using UISystem;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Lable_DialogueEntry : GLabel
    {
        public GImage     m_img_TipBG;
        public GButton    m_Button_Close;
        public Transition m_t0;
        public Transition m_t1;
        public const string URL = "ui://oky0ubd1d158aq";

        public static UI_Lable_DialogueEntry CreateInstance()
        {
            return (UI_Lable_DialogueEntry)UIPackage.CreateObject("UIPackage_Main", "Lable_DialogueEntry");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_img_TipBG = (GImage)GetChildAt(0);
            m_Button_Close = (GButton)GetChildAt(2);
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
            OnCreate();
        }

        private void OnCreate()
        {
            m_Button_Close.onClick.Add(OnClick_BtnClose);
        }

        private void OnClick_BtnClose()
        {
            Hide();
        }

        /// <summary>
        /// Hide sets visible to false and alpha to 0, so showing the entry again needs both
        /// visibility and alpha restored.
        /// </summary>
        public void Hide()
        {
            visible = false;
            alpha   = 0;
        }
    }
}
