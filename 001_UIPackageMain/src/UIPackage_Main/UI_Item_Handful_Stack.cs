/*
 * Wraps one card in a hand card's stack and exposes its controllers, name label and transitions.
 * UI_Item_Handful sets its card type controller when the stack is rendered.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Item_Handful_Stack : GButton
    {
        public Controller m_c_side;
        public Controller m_Controller_CardType;
        public GTextField m_Label_Name;
        public Transition m_t0;
        public Transition m_t1;
        public const string URL = "ui://oky0ubd111r19il";

        public static UI_Item_Handful_Stack CreateInstance()
        {
            return (UI_Item_Handful_Stack)UIPackage.CreateObject("UIPackage_Main", "Item_Handful_Stack");
        }

        public UI_Item_Handful_Stack()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_c_side = GetControllerAt(0);
            // The card type is read from controller 2, which UI_Item_Handful's renderer sets to
            // the parent card's type index.
            m_Controller_CardType = GetControllerAt(2);
            m_Label_Name = (GTextField)GetChildAt(4);
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
        }
    }
}
