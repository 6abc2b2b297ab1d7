/*
 * Wraps the drop level item and exposes its single controller for callers to switch its state.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Item_DropLevel : GComponent
    {
        public Controller m_c1;
        public const string URL = "ui://oky0ubd1m4jf7m";

        public static UI_Item_DropLevel CreateInstance()
        {
            return (UI_Item_DropLevel)UIPackage.CreateObject("UIPackage_Main", "Item_DropLevel");
        }

        public UI_Item_DropLevel()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // The controller is the first one defined on the component in the package.
            m_c1 = GetControllerAt(0);
        }
    }
}
