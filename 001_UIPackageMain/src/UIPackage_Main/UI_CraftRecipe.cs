/*
 * Shows one crafting recipe as a product slot and up to four component slots, and crafts the
 * product when its slot is clicked. UpdateUI reads the BuildingCraftSetting property, so that must
 * be set first. For each building it passes the combined count on the terrain and in the
 * inventory, plus a highlight flag, to each UI_CraftComponent. After a successful craft, an open
 * building panel is closed by a simulated click on its close button.
 */
using DataSystem;
using FairyGUI;
using FairyGUI.Utils;
using System.Collections.Generic;
using System.Numerics;
using UISystem;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_CraftRecipe : GComponent
    {
        public UI_CraftComponent m_product;
        public UI_CraftComponent m_Component_0;
        public UI_CraftComponent m_Component_1;
        public UI_CraftComponent m_Component_2;
        public UI_CraftComponent m_Component_3;
        public const string URL = "ui://oky0ubd1lq2416";
        /// <summary>
        /// Holds the component slots in display order; the index here matches the index into the
        /// recipe's Components list.
        /// </summary>
        List<UI_CraftComponent> ui_components;
        public static UI_CraftRecipe CreateInstance()
        {
            return (UI_CraftRecipe)UIPackage.CreateObject("UIPackage_Main", "CraftRecipe");
        }
        /// <summary>
        /// Read from the construction view on each access; its IsHighlight delegate decides which
        /// slots are highlighted.
        /// </summary>
        private UI_UIPanel_DrawCard UI_DrawCard => UIManager.Inst.UIView_Game_Construction.m_UIPanel_DrawCard;
        public UI_CraftRecipe()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_product = (UI_CraftComponent)GetChildAt(1);
            m_Component_0 = (UI_CraftComponent)GetChildAt(2);
            m_Component_1 = (UI_CraftComponent)GetChildAt(3);
            m_Component_2 = (UI_CraftComponent)GetChildAt(4);
            m_Component_3 = (UI_CraftComponent)GetChildAt(5);
            OnCreate();
        }

        private void OnCreate()
        {
            // Built after the children are bound in ConstructFromXML, so the list holds the bound
            // slots rather than nulls.
            ui_components = new()
            { m_Component_0, m_Component_1, m_Component_2, m_Component_3 };
            m_product.onClick.Add(OnClick_Product);
        }
        /// <summary>
        /// Must be assigned before UpdateUI or a product click, because both read it without a null
        /// check.
        /// </summary>
        public DataSystem.BuildingCraftSetting BuildingCraftSetting { get; set; }
        private void OnClick_Product()
        {
            // The construction system decides whether the craft succeeds; the panel is touched
            // only when it returns true.
            if(Main.Game.Construction.TryCraftWithSelectedBuilding(BuildingCraftSetting))
            {
                if (UIManager.Inst.UIView_Game_Construction.m_UIPanel_Building.visible)
                {
                    // Clicking the close button through a simulated click runs the button's own
                    // close handlers instead of only hiding the panel.
                    UISystem.FairyGUIEX.SimulateClick(UIManager.Inst.UIView_Game_Construction.m_UIPanel_Building.m_Button_Close, true, true);
                }
            }
        }
        public void UpdateUI()
        {
            int count;

            // The loop runs over the four slots, not over the recipe. For example, with 2 recipe
            // components, slots 0 and 1 are filled and slots 2 and 3 are hidden. Components beyond
            // the fourth are not shown.
            for (int i = 0; i < ui_components.Count; i++)
            {
                var ui_CraftComponent = ui_components[i];
                if (i < BuildingCraftSetting.Components.Count)
                {
                    ui_CraftComponent.visible = true;
                    var buildingSetting = BuildingCraftSetting.Components[i];
                    // The shown count adds buildings placed on the terrain to those held in the
                    // inventory; for example, 2 placed and 1 held shows 3.
                    count = Main.Terrain.Data.BuildingRefs_BySetting.GetCount(buildingSetting);
                    count += Main.Game.Inventory.GetCount(buildingSetting);
                    string settingName = buildingSetting.SettingName;
                    string icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + buildingSetting.SettingName;
                    // When the draw card panel has no highlight delegate, the slot is shown
                    // unhighlighted.
                    ui_CraftComponent.UpdateUI(settingName, icon, count, UI_DrawCard.IsHighlight?.Invoke(buildingSetting) ?? false);
                }
                else
                {
                    ui_CraftComponent.visible = false;
                }
            }
            // The product count uses the same terrain plus inventory sum as the component slots.
            count = Main.Terrain.Data.BuildingRefs_BySetting.GetCount(BuildingCraftSetting.Product);
            count += Main.Game.Inventory.GetCount(BuildingCraftSetting.Product);
            m_product.UpdateUI(
                BuildingCraftSetting.Product.SettingName,
                UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + BuildingCraftSetting.Product.SettingName,
                count, UI_DrawCard.IsHighlight?.Invoke(BuildingCraftSetting.Product) ?? false
                );
        }
    }
}
