/*
 * Wraps the upgrade supply level button from the main UI package and exposes its colour controller
 * once the layout has been built from XML.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Button_UpgradeSupplyLevel : GButton
    {
        public Controller m_Controller_Color;
        public const string URL = "ui://oky0ubd1kst6x";

        public static UI_Button_UpgradeSupplyLevel CreateInstance()
        {
            return (UI_Button_UpgradeSupplyLevel)UIPackage.CreateObject("UIPackage_Main", "Button_UpgradeSupplyLevel");
        }

        public UI_Button_UpgradeSupplyLevel()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // The controller is taken by position, so its index has to match the controller order
            // in the package.
            m_Controller_Color = GetControllerAt(1);
        }
    }
}
