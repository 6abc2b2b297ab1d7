/*
 * Shows one hand card for an item: a localized name and description by category, an icon, and a
 * stack of card backs, one per unit of the item's count. UpdateUI fills the labels and stores
 * their text. Setting the stack's item count renders each stack through ItemStackRender, which
 * copies the card type. Holding the pointer over the card for half a second shows the shared
 * amplify popup with the stored texts, and rolling out cancels the wait and hides the tooltip.
 */
using BuildingSystem;
using Fields;
using FairyGUI;
using FairyGUI.Utils;
using System;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using UISystem;
using UnityEngine;
using static DataSystem.BuildingSetting;

namespace UIPackage_Main
{
    public class UI_Item_Handful : GButton
    {
        public Controller m_Controller_CardType;
        public Controller m_Controller_Selected;
        public GList m_GList_ItemStack;
        public GTextField m_Label_Name;
        public GTextField m_Label_Desc;
        public Transition m_t0;
        public Transition m_t1;
        public const string URL = "ui://oky0ubd1t0pl9in";
        /// <summary>
        /// Read from the construction view on each access; the same popup is shared with the craft
        /// components.
        /// </summary>
        public UI_Item_Handful_Amplify ui_Item_Handful_Amplify => UIManager.Inst.UIView_Game_Construction._Popup_Item_Handful_Amplify;
        public Item item;
        /// <summary>
        /// Holds the pending delayed show so it isn't discarded; it is replaced on every roll-over.
        /// </summary>
        Task task;
        /// <summary>
        /// The name and description are copied from the labels at the end of UpdateUI and later
        /// written into the popup.
        /// </summary>
        private string name;
        private string desc;
        public static UI_Item_Handful CreateInstance()
        {
            return (UI_Item_Handful)UIPackage.CreateObject("UIPackage_Main", "Item_Handful");
        }
        /// <summary>
        /// A new source is made on every roll-over, so this initial one only covers a roll-out that
        /// comes before any roll-over.
        /// </summary>
        CancellationTokenSource cancellationTokenSource = new();
        public UI_Item_Handful()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Controller_CardType = GetControllerAt(1);
            m_Controller_Selected = GetControllerAt(2);
            m_GList_ItemStack = (GList)GetChildAt(0);
            m_Label_Name = (GTextField)GetChildAt(6);
            m_Label_Desc = (GTextField)GetChildAt(7);
            m_t0 = GetTransitionAt(0);
            m_t1 = GetTransitionAt(1);
            OnCreate();
        }

        private void OnCreate()
        {
            this.onRollOver.Add(OnRollOver);
            this.onRollOut.Add(OnRollOut);
            // A non-opaque list takes no hits on its empty area, so pointer events there pass
            // through to the card underneath.
            m_GList_ItemStack.opaque = false;
            // The renderer runs for each stack item whenever numItems changes.
            m_GList_ItemStack.itemRenderer = ItemStackRender;


        }

        /// <summary>
        /// Copies the card's current type onto each stack item so the stack matches the card's
        /// look.
        /// </summary>
        private void ItemStackRender(int index, GObject gObject)
        {
            if(gObject is UI_Item_Handful_Stack ui_Item_Handful_Stack)
            {
                ui_Item_Handful_Stack.m_Controller_CardType.selectedIndex = 
                    this.m_Controller_CardType.selectedIndex;
            }
        }

        private void OnRollOver()
        {
            // A fresh source replaces the previous one, so the roll-out after this roll-over
            // cancels only this hover's wait.
            cancellationTokenSource = new();
            task = ShowAmplify_Item_Handful(cancellationTokenSource.Token);
        }

        private void OnRollOut()
        {
            // Cancelling before the half-second delay ends stops the popup from being shown for
            // this hover.
            cancellationTokenSource.Cancel();
            GRoot.inst.HideTooltips();
        }
 
        private async Task ShowAmplify_Item_Handful(CancellationToken cancellationToken)
        {
            // The delay waits on the field's current token, which is the one made in the roll-over
            // that started this task. Once it is cancelled, the lines below don't run.
            await Task.Delay(TimeSpan.FromSeconds(0.5), cancellationTokenSource.Token);
 
            ui_Item_Handful_Amplify.m_Label_Name.text = this.name;
            ui_Item_Handful_Amplify.m_Label_Desc.text = this.desc;
            GRoot.inst.ShowTooltipsWin(ui_Item_Handful_Amplify);
        }


        /// <summary>
        /// The labels are set by category. The stored name and description, the card type, the icon
        /// and the stack count are set after that.
        /// </summary>
        public void UpdateUI(Item item)
        {
            this.item = item;
            // Each update resets the card to enabled; only tile group items can disable
            // it.
            enabled = true;
            switch (item.Category)
            {
                case Item.Categorys.Ground:
                case Item.Categorys.Platform:
                case Item.Categorys.TileGroup:
                    DataSystem.TextSetting textSetting = null;
                    Main.Game.LanguageSetting?.Texts_TileGroup.
                        TryGetValue(item.SettingName, out textSetting);
                    // For ground, platform and tile group items, names come from the tile group
                    // texts. A missing entry shows the setting name, and the description becomes
                    // the setting name plus "_Description".
                    m_Label_Name.text = textSetting?.ShowName ?? item.SettingName;
                    m_Label_Desc.text = textSetting?.Description_Effect ?? item.SettingName + "_Description";
                    // Tile group cards are disabled while the game forbids placing
                    // tile groups; a missing value counts as false.
                    enabled = !Main.Game.Context.GetValue(
                        F_Game.Game_CannotPlaceTileGroup)
                        .AsBool(false);
                    break;
                case Item.Categorys.Building:
                    textSetting = null;
                    Main.Game.LanguageSetting?.Texts_Building.
                        TryGetValue(item.SettingName, out textSetting);
                    // A building of the Discard type always shows its raw setting name, even when
                    // a localized name exists, but its description is still localized.
                    if(item.BuildingSetting != null && item.BuildingSetting.BuildingType == BuildingTypes.Discard)
                    {
                        m_Label_Name.text = item.SettingName;
                    }
                    else
                    {
                        m_Label_Name.text = textSetting?.ShowName ?? item.SettingName;
                    }
                    m_Label_Desc.text = textSetting?.Description_Effect ?? item.SettingName + "_Description";
                    break;
                // A None item leaves both labels as they were from the previous update, so the
                // stored name and description carry over.
                case Item.Categorys.None:
                    break;
            }
            name = m_Label_Name.text;
            desc = m_Label_Desc.text;
            // The category's numeric value is used as the controller index, so the controller's
            // pages must follow the enum order.
            m_Controller_CardType.selectedIndex = (int)item.Category;
            icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + item.SettingName;
            // Set after the card type, so each stack item rendered here takes the new type. For
            // example, a count of 3 renders three stack items.
            m_GList_ItemStack.numItems = item.Count;

        }
    }
}
