/*
 * Wraps a progress point component and exposes its state controller, which callers switch to show
 * the point's state.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Component_ProgressPoint : GComponent
    {
        public Controller m_Controller_State;
        public const string URL = "ui://oky0ubd1cfhb9ou";

        public static UI_Component_ProgressPoint CreateInstance()
        {
            return (UI_Component_ProgressPoint)UIPackage.CreateObject("UIPackage_Main", "Component_ProgressPoint");
        }

        public UI_Component_ProgressPoint()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Index 0 is the first controller defined on the component in the package, so the
            // binding breaks if controllers are reordered there.
            m_Controller_State = GetControllerAt(0);
        }
    }
}
