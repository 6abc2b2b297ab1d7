/*
 * Wraps the display mode combo box popup and exposes the list inside it, which is bound after the
 * component is constructed from XML.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_ComboBox_DisplayMode_popup : GComponent
    {
        public GList m_list;
        public const string URL = "ui://oky0ubd1s5207b";

        public static UI_ComboBox_DisplayMode_popup CreateInstance()
        {
            return (UI_ComboBox_DisplayMode_popup)UIPackage.CreateObject("UIPackage_Main", "ComboBox_DisplayMode_popup");
        }

        public UI_ComboBox_DisplayMode_popup()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // The child at position 1 is cast to a list; a different child order in the package
            // makes this cast throw.
            m_list = (GList)GetChildAt(1);
        }
    }
}
