/*
 * Shows a head bar over a building that follows it on screen and, for turrets, shows one slot per
 * equipment slot. Update must be called with the building, since it stores the building that the
 * click, right-click, drop and render callbacks later read. A left click or a drop moves the
 * backpack's selected item into the turret, and a right click sends slot equipment back. Both are
 * ignored during battle. Rolling over lifts the bar to the top of the root, and rolling out puts
 * it back at its earlier depth.
 */
using BuildingSystem;
using CombatSystem;
using EquipmentSystem;
using FairyGUI;
using FairyGUI.Utils;
using Fields;
using UISystem;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Label_BuildingHeadBar : GLabel
    {
        public Controller m_Controller_BuildingType;
        public GList      m_List_EquipmentSlots;
        public GList      m_GList_CoreLife;
        public GImage     m_Image_Shield;
        public const string URL = "ui://oky0ubd1965aau";

        /// <summary>
        /// Holds the last building passed to Update; before the first Update it is null, so slot
        /// callbacks skip all turret work.
        /// </summary>
        private Building       building;
        private int            renderOrder;
        private Camera         _camera;
        /// <summary>
        /// Camera.main is read once at creation; if there is no main camera then, Update never
        /// moves the bar.
        /// </summary>
        private bool           _isCameraNotNull;

        public static UI_Label_BuildingHeadBar CreateInstance()
        {
            return (UI_Label_BuildingHeadBar)UIPackage.CreateObject("UIPackage_Main", "Label_BuildingHeadBar");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Controller_BuildingType = GetControllerAt(0);
            m_List_EquipmentSlots = (GList)GetChildAt(4);
            m_GList_CoreLife = (GList)GetChildAt(6);
            m_Image_Shield = (GImage)GetChildAt(7);
            OnCreate();
        }

        private void OnCreate()
        {
            // The bar is added to the root and moved to index 0, so it draws behind the other root
            // children.
            GRoot.inst.AddChild(this);
            GRoot.inst.SetChildIndex(this, 0);

            m_List_EquipmentSlots.onClickItem.Add(OnItemClicked_EquipmentSlots);
            m_List_EquipmentSlots.onRightClickItem.Add(OnItemRightClicked_EquipmentSlots);
            m_List_EquipmentSlots.itemRenderer = ItemRenderer_EquipmentSlots;
            // Drop uses the click handler, so dropping onto a slot equips the current backpack
            // selection exactly as a click does.
            m_List_EquipmentSlots.onDrop.Add(OnItemClicked_EquipmentSlots);
            
            onRollOver.Add(OnRollOverHeadBar);
            onRollOut.Add(OnRollOutHeadBar);
            
            Start();
            // With opaque off on the label and the list, touches on their empty areas fall through
            // to whatever lies beneath.
            opaque                   = false;
            m_List_EquipmentSlots.opaque = false;
        }
        
        private void Start()
        {
            _camera          = Camera.main;
            _isCameraNotNull = _camera != null;
        }
        
        public void Update(Building buildingParam)
        {
            // A hidden bar keeps its previous building and position until it is visible again.
            if (!visible)
                return;

            building = buildingParam;

            if (this.building is Building_Turret turret)
            {
                // Setting numItems re-renders the slots through ItemRenderer_EquipmentSlots;
                // ResizeToFit then sizes the list to show exactly that many. For example, a slot
                // field of 3 gives three slots.
                m_List_EquipmentSlots.numItems = turret.Context.GetValue(F_Turret.EquimentSlot).AsInt();
                m_List_EquipmentSlots.ResizeToFit(m_List_EquipmentSlots.numItems);
            }

            if (_isCameraNotNull)
            {
                var pos    = _camera.WorldToScreenPoint(buildingParam.transform.position);
                // Screen points have y growing upward from the bottom, but FairyGUI's y grows
                // downward, so y is flipped: on a 1080-pixel-tall screen, 200 becomes 880.
                pos.y    = Screen.height - pos.y;
                this.position = GRoot.inst.GlobalToLocal(pos);
            }
        }

        private void OnItemClicked_EquipmentSlots(EventContext context)
        {
            if (Main.Game.Battle.InBattle)
            {
                return;
            }

            var turret = building as Building_Turret;
            if (turret != null)
            {
                // The equipment comes from the backpack selection, not from the clicked slot, so
                // clicking any slot equips into the turret whenever CanAddEduipment allows it.
                var currentEquipment = UIManager.Inst.UIView_Game_Construction.m_UIPanel_Backpack.SelectedItem;
                if (currentEquipment != null && turret.CanAddEduipment(currentEquipment))
                {
                    //从背包移除装备
                    Main.Game.Inventory.Remove(currentEquipment);
                    //添加装备
                    turret.AddEquipment(currentEquipment, false);
                }
            }

            // This runs whenever the handler gets past the battle check, even if nothing was
            // equipped, so each such click clears the backpack selection and tooltip.
            UIManager.Inst.UIView_Game_Construction.m_UIPanel_Backpack.HideTooltip_ClearSelection();
        }

        private void OnItemRightClicked_EquipmentSlots(EventContext context)
        {
            if (Main.Game.Battle.InBattle)
            {
                return;
            }

            var item  = context.data as GObject;
            // The clicked child's index in the list is used as the turret's equipment index, so
            // list children must line up one-to-one with slots in order.
            var index = m_List_EquipmentSlots.GetChildIndex(item);

            var turret = building as Building_Turret;
            if (turret)
            {
                //装备还原回背包
                var currentEquipment = turret?.GetEquipment(index);
                // Equipment is removed only when the slot holds something and its setting allows
                // unequipping; otherwise a warning with the index is logged.
                if (currentEquipment != null && currentEquipment.Setting.CanUnEquip)
                {
                    turret.RemoveEquipment(index, true);
                }
                else
                {
                    Debug.LogWarning($"can't get equipment or equipment can't unEquip， index:{index} ");
                }
            }

            UIManager.Inst.UIView_Game_Construction.m_UIPanel_Backpack.HideTooltip_ClearSelection();
        }

        private void OnRollOverHeadBar(EventContext context)
        {
            // The current depth is saved before AddChild moves the bar to the top, so roll-out can
            // restore it.
            renderOrder = GRoot.inst.GetChildIndex(this);
            GRoot.inst.AddChild(this);
        }

        private void OnRollOutHeadBar(EventContext context)
        {
            GRoot.inst.SetChildIndex(this, renderOrder);
        }

        private void ItemRenderer_EquipmentSlots(int index, GObject obj)
        {
            var turret = building as Building_Turret;
            if (turret == null)
            {
                return;
            }

            Equipment equipment = turret.GetEquipment(index);
            // Children that are not UI_EquipmentSlot are left unrendered.
            if (obj is not UI_EquipmentSlot item)
            {
                return;
            }

            // An empty slot clears its text and icon and hides the lifetime label.
            if (equipment == null)
            {
                item.text                  = "";
                item.icon                  = "";
                item.m_label_lifetime.visible = false;
                return;
            }

            var context = equipment.Context;
            item.icon = UISystem.UIManager.URL_Prefix + UISystem.UIManager.PackageName_Main + "/" + equipment.Setting.SettingName;
            // Permanent equipment hides the lifetime label; other equipment shows its remaining
            // lifetime formatted with the N0 pattern.
            if (context.GetValue(F_Equipment.Equipment_IsPermanent).AsBool())
            {
                item.m_label_lifetime.visible = false;
                return;
            }

            item.m_label_lifetime.visible = true;
            item.m_label_lifetime.text    = context.GetValue(F_Equipment.Equipment_LifeTime).ToString("N0");
        }
    }
}
