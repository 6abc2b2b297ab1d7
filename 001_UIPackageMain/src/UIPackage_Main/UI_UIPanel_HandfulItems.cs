/*
 * Hand of construction cards that mirrors the inventory's items, rendering each list child from
 * the inventory entry at the same index. Clicking an unselected card sends a Build signal carrying
 * the item's buildable object and fires a UI event chosen by card category. Clicking the selected
 * card clears the selection and sends Cancel. Each update polls the game's cannot-place-tile-group
 * flag and resizes the list when the flag changes. CanContinueSelect lets callers keep building
 * with the same card while it still has stock.
 */
using Utility.DataSystem;
using UnityEngine;
using System;
using FairyGUI;
using System.Linq;
using Fields;
using DataSystem;
using UISystem;
using static Fields.DataFieldContextEX_Field;
using static Utility.ListEX;
using Utility;

namespace UIPackage_Main
{
    public class UI_UIPanel_HandfulItems : GComponent
    {
        public GList m_List;
        public const string URL = "ui://oky0ubd1lv1td";

        public static UI_UIPanel_HandfulItems CreateInstance()
        {
            return (UI_UIPanel_HandfulItems)UIPackage.CreateObject("UIPackage_Main", "UIPanel_HandfulItems");
        }
        /// <summary>
        /// Item picked by the latest click that passed the placement check; CanContinueSelect
        /// compares it with the current selection.
        /// </summary>
        private Item lastSelectedItem;
        /// <summary>
        /// Last seen value of the game flag, used only to detect changes in OnUpdate.
        /// </summary>
        private bool cannotPlaceTileGroup = false;

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_List = (GList)GetChildAt(1);

            OnCreate();
        }

        private void OnCreate()
        {
            m_List.opaque = false;
            m_List.onClickItem.Add(OnClicked_Item);
            m_List.itemRenderer = new ListItemRenderer(RenderListItem);
        }

        private UI_UIView_Game_Construction UI_Construction => UIManager.Inst.UIView_Game_Construction;
        private Game_Construction Construction => Main.Game.Construction;
        private Inventory Inventory => Main.Game.Inventory;

        public Item SelectedItem
        {
            get
            {
                // List selection index is used directly as the inventory position.
                return this.Inventory.Items.TryGet(m_List.selectedIndex, ClampOption.None);
            }
        }

        void RenderListItem(int index, GObject obj)
        {
            (obj as UI_Item_Handful)?.UpdateUI(this.Inventory.Items.TryGet(index, ClampOption.None));
        }

        void OnClicked_Item(EventContext context)
        {
            UIManager.Inst.PlaySound_ButtonDown();

            UI_Item_Handful tmp_Item_Handful = (UI_Item_Handful)context.data;
            // A selected card acts as a toggle: clicking it clears the selection and cancels
            // construction.
            if (tmp_Item_Handful.selected)
            {
                m_List.ClearSelection();
                Main.FSMAgent.SendSignal(FSM_Main.State_Game_Construction.Signals.Cancel);
            }
            else
            {
                m_List.ClearSelection();

                // The child's position in the list is used as its inventory index.
                int tmp_index = m_List.GetChildIndex(tmp_Item_Handful);
                Item tmp_item = this.Inventory.Items.TryGet(tmp_index, ClampOption.None);

                // Buildings flagged as not placeable are rejected after the selection was already
                // cleared, so the click leaves nothing selected.
                if (tmp_item.BuildingSetting != null && !tmp_item.BuildingSetting.CanPlace)
                {
                    return;
                }

                // Stored before the Build signal so CanContinueSelect can tell whether the
                // selection still points to this item.
                lastSelectedItem = tmp_item;

                IBuildableSetting tmp_Obj = tmp_item.Obj;
                if (tmp_Obj != null)
                {
                    Main.FSMAgent.SendSignal(FSM_Main.State_Game_Construction.Signals.Build, tmp_Obj);
                }

                tmp_Item_Handful.selected = true;

                // Equipment fires no event, tile groups split 1x1 ground from every other
                // category, and buildings fire only for Core and Spawner types.
                switch (tmp_item.Category)
                {
                    case Item.Categorys.Equipment:
                        break;
                    case Item.Categorys.Platform:
                        UIManager.Inst.InvokeInstantEvent(Fields.Events_UI.UI_OnClickPlatformCard);
                        break;
                    case Item.Categorys.TileGroup:
                        if (tmp_item.TileGroupSetting.Category == TileGroupSetting.Categorys.Ground_1x1)
                        {
                            UIManager.Inst.InvokeInstantEvent(Fields.Events_UI.UI_OnClick1x1GroundCard);
                        }
                        else
                        {
                            UIManager.Inst.InvokeInstantEvent(Fields.Events_UI.UI_OnClick3x3GroundCard);
                        }
                        break;
                    case Item.Categorys.Building:
                        if (tmp_item.BuildingSetting.BuildingType == BuildingSetting.BuildingTypes.Core)
                        {
                            UIManager.Inst.InvokeInstantEvent(Fields.Events_UI.UI_OnClickCoreCard);
                        }
                        else if (tmp_item.BuildingSetting.BuildingType == BuildingSetting.BuildingTypes.Spawner)
                        {
                            UIManager.Inst.InvokeInstantEvent(Fields.Events_UI.UI_OnClickSpawnerCard);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public void TrySelectItem(int index)
        {
            // Out-of-range indexes are ignored; a valid one goes through SimulateClick so it
            // follows the same path as a pointer click.
            if (index >= 0 && index <= m_List.numItems - 1)
            {
                m_List.GetChildAt(index).asButton.SimulateClick(true, true);
            }
        }

        public void Deselect()
        {
            m_List.ClearSelection();
        }

        public void UpdateUI()
        {
            // Setting numItems re-renders the children through RenderListItem.
            m_List.numItems = this.Inventory.Items.Count();
        }

        private void DoSpecialEffect()
        {
            var list = m_List;
            // Fan effect: midX is the view's horizontal centre in scroll coordinates. Each card's
            // distance from midX becomes a rotation of atan(-dist/500) in degrees. For example, a
            // card centred 500 px left of midX gives dist 500 and rotates -45 degrees, while a
            // centred card stays at 0.
            var midX = m_List.scrollPane.posX + m_List.viewWidth / 2;
            var count = list.numChildren;
            for (int i = 0; i < count; i++)
            {
                var item = list.GetChildAt(i) as UI_Item_Handful;

                float dist = midX - item.x - item.width / 2;
                float ratio = Mathf.Atan(-dist / 500);//除以大一点，角度效果更小些
                float rot = ratio * Mathf.Rad2Deg;//一弧度约为57.29578度
                item.rotation = rot;
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // The flag is read every update, but the list is resized only when its value flips.
            bool tmp_Field = Main.Game.Context.GetValue(Fields.F_Game.Game_CannotPlaceTileGroup).AsBool();
            if (this.cannotPlaceTileGroup != tmp_Field)
            {
                this.cannotPlaceTileGroup = tmp_Field;
                this.UpdateUI();
            }
        }

        public bool CanContinueSelect(out IBuildableSetting buildableSetting)
        {
            buildableSetting = this.SelectedItem?.Obj;

            // True only when the list selection is still the last picked item, exists, has a count
            // above 0 and has a buildable object; buildableSetting is assigned either way.
            return lastSelectedItem == this.SelectedItem && this.SelectedItem != null && this.SelectedItem.Count > 0 && this.SelectedItem.Obj != null;
        }
    }
}
