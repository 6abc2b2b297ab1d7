/*
 * Wraps the gain chip component and exposes its chip image and its single transition once the
 * layout is built from XML.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Component_GainChip : GComponent
    {
        public GImage m_Image_Chip;
        public Transition m_t0;
        public const string URL = "ui://oky0ubd1snsl9jw";

        public static UI_Component_GainChip CreateInstance()
        {
            return (UI_Component_GainChip)UIPackage.CreateObject("UIPackage_Main", "Component_GainChip");
        }

        public UI_Component_GainChip()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Child 6 must be an image in the package layout; otherwise this cast throws during
            // construction.
            m_Image_Chip = (GImage)GetChildAt(6);
            m_t0 = GetTransitionAt(0);
        }
    }
}
