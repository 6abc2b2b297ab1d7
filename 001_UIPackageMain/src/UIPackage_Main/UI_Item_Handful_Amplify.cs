/*
 * Wraps the enlarged card popup that hand cards and craft components fill and show as a tooltip.
 * It exposes the side and card type controllers, the name and description labels, and two
 * transitions.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Item_Handful_Amplify : GButton
    {
        public Controller m_c_side;
        public Controller m_Controller_CardType;
        public GTextField m_Label_Name;
        public GTextField m_Label_Desc;
        public Transition m_t0;
        public Transition m_t1;
        public const string URL = "ui://oky0ubd1p2h49im";

        public static UI_Item_Handful_Amplify CreateInstance()
        {
            return (UI_Item_Handful_Amplify)UIPackage.CreateObject("UIPackage_Main", "Item_Handful_Amplify");
        }

        public UI_Item_Handful_Amplify()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Controller 1 is not bound; the card type controller is at position 2.
            m_c_side = GetControllerAt(0);
            m_Controller_CardType = GetControllerAt(2);
            // Hand cards and craft components write their texts into these two labels before the
            // popup is shown.
            m_Label_Name = (GTextField)GetChildAt(1);
            m_Label_Desc = (GTextField)GetChildAt(2);
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
        }
    }
}
