/*
 * Binds the attack info button's background image, its first child, after the package XML builds
 * the button. CreateInstance builds the button from the UIPackage_Main package and casts the
 * result.
 */
using UnityEngine;
using DataSystem;
using Utility.DataSystem;
using Utility;
using FairyGUI;
using FairyGUI.Utils;
using UISystem;
using Fields;
using Utility.PoolSystem;
using EquipmentSystem;
using StatusSystem;
using UnityEngine.Events;
using Priority_Queue;

namespace UIPackage_Main
{
    public class UI_Button_AttackInfo : GButton
    {
        public GImage m_Image_BG;
        public const string URL = "ui://oky0ubd1vaul1c";
        
        public static UI_Button_AttackInfo CreateInstance()
        {
            return (UI_Button_AttackInfo)UIPackage.CreateObject("UIPackage_Main", "Button_AttackInfo");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            // If the child at position 0 is of another type, this explicit cast throws.
            m_Image_BG = (GImage)GetChildAt(0);
        }
    }
}
