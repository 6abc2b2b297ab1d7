/*
 * Wraps the exclamation mark component and exposes its state controller and three transitions for
 * sustaining, showing and hiding it. Callers drive the mark through these fields after the base
 * class builds it from XML.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Component_ExclamationMark : GComponent
    {
        public Controller m_Controller_ExclamationState;
        public Transition m_Transition_Sustain;
        public Transition m_Transition_Show;
        public Transition m_Transition_Hide;
        public const string URL = "ui://oky0ubd1hohb9o4";

        public static UI_Component_ExclamationMark CreateInstance()
        {
            return (UI_Component_ExclamationMark)UIPackage.CreateObject("UIPackage_Main", "Component_ExclamationMark");
        }

        public UI_Component_ExclamationMark()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // The controller and the transitions are fetched by their position in the package.
            // Each field depends on the package keeping its transitions in sustain, show, hide
            // order.
            m_Controller_ExclamationState = GetControllerAt(0);
            m_Transition_Sustain = GetTransitionAt(0);
            m_Transition_Show = GetTransitionAt(1);
            m_Transition_Hide = GetTransitionAt(2);
        }
    }
}
