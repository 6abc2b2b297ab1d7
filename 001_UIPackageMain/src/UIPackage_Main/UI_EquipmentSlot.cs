/*
 * Wraps an equipment slot label and exposes the text field that shows the slot's lifetime.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_EquipmentSlot : GLabel
    {
        public GTextField m_label_lifetime;
        public const string URL = "ui://oky0ubd1kst6y";

        public static UI_EquipmentSlot CreateInstance()
        {
            return (UI_EquipmentSlot)UIPackage.CreateObject("UIPackage_Main", "EquipmentSlot");
        }

        public UI_EquipmentSlot()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Child 3 must be a text field in the package layout, or this cast throws during
            // construction.
            m_label_lifetime = (GTextField)GetChildAt(3);
        }
    }
}
