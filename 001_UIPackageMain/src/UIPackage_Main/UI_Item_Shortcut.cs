/*
 * Wraps one shortcut row and exposes the text fields for an action and its key configuration,
 * bound once the layout is built from XML.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Item_Shortcut : GButton
    {
        public GTextField m_TextField_Action;
        public GTextField m_TextField_KeyConfig;
        public const string URL = "ui://oky0ubd1nb7t9ug";

        public static UI_Item_Shortcut CreateInstance()
        {
            return (UI_Item_Shortcut)UIPackage.CreateObject("UIPackage_Main", "Item_Shortcut");
        }

        public UI_Item_Shortcut()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // The action text is child 3 and the key configuration is child 4. Both casts depend
            // on that order in the package layout.
            m_TextField_Action = (GTextField)GetChildAt(3);
            m_TextField_KeyConfig = (GTextField)GetChildAt(4);
            OnCreate();
        }

        private void OnCreate()
        {

        }

        public void Refresh()
        {

        }
    }
}
