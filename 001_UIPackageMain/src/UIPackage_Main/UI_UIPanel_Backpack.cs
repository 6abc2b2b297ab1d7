/*
 * Runs a FairyGUI backpack panel that lists the inventory's equipment and lets the player select,
 * hover and drag items. ConstructFromXML binds children by position and then calls OnCreate, which
 * wires the list, close button and a stage-wide touch capture. UpdateUI sets the row count, and
 * the list fills each row through ItemRenderer_Backpack. Selection is kept twice, in the list and
 * in SelectedButtons, capped by MaxSelectCount. isPinned lets a clicked item's tooltip stay open
 * regardless of hover. SelectedItem is read by the building panel when equipping by click or drop.
 */
using System.Collections.Generic;
using System.Linq;
using Fields;
using static FSM_Main;
using UISystem;
using Utility;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_UIPanel_Backpack : GComponent
    {
        public GGraph m_Graph_BG;
        public GList m_List;
        public GButton m_Button_Close;
        public const string URL = "ui://oky0ubd1z2mki9";

        public static UI_UIPanel_Backpack CreateInstance()
            =>  (UI_UIPanel_Backpack)UIPackage.CreateObject("UIPackage_Main", "UIPanel_Backpack");

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Child positions must match the package layout; positions 1 and 2 are not bound to
            // fields.
            m_Graph_BG = (GGraph)GetChildAt(0);
            m_List = (GList)GetChildAt(3);
            m_Button_Close = (GButton)GetChildAt(4);
            // Runs last because OnCreate registers handlers on the fields assigned just above.
            OnCreate();
        }

        /// <summary>
        /// The default of 1 allows a single selected button; OnClicked_Item clamps a negative value
        /// to 0.
        /// </summary>
        private int MaxSelectCount { get; set; } = 1; // Maximum selected object
        /// <summary>
        /// Kept in click order, so the first entry is the oldest and is the one evicted when the
        /// cap is exceeded.
        /// </summary>
        private readonly List<GButton> SelectedButtons = new ();

        private UI_UIView_Game_Construction UI_Construction => UIManager.Inst.UIView_Game_Construction;
        private Game_Construction Construction => Main.Game.Construction;
        private Inventory Inventory => Main.Game.Inventory;

        /// <summary>
        /// Maps the list's selected row to the same index in Inventory.Equipments; the building
        /// panel treats a null result as nothing selected.
        /// </summary>
        public EquipmentSystem.Equipment SelectedItem => Inventory.Equipments.TryGet(m_List.selectedIndex);

        #region UI
        private UI_Tooltip_BackpackItem _tooltip_BackpackItem;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public UI_Tooltip_BackpackItem Tooltip_BackpackItem => _tooltip_BackpackItem ?? (_tooltip_BackpackItem = UI_Tooltip_BackpackItem.CreateInstance());

        public override void Dispose()
        {
            base.Dispose();
            // Removes the capture handler added in OnCreate so a disposed panel no longer reacts
            // to stage touches.
            Stage.inst.onTouchBegin.RemoveCapture(__stageTouchBegin);
        }

        private void __stageTouchBegin(EventContext context)
        {
            // The initiator is the Stage only when the touch hits no UI object, so touches on the
            // panel or its items keep the selection.
            if (context.initiator is Stage)
            {
                HideTooltip_ClearSelection();
            }
        }

        public void HideTooltip_ClearSelection()
        {
            UIManager.Inst.HideTooltips();
            // Unpinning lets rollover and rollout drive the tooltip again.
            isPinned = false;
            ClearSelection();
        }

        public void UpdateUI()
        {
            m_List.numItems = Inventory.Equipments.Count();
        }

        private void ItemRenderer_Backpack(int index, GObject obj)
        {
            if (obj is UI_Button_BackpackItem uI_Button_BackpackItem)
            {
                uI_Button_BackpackItem?.UpdateUI(Inventory.Equipments.TryGet(index));
                // Rows are re-rendered on reuse, so handlers are cleared before adding; otherwise
                // each render would stack another copy.
                uI_Button_BackpackItem.onDragStart.Clear();
                uI_Button_BackpackItem.draggable = true;
                uI_Button_BackpackItem.onDragStart.Add(OnDragStart_Item);

                uI_Button_BackpackItem.onRollOver.Clear();
                uI_Button_BackpackItem.onRollOver.Add(OnRollOver_Item);

                uI_Button_BackpackItem.onRollOut.Clear();
                uI_Button_BackpackItem.onRollOut.Add(OnRollOut_Item);

            }
        }

        private int SelectedCount => SelectedButtons.Count;
        /// <summary>
        /// Example with MaxSelectCount 1: A is selected and B is clicked, giving [A, B]; the count
        /// 2 exceeds 1, so A is deselected and dropped, leaving [B].
        /// </summary>
        private void OnClicked_Item(EventContext context)
        {
            if (context.data is GButton clickedButton)
            {
                if (clickedButton.selected)
                    SelectedButtons.Add(clickedButton);
                else
                    SelectedButtons.Remove(clickedButton);

                // Selecting pins the tooltip; deselecting unpins it so hover tooltips resume.
                isPinned = clickedButton.selected;
                ShowTip(clickedButton);
            }

            if (SelectedCount > Mathf.Max(MaxSelectCount, 0))
            {
                GButton oldestButton = SelectedButtons.First();
                oldestButton.selected = false;
                SelectedButtons.Remove(oldestButton);
            }

            UIManager.Inst.PlaySound_ButtonDown();

            var cardButton = (UI_Button_BackpackItem)context.data;
            // The clicked child's position in the list is used as the equipment index.
            int index = m_List.GetChildIndex(cardButton);

            var data = Inventory.Equipments.TryGet(index);
            // Raises the card-click event on the equipment's own context, if one exists.
            data?.Context?.InvokeEvent(Events_Equipment.Equipment_OnClickCard);
        }
        
        private void OnRightClicked_Item(EventContext context)
        {
            // With the building panel open, a right-click equips the selected item into that
            // turret; passing null is fine because OnItemClicked_EquipmentSlots never reads the
            // context.
            if (UI_Construction.m_UIPanel_Building.visible)
            {
                UI_Construction.m_UIPanel_Building.OnItemClicked_EquipmentSlots(null);
            }

            HideTooltip_ClearSelection();
        }
        #endregion

        #region UI_Event

        private void OnDragStart_Item(EventContext context)
        {
            if (context.sender is GButton gButton)
            {
                // Selecting the dragged button here is what lets a drop on the building panel's
                // slot list find it through SelectedItem.
                ClearSelection();
                SelectGButton(gButton);

                // Stops FairyGUI from moving the button itself; DragDropManager drags a copy of
                // the icon instead, using the touch id carried in context.data.
                context.PreventDefault();
                DragDropManager.inst.StartDrag(gButton, gButton.icon, gButton.icon, (int)context.data);
            }
        }

        bool isPinned = false;
        private void OnRollOver_Item(EventContext context)
        {
            if (isPinned)
                return;

            ShowTip((GButton)context.sender);
        }
        private void OnRollOut_Item(EventContext context)
        {
            if (isPinned)
                return;

            UIManager.Inst.HideTooltips();
        }

        private void ShowTip(GButton gButton)
        {
            if (gButton is UI_Button_BackpackItem uI_Button_BackpackItem)
            {
                // Buttons without an item show no tooltip; the tooltip opens at the current touch
                // position.
                if(uI_Button_BackpackItem.item != null)
                {
                    Tooltip_BackpackItem.UpdateUI(uI_Button_BackpackItem.item?.Setting.SettingName);
                    UIManager.Inst.ShowTooltipsWin(Tooltip_BackpackItem, Stage.inst.touchPosition);
                }
            }
        }

        #endregion

        #region Button_Clicked

        private void SelectGButton(GButton gButton)
        {
            if (!SelectedButtons.Contains(gButton))
            {
                gButton.selected = true;
                SelectedButtons.Add(gButton);
            }
        }

        private void DeselectGButton(GButton gButton)
        {
            if (SelectedButtons.Contains(gButton))
            {
                gButton.selected = false;
                SelectedButtons.Remove(gButton);
            }
        }

        private void ClearSelection()
        {
            // Clears both selection records together so they stay in step.
            m_List.ClearSelection();
            SelectedButtons.Clear();
        }


        private void OnCreate()
        {
            #region List
            m_List.itemRenderer = ItemRenderer_Backpack;
            m_List.onClickItem.Add(OnClicked_Item);
            m_List.onRightClickItem.Add(OnRightClicked_Item);
            #endregion

            #region Button
            m_Button_Close.onClick.Add(OnClicked_Btn_Close);
            // Registered in the capture phase so every stage touch reaches __stageTouchBegin.
            Stage.inst.onTouchBegin.AddCapture(__stageTouchBegin);
            #endregion
        }
        private void OnClicked_Btn_Close()
        {
            // Hides the panel through the construction view, then drops any tooltip and selection
            // it left behind.
            UIManager.Inst.UIView_Game_Construction.HideUI_Backpack();
            HideTooltip_ClearSelection();
        }
        #endregion
    }
}
