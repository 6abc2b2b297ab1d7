/*
 * Wraps the red cross tip component and exposes its cross image and its single transition after
 * XML construction.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Component_RedCrossTip : GComponent
    {
        public GImage m_img_RedCross;
        public Transition m_t0;
        public const string URL = "ui://oky0ubd1lwtebl";

        public static UI_Component_RedCrossTip CreateInstance()
        {
            return (UI_Component_RedCrossTip)UIPackage.CreateObject("UIPackage_Main", "Component_RedCrossTip");
        }

        public UI_Component_RedCrossTip()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // The image is child 0 and the transition is transition 0, both by position in the
            // package layout.
            m_img_RedCross = (GImage)GetChildAt(0);
            m_t0 = GetTransitionAt(0);
        }
    }
}
