/*
 * Wraps the supply-level upgrade cost label and caches its color controller, the first controller
 * in the package layout, so callers can switch its page once ConstructFromXML has run.
 */
using DataSystem;
using FairyGUI;
using FairyGUI.Utils;
using UISystem;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Label_UpgradeSupplyLevelCost : GLabel
    {
        public Controller m_Controller_Color;
        public const string URL = "ui://oky0ubd1mnw782";

        public static UI_Label_UpgradeSupplyLevelCost CreateInstance()
        {
            return (UI_Label_UpgradeSupplyLevelCost)UIPackage.CreateObject("UIPackage_Main",
                                                                           "Label_UpgradeSupplyLevelCost");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Controller_Color = GetControllerAt(0);
        }
    }
}
