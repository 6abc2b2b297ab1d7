/*
 * Shows the details of one building and, for turrets, manages their equipment slots. SetBuilding
 * stores a building reference and fills in the name, description, layout and function buttons.
 * OnUpdate then refreshes turret stats and slots every frame. Equipment moves from the backpack
 * panel's SelectedItem into the turret on a slot click or drop, and leaves it on a right-click.
 * Rolling over upgrade or craft previews the result in the embedded upgrade panel. Close and a
 * successful remove both send the construction state machine's Cancel signal.
 */
using System.Linq;
using Fields;
using static FSM_Main;
using UISystem;
using Utility;
using DataSystem;
using EquipmentSystem;
using BuildingSystem;
using Utility.DataSystem;
using Utility.PoolSystem;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_UIPanel_Building : GComponent
    {
        public Controller m_Controller_BuildingType;
        public GTextField m_Label_Desc;
        public GList m_List_EquipmentSlots;
        public GButton m_Button_Close;
        public GTextField m_Label_Name;
        public GTextField m_Label_Id;
        public GTextField m_Label_Attack;
        public GTextField m_Label_AttackInterval;
        public GTextField m_Label_CritChance;
        public GTextField m_Label_CritDamage;
        public GGroup m_Up;
        public GButton m_Btn_Craft;
        public GList m_GList_Functions;
        public GButton m_Btn_Upgrade;
        public GButton m_Btn_Remove;
        public GGroup m_Down;
        public UI_UIPanel_Building_Upgrade m_UIPanel_Building_Upgrade;
        public Transition m_t0;
        public Transition m_t1;
        public const string URL = "ui://oky0ubd1qjt9s";

        public static UI_UIPanel_Building CreateInstance()
            =>  (UI_UIPanel_Building)UIPackage.CreateObject("UIPackage_Main", "UIPanel_Building");

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Controller page 0 is the turret layout and page 1 is the layout for every other
            // building.
            m_Controller_BuildingType = GetControllerAt(0);
            // Children at positions 0, 1 and 11 to 14 are not bound to fields; positions must
            // match the package layout.
            m_Label_Desc = (GTextField)GetChildAt(2);
            m_List_EquipmentSlots = (GList)GetChildAt(3);
            m_Button_Close = (GButton)GetChildAt(4);
            m_Label_Name = (GTextField)GetChildAt(5);
            m_Label_Id = (GTextField)GetChildAt(6);
            m_Label_Attack = (GTextField)GetChildAt(7);
            m_Label_AttackInterval = (GTextField)GetChildAt(8);
            m_Label_CritChance = (GTextField)GetChildAt(9);
            m_Label_CritDamage = (GTextField)GetChildAt(10);
            m_Up = (GGroup)GetChildAt(15);
            m_Btn_Craft = (GButton)GetChildAt(16);
            m_GList_Functions = (GList)GetChildAt(17);
            m_Btn_Upgrade = (GButton)GetChildAt(18);
            m_Btn_Remove = (GButton)GetChildAt(19);
            m_Down = (GGroup)GetChildAt(20);
            m_UIPanel_Building_Upgrade = (UI_UIPanel_Building_Upgrade)GetChildAt(21);
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
            // Runs after binding because it registers handlers on the bound buttons and lists.
            OnCreate();
        }

        #region Building
        /// <summary>
        /// Assigned only by the UPRef overload of SetBuilding, and only for a valid reference; the
        /// Building overload does not change it.
        /// </summary>
        private UPRef<Building> buildingRef;

        #region UpdateUI
        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Re-read every frame, so turret stats follow field changes while the panel is open.
            if (buildingRef.Component is Building building && building != null)
            {
                switch (building.Setting.BuildingType)
                {
                    // Only turrets have per-frame content; core, spawner and any other type do
                    // nothing here.
                    case BuildingSetting.BuildingTypes.Turret:
                        UpdateUI_Turret(building as Building_Turret);
                        break;

                    case BuildingSetting.BuildingTypes.Core:
                    case BuildingSetting.BuildingTypes.Spawner:
                    default:
                        break;
                }
            }
        }

        private void UpdateUI_Turret(Building_Turret turret)
        {
            var turretContext = turret.Context;

            // Setting numItems each frame also re-runs ItemRenderer_EquipmentSlots, so slot
            // contents track equipment changes without a separate refresh.
            m_List_EquipmentSlots.numItems =
                turretContext
                .GetValue(F_Turret.EquimentSlot, FieldComponents.All)
                .AsInt(0);
            m_Label_Attack.SetVar("value", turretContext.GetValue(F_Turret.AttackDamage, FieldComponents.All).ToString("N0")).FlushVars();
            // The P0 format scales by 100, so a chance of 0.25 displays as 25 percent.
            m_Label_CritChance.SetVar("value", turretContext.GetValue(F_Turret.CritChance, FieldComponents.All).ToString("P0")).FlushVars();
            // Adds 1 so the multiplier field reads as total damage: 0.5 becomes 1.5 and displays
            // as 150 percent.
            m_Label_CritDamage.SetVar("value", (turretContext.GetValue(F_Turret.CritDamageMulti, FieldComponents.All).AsFloat(0) + 1).ToString("P0")).FlushVars();
            // Shows up to two decimals: 1.25 stays 1.25 and 2.0 shows as 2.
            m_Label_AttackInterval.SetVar("value", turret.Context.GetAttackInterval().ToString("0.##")).FlushVars();
        }

        public void SetBuilding(UPRef<Building> buildingRef)
        {
            // An invalid reference is ignored and the previously shown building stays.
            if (buildingRef.IsValid)
            {
                this.buildingRef = buildingRef;
                var building = buildingRef.Component;
                SetBuilding(building);
            }
        }

        public void SetBuilding(Building building)
        {
            TextSetting textSetting = null;
            // With no language setting or no entry, textSetting stays null and the labels fall
            // back to the setting name and the name plus _Description.
            Main.Game.LanguageSetting?.Texts_Building.TryGetValue(building.Setting.SettingName, out textSetting);
            m_Label_Id.text = building.Setting.SettingName;
            m_Label_Name.text = textSetting?.ShowName ?? building.Setting.SettingName;
            m_Label_Desc.text = textSetting?.Description_Effect ?? building.Setting.SettingName + "_Description";

            // The cost text is only filled in when the upgrade button is shown.
            m_Btn_Upgrade.visible = building.CanUpgrade;
            if (m_Btn_Upgrade.visible)
                m_Btn_Upgrade.GetTextField().SetVar("count", $"{building.UpgradeCost}").FlushVars();

            // When the selected building reference is not valid, null is passed as the recipe to
            // CanCraftWithSelectedBuilding.
            m_Btn_Craft.visible = building != null && building.HasCraftRecipe && Main.Game.Construction.CanCraftWithSelectedBuilding(Main.Game.Construction.SelectedBuilding.IsValid && Main.Game.Construction.SelectedBuilding.Component != null ? Main.Game.Construction.SelectedBuilding.Component.CraftRecipes.First() : null);


            m_Btn_Remove.visible = building.RemoveType != BuildingSetting.RemoveTypes.CannotRemoveable;

            // Only base and synthesis turrets get the turret layout; other turret types use page
            // 1.
            bool isTurret = building is Building_Turret && (building.Setting.TurretSetting.TurretType == Building_TurretSetting.TurretTypes.BaseTurret
                || building.Setting.TurretSetting.TurretType == Building_TurretSetting.TurretTypes.SynthesisTurret);
            m_Controller_BuildingType.selectedIndex = isTurret ? 0 : 1;

            // The list is rebuilt from the visible buttons only, in the order upgrade, craft,
            // remove, so hidden buttons leave no gaps.
            m_GList_Functions.RemoveChildren();
            if (m_Btn_Upgrade.visible) m_GList_Functions.AddChild(m_Btn_Upgrade);
            if (m_Btn_Craft.visible) m_GList_Functions.AddChild(m_Btn_Craft);
            if (m_Btn_Remove.visible) m_GList_Functions.AddChild(m_Btn_Remove);
        }

        public void OnBuildingReplace(UPRef<Building> from, UPRef<Building> to)
        {
            // Reacts only when the replaced building is the one on display, then shows the
            // replacement through the UPRef overload so buildingRef follows it.
            if (from == buildingRef)
            {
                SetBuilding(to);
            }
        }
        #endregion

        #region UI_Slots_Event

        /// <summary>
        /// Handles both clicks and drops on the slot list and never reads the context. It takes
        /// whatever the backpack has selected rather than the clicked slot.
        /// </summary>
        public void OnItemClicked_EquipmentSlots(EventContext context)
        {
            if (buildingRef.IsValid)
            {
                if (buildingRef.Component is Building_Turret turret)
                {
                    var backpack = UIManager.Inst.UIView_Game_Construction.m_UIPanel_Backpack;
                    var equipment = backpack.SelectedItem;
                    if (equipment != null && turret.CanAddEduipment(equipment))
                    {
                        // The item leaves the inventory before the turret receives it.
                        Main.Game.Inventory.Remove(equipment);
                        turret.AddEquipment(equipment);
                    }
                }
            }
            // Runs whether or not an item was equipped, so the backpack's tooltip and selection
            // are cleared either way.
            UIManager.Inst.UIView_Game_Construction.m_UIPanel_Backpack.HideTooltip_ClearSelection();
        }

        void OnItemRightClicked_EquipmentSlots(EventContext context)
        {
            GObject itemObj = context.data as GObject;
            // The slot's position in the list is the turret's equipment index.
            int index = m_List_EquipmentSlots.GetChildIndex(itemObj);
            if (buildingRef.IsValid)
            {
                var turret = buildingRef.Component as Building_Turret;
                EquipmentSystem.Equipment equipment = turret?.GetEquipment(index);
                // Equipment marked as not unequippable stays in place, and only a warning is
                // logged.
                if (equipment != null && equipment.Setting.CanUnEquip)
                {
                    turret.RemoveEquipment(index);
                }
                else
                {
                    Debug.LogWarning($"can't get equipment or equipment can't unEquip， index:{index} ");
                }
            }
            UIManager.Inst.UIView_Game_Construction.m_UIPanel_Backpack.HideTooltip_ClearSelection();
        }

        private void ItemRenderer_EquipmentSlots(int index, GObject obj)
        {
            // For a non-turret building the slots are left untouched.
            if (!(buildingRef.Component is Building_Turret turret)) return;
            var equipment = turret.GetEquipment(index);

            if (obj is not UI_EquipmentSlot uI_EquipmentSlot) return;
            if (equipment == null)
            {
                // Rows are reused, so an empty slot must be blanked explicitly or it would keep
                // the previous equipment's text and icon.
                uI_EquipmentSlot.text = "";
                uI_EquipmentSlot.icon = "";
                uI_EquipmentSlot.m_label_lifetime.visible = false;
                return;
            }

            var equipmentContext = equipment.Context;
            uI_EquipmentSlot.icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + equipment.Setting.SettingName;
            // Falls back to a shared icon when the package has no resource named after the
            // equipment.
            if (!FairyGUIEX.IsResourceExist(UIManager.PackageName_Main, equipment.Setting.SettingName))
            {
                uI_EquipmentSlot.icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + UIManager.FallbackEquipmentIcon;
            }
            if (equipmentContext.GetValue(F_Equipment.Equipment_IsPermanent, FieldComponents.All).AsBool(false))
            {
                uI_EquipmentSlot.m_label_lifetime.visible = false;
            }
            else
            {
                uI_EquipmentSlot.m_label_lifetime.visible = true;
                // N0 rounds to a whole number with group separators, so a lifetime of 12.6 shows
                // as 13.
                uI_EquipmentSlot.m_label_lifetime.text = equipmentContext.GetValue(F_Equipment.Equipment_LifeTime, FieldComponents.All).ToString("N0");
            }

            #region Tooltip
            // Cleared before adding because this renderer runs again each time numItems is set,
            // which OnUpdate does every frame; otherwise handlers would pile up.
            uI_EquipmentSlot.onRollOver.Clear();
            uI_EquipmentSlot.onRollOut.Clear();
            uI_EquipmentSlot.onRollOver.Add(OnRollOver_EquipmentSlot);
            uI_EquipmentSlot.onRollOut.Add(() => GRoot.inst.HideTooltips());
            #endregion
        }

        /// <summary>
        /// The popup belongs to the construction view and is shared with it.
        /// </summary>
        public UI_Item_Handful_Amplify ui_Item_Handful_Amplify => UIManager.Inst.UIView_Game_Construction._Popup_Item_Handful_Amplify;

        private void OnRollOver_EquipmentSlot(EventContext context)
        {
            GObject itemObj = context.sender as GObject;
            int index = m_List_EquipmentSlots.GetChildIndex(itemObj);

            if (buildingRef.IsValid)
            {
                var equipment = (buildingRef.Component as Building_Turret)?.GetEquipment(index);
                if (equipment != null)
                {
                    TextSetting textSetting = null;
                    Main.Game.LanguageSetting?.Texts_Equipment.TryGetValue(equipment.Setting.SettingName, out textSetting);
                    ui_Item_Handful_Amplify.m_Label_Name.text = textSetting?.ShowName ?? equipment.Setting.SettingName;
                    ui_Item_Handful_Amplify.m_Label_Desc.text = textSetting?.Description_Effect ?? equipment.Setting.SettingName + "_Description";
                    ui_Item_Handful_Amplify.icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + equipment.Setting.SettingName;
                    // The card-type controller page is chosen by the numeric value of the
                    // Equipment category.
                    ui_Item_Handful_Amplify.m_Controller_CardType.selectedIndex = (int)Item.Categorys.Equipment;
                    GRoot.inst.ShowTooltipsWin(ui_Item_Handful_Amplify);
                }
            }
        }
        #endregion

        #region Upgrade
        private UI_UIPanel_Building_Upgrade UIPanel_Building_UpgradeTarget => m_UIPanel_Building_Upgrade;

        private void OnRollOver_Btn_Upgrade()
        {
            // The preview opens only when the upgrade panel accepts the target.
            if (UIPanel_Building_UpgradeTarget.SetBuilding(buildingRef.Component.UpgradeTarget))
            {
                UIPanel_Building_UpgradeTarget.visible = true;
            }
        }

        private void OnRollOver_Btn_Craft()
        {
            // The craft preview uses the product of the selected building's first recipe, or null
            // when it has none.
            if (UIPanel_Building_UpgradeTarget.SetBuilding(Main.Game.Construction.SelectedBuilding.Component.CraftRecipes.FirstOrDefault()?.Product))
            {
                UIPanel_Building_UpgradeTarget.visible = true;
            }
        }

        private void OnBtnClicked_Upgrade()
        {
            Main.Game.Construction.TryUpgradeSelectedBuilding();
            // Closes the preview together with the upgrade.
            Hide_UIPanel_Building_Upgrade();
        }

        private void OnBtnClicked_Craft()
        {
            var product = Main.Game.Construction.SelectedBuilding.Component.CraftRecipes.FirstOrDefault();
            if (Main.Game.Construction.TryCraftWithSelectedBuilding(product))
                FairyGUIEX.SimulateClick(m_Button_Close, true);
        }

        private void OnBtnClicked_Remove()
        {
            // After a successful removal, Cancel leaves the building view in the construction
            // state machine.
            if (Main.Game.Construction.TryRemoveBuilding(buildingRef))
                Main.FSMAgent.SendSignal(State_Game_Construction.Signals.Cancel);
        }
        #endregion

        private void OnCreate()
        {
            m_Btn_Upgrade.onClick.Add(OnBtnClicked_Upgrade);
            m_Btn_Craft.onClick.Add(OnBtnClicked_Craft);
            m_Btn_Remove.onClick.Add(OnBtnClicked_Remove);
            m_Button_Close.onClick.Add(() => Main.FSMAgent.SendSignal(State_Game_Construction.Signals.Cancel));

            m_Btn_Upgrade.onRollOver.Add(OnRollOver_Btn_Upgrade);
            m_Btn_Upgrade.onRollOut.Add(Hide_UIPanel_Building_Upgrade);

            m_Btn_Craft.onRollOver.Add(OnRollOver_Btn_Craft);
            m_Btn_Craft.onRollOut.Add(Hide_UIPanel_Building_Upgrade);

            m_List_EquipmentSlots.onClickItem.Add(OnItemClicked_EquipmentSlots);
            m_List_EquipmentSlots.onRightClickItem.Add(OnItemRightClicked_EquipmentSlots);
            m_List_EquipmentSlots.itemRenderer = ItemRenderer_EquipmentSlots;
            // A drop counts as a slot click; the backpack's drag start selected the dragged item,
            // so SelectedItem refers to it.
            m_List_EquipmentSlots.onDrop.Add(OnItemClicked_EquipmentSlots);


            // Not opaque, so touches on empty parts of the panel and slot list pass through to
            // what lies beneath.
            opaque = false;
            m_List_EquipmentSlots.opaque = false;
        }

        private void Show_UIPanel_Building_Upgrade()
        {
            UIPanel_Building_UpgradeTarget.visible = true;
        }

        public void Hide_UIPanel_Building_Upgrade()
        {
            UIPanel_Building_UpgradeTarget.visible = false;
        }
        #endregion
    }
}
