/*
 * Shows one equipment item as the icon of a backpack button. UpdateUI stores the item, then points
 * the icon at a resource in the main package named after the item's setting name. When no such
 * resource exists, it uses the fallback equipment icon instead.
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
    public class UI_Button_BackpackItem : GButton
    {
        public GImage m_img_BG;
        public const string URL = "ui://oky0ubd1z2mkia";
        
        public static UI_Button_BackpackItem CreateInstance()
        {
            return (UI_Button_BackpackItem)UIPackage.CreateObject("UIPackage_Main", "Button_BackpackItem");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            m_img_BG = (GImage)GetChildAt(0);
            OnCreate();
        }

        #region CustomCode

        private void OnCreate()
        {
        }

        public EquipmentSystem.Equipment item;
        public void UpdateUI(EquipmentSystem.Equipment item)
        {
            // The item is stored before the null check, so a null item still replaces the previous
            // one while the icon keeps its old value.
            this.item = item;
            DataSystem.TextSetting text = null;
            if (item?.Setting.SettingName == null)
            {
                return;
            }
            Main.Game.LanguageSetting?.Texts_Equipment.TryGetValue(item.Setting.SettingName, out text);
            // The URL is the prefix, the package name, a slash and the setting name.
            icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + item.Setting.SettingName;
            if (!FairyGUIEX.IsResourceExist(UIManager.PackageName_Main, item.Setting.SettingName))
            {
                icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + UIManager.FallbackEquipmentIcon;
            }
        }

        #endregion
    }
}
