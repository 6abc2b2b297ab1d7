/*
 * Wraps the level type label and exposes a level type controller along with standard and elite
 * images.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Item_LevelType : GLabel
    {
        public Controller m_Controller_LevelType;
        public GImage m_GImage_Standard;
        public GImage m_GImage_Elite;
        public const string URL = "ui://oky0ubd1lrge7r";

        public static UI_Item_LevelType CreateInstance()
        {
            return (UI_Item_LevelType)UIPackage.CreateObject("UIPackage_Main", "Item_LevelType");
        }

        public UI_Item_LevelType()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // The controller is at position 0, and the standard and elite images are children 0
            // and 1, in the package layout.
            m_Controller_LevelType = GetControllerAt(0);
            m_GImage_Standard = (GImage)GetChildAt(0);
            m_GImage_Elite = (GImage)GetChildAt(1);
        }
    }
}
