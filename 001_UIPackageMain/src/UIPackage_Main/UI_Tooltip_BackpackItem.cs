/*
 * Tooltip label showing a title and one description, either looked up by setting name in the
 * current language's equipment texts or passed in directly.
 */
using FairyGUI;
using DataSystem;
using UISystem;
using UnityEngine;

namespace UIPackage_Main
{
    public partial class UI_Tooltip_BackpackItem : GLabel
    {
        #region UI
        
        public GTextField m_TextField_Desc;


        public const string URL = "ui://oky0ubd1l5ht9iz";

        public static UI_Tooltip_BackpackItem CreateInstance()
        {
            return (UI_Tooltip_BackpackItem)UIPackage.CreateObject("UIPackage_Main", "Tooltip_BackpackItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_TextField_Desc = (GTextField)GetChildAt(2);

            OnCreate();
        }

        #endregion

        #region Method

        /// <summary>
        /// 建構時的程式、方法
        /// </summary>
        private void OnCreate()
        {

        }

        #endregion

        #region UI Update

        public void UpdateUI(string settingName)
        {
            // A null name returns without touching the label; an empty one is still looked up.
            if (settingName is null)
            {
                return;
            }

            TextSetting textSetting = null;

            Main.Game.LanguageSetting?.Texts_Equipment.TryGetValue(settingName, out textSetting);

            // Only a null ShowName falls back to the setting name; an empty one is shown blank.
            title = textSetting?.ShowName ?? settingName;

            m_TextField_Desc.text = textSetting?.Description_Effect ?? settingName + "_Description";
        }

        /// <summary>
        /// Sets both texts exactly as given, with no lookup or fallback.
        /// </summary>
        public void UpdateUI(string panelTitle, string desc)
        {
            title = panelTitle;

            m_TextField_Desc.text = desc;
        }

        #endregion
    }
}
