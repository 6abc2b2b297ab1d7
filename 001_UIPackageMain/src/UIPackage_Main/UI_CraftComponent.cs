/*
 * Shows one building in a crafting recipe: its name, icon, owned count and highlight state. It
 * also shows a shared tooltip card while the pointer is over it. UpdateUI stores the localized
 * name and description. The roll-over handler copies them into the popup owned by the construction
 * view, and roll-out hides the tooltip.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UISystem;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_CraftComponent : GButton
    {
        public Controller m_c_highlight;
        public Controller m_c_highlightBackboard;
        public GTextField m_label_name;
        public GTextField m_label_count;
        public Transition m_t0;
        public const string URL = "ui://oky0ubd1lq2417";
        /// <summary>
        /// Each access reads the popup from the UI manager, so every craft component writes into
        /// the same single tooltip instance.
        /// </summary>
        public UI_Item_Handful_Amplify ui_Item_Handful_Amplify => UIManager.Inst.UIView_Game_Construction._Popup_Item_Handful_Amplify;
        public static UI_CraftComponent CreateInstance()
        {
            return (UI_CraftComponent)UIPackage.CreateObject("UIPackage_Main", "CraftComponent");
        }

        public UI_CraftComponent()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_c_highlight = GetControllerAt(0);
            m_c_highlightBackboard = GetControllerAt(1);
            m_label_name = (GTextField)GetChildAt(5);
            m_label_count = (GTextField)GetChildAt(6);
            m_t0 = GetTransitionAt(0);
            OnCreate();
        }

        /// <summary>
        /// Hover handlers are added once, after the children exist, so the roll-over can use the
        /// bound fields and stored texts.
        /// </summary>
        private void OnCreate()
        {
            this.onRollOver.Add(OnRollOver);
            this.onRollOut.Add(OnRollOut);
        }
        /// <summary>
        /// Index 1 selects the highlighted state and index 0 the normal state.
        /// </summary>
        public void SetHightLight(bool hightlight)
        {
            m_c_highlight.SetSelectedIndex(hightlight? 1 : 0);
        }

        /// <summary>
        /// Must run before the first roll-over, because the tooltip reads the name and description
        /// stored here.
        /// </summary>
        public void UpdateUI(string settingName,string icon,int count,bool hightlight)
        {
            m_label_name.text = settingName;
            this.icon= icon;
            // A count of zero or less shows an empty label and index 0 on the backboard
            // controller. For example, a count of 3 shows "3" and selects backboard index 1.
            m_label_count.text = count > 0 ? count.ToString() : "";
            m_c_highlightBackboard.selectedIndex = count > 0 ? 1 : 0;
            m_c_highlight.selectedIndex = hightlight ? 1 : 0;
            DataSystem.TextSetting textSetting = null;
            Main.Game.LanguageSetting?.Texts_Building.TryGetValue(settingName, out textSetting);
            _settingName = settingName;
            // Uses ?? rather than an empty check, so a text entry with an empty ShowName shows as
            // empty. For example, with no entry for "Wall", the name is "Wall" and the description
            // is "Wall_Description".
            _showName = textSetting?.ShowName ?? settingName;
            _desc = textSetting?.Description_Effect ?? settingName + "_Description";
        }
        private string _showName;
        private string _settingName;
        private string _desc;
        /// <summary>
        /// Overwrites the shared popup's name, description and icon with this entry's values, then
        /// shows it as the tooltip window.
        /// </summary>
        public void OnRollOver()
        {
            ui_Item_Handful_Amplify.m_Label_Name.text = _showName;
            ui_Item_Handful_Amplify.m_Label_Desc.text = _desc;
            ui_Item_Handful_Amplify.icon = icon;
            // Crafting entries borrow the equipment card style.
            ui_Item_Handful_Amplify.m_Controller_CardType.selectedIndex = (int)Item.Categorys.Equipment;
            GRoot.inst.ShowTooltipsWin(ui_Item_Handful_Amplify);

        }

        private void OnRollOut()
        {
            GRoot.inst.HideTooltips();
        }
    }
}
