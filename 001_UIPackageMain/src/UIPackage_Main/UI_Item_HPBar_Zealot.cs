/*
 * Wraps a zealot HP bar and exposes its die and reset transitions for callers to play.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Item_HPBar_Zealot : GComponent
    {
        public Transition m_Transition_Die;
        public Transition m_Transition_Reset;
        public const string URL = "ui://oky0ubd1rogf9ny";

        public static UI_Item_HPBar_Zealot CreateInstance()
        {
            return (UI_Item_HPBar_Zealot)UIPackage.CreateObject("UIPackage_Main", "Item_HPBar_Zealot");
        }

        public UI_Item_HPBar_Zealot()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // The die transition is at position 0 and the reset transition at position 1 in the
            // package.
            m_Transition_Die = GetTransitionAt(0);
            m_Transition_Reset = GetTransitionAt(1);
        }
    }
}
