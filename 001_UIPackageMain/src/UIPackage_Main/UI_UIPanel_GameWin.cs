/*
 * Victory screen for a cleared difficulty. Show reports damage statistics and asks the statistics
 * manager for unlock progress and for the newly unlocked equipment and system plugin names. It
 * sizes the two lists from those sets and animates a progress bar from the previous progress to
 * the current one. The sets are kept in fields because the list renderers read them by index once
 * numItems is assigned. Rolling over a rendered item shows a lazily created tooltip built from the
 * item's data string. The three buttons give up, restart, or move one difficulty up through the
 * game object and the state machine.
 */
using FairyGUI;
using System.Collections.Generic;
using Fields;
using UISystem;
using Utility;

namespace UIPackage_Main
{
    public class UI_UIPanel_GameWin : GComponent
    {
        public Controller m_Controller_UnlockProgress;
        public GTextField m_TextField_Damage;
        public GTextField m_TextField_UnlockDifficulty;
        public GTextField m_TextField_PassDifficulty;
        public UI_ProgressBar_MonsterHPUnlock m_ProgressBar_MonsterHPUnlock;
        public GButton m_Btn_MainMenu;
        public GButton m_Btn_Restart;
        public GButton m_Btn_EnterNextDifficulty;
        public GList m_GList_Item_EquipmentUnlock;
        public GList m_GList_Item_SystemPluginUnlock;
        public Transition m_Transition_Show;
        public Transition m_Transition_Hide;
        public const string URL = "ui://oky0ubd1ulcn9o8";
        /// <summary>
        /// Filled by Show through TryUnlockProgress and read by index in the renderers; when null,
        /// Show sizes the matching list to 0.
        /// </summary>
        HashSet<string> unlockedEquipmentHashSet;
        HashSet<string> unlockedSystemPluginHashSet;

        public static UI_UIPanel_GameWin CreateInstance()
        {
            return (UI_UIPanel_GameWin)UIPackage.CreateObject("UIPackage_Main", "UIPanel_GameWin");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_Controller_UnlockProgress = GetControllerAt(0);
            m_TextField_Damage = (GTextField)GetChildAt(0);
            // Children 1 to 3, 10 and 11 are not bound, so these indices must match the package
            // layout exactly.
            m_TextField_UnlockDifficulty = (GTextField)GetChildAt(4);
            m_TextField_PassDifficulty = (GTextField)GetChildAt(5);
            m_ProgressBar_MonsterHPUnlock = (UI_ProgressBar_MonsterHPUnlock)GetChildAt(6);
            m_Btn_MainMenu = (GButton)GetChildAt(7);
            m_Btn_Restart = (GButton)GetChildAt(8);
            m_Btn_EnterNextDifficulty = (GButton)GetChildAt(9);
            m_GList_Item_EquipmentUnlock = (GList)GetChildAt(12);
            m_GList_Item_SystemPluginUnlock = (GList)GetChildAt(13);
            m_Transition_Show = GetTransitionAt(0);
            m_Transition_Hide = GetTransitionAt(1);

            OnCreate();
        }

        private void OnCreate()
        {
            // Renderers are assigned once here, and the lists call them whenever Show sets
            // numItems.
            m_GList_Item_EquipmentUnlock.itemRenderer = ItemRenderer_Item_EquipmentUnlock;
            m_GList_Item_SystemPluginUnlock.itemRenderer = ItemRenderer_Item_SystemPluginUnlock;

            m_Btn_MainMenu.onClick.Add(OnClicked_Btn_MainMenu);
            m_Btn_Restart.onClick.Add(OnClicked_Btn_Restart);
            m_Btn_EnterNextDifficulty.onClick.Add(OnClicked_Btn_EnterNextDifficulty);
        }

        private void ItemRenderer_Item_EquipmentUnlock(int index, GObject item)
        {
            if (item != null)
            {
                // When the lookup returns an empty or null string, the icon keeps its previous
                // value while data is still overwritten.
                string tmp_data_string = unlockedEquipmentHashSet.TryGet(index, Utility.ListEX.ClampOption.None);
                if (!string.IsNullOrEmpty(tmp_data_string))
                {
                    item.icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + tmp_data_string;
                }
                // Data carries the equipment name to the rollover tooltip; handlers are cleared
                // before adding, so a re-rendered item keeps a single listener.
                item.data = tmp_data_string;
                item.onRollOver.Clear();
                item.onRollOver.Add(OnRollOver_BackpackItem);
                item.onRollOut.Clear();
                item.onRollOut.Add(OnRollOut_BackpackItem);
            }
        }

        private void ItemRenderer_Item_SystemPluginUnlock(int index, GObject item)
        {
            if (item is UI_Item_SystemPluginUnlock tmp_item)
            {
                string tmp_data_string = unlockedSystemPluginHashSet.TryGet(index, Utility.ListEX.ClampOption.None);
                if (!string.IsNullOrEmpty(tmp_data_string))
                {
                    DataSystem.TextSetting tmp_button_TextSetting = null;
                    // The title falls back to the raw plugin name when there is no language
                    // setting, no matching entry or an empty ShowName.
                    Main.Game.LanguageSetting?.Texts_SystemPlugin.TryGetValue(tmp_data_string, out tmp_button_TextSetting);
                    tmp_item.title = !string.IsNullOrEmpty(tmp_button_TextSetting?.ShowName) ? tmp_button_TextSetting.ShowName : tmp_data_string;
                }
                tmp_item.data = tmp_data_string;
                tmp_item.onRollOver.Clear();
                tmp_item.onRollOver.Add(OnRollOver_SystemPlugin);
                tmp_item.onRollOut.Clear();
                tmp_item.onRollOut.Add(OnRollOut_SystemPlugin);
            }
        }

        private void OnClicked_Btn_MainMenu()
        {
            Main.Game.GameGiveUp();
        }

        private void OnClicked_Btn_Restart()
        {
            Main.Game.GameRestart();
        }

        private void OnClicked_Btn_EnterNextDifficulty()
        {
            // Raising the index before signalling StartGame means the game started by the signal
            // uses the next difficulty.
            Main.Game.Data.DifficultyIndex += 1;
            Main.FSMAgent.SendSignal(FSM_Main.Signals.StartGame);
        }

        public void Show()
        {
            visible = true;

            // The achievement event fires on every Show, before any statistics are read.
            Main.Game.Context.InvokeEvent(Fields.Events_Game.Game_OnUnlockAchievement);

            SingletonBehaviour<UIManager>.Inst.HideDialogueEntry();

            // The count variable of the text template receives the difficulty just cleared.
            m_TextField_PassDifficulty.SetVar("count", Main.Game.DifficultyLevel.ToString()).FlushVars();

            // Damage text appears only when statistics exist for this difficulty, formatted with
            // no decimals, e.g. 1234.6 shows as 1235.
            if (StatisticsManager.Get_StatisticsPerDifficulty(Main.Game.DifficultyLevel, out var tmp_Statistics_PerDifficulty))
            {
                m_TextField_Damage.visible = true;
                m_TextField_Damage.text = tmp_Statistics_PerDifficulty.testDamage.ToString("f0");
            }
            else
            {
                m_TextField_Damage.visible = false;
            }

            // Gives whether the next difficulty unlocked, the progress before and after this win,
            // and the unlocked name sets. The sets overwrite the fields the renderers read, so
            // this call must come before numItems is set.
            StatisticsManager.TryUnlockProgress(Main.Game.DifficultyLevel, out bool tmp_isUnlocked, out decimal previousUnlockProgress, out decimal currentUnlockProgress, out unlockedEquipmentHashSet, out unlockedSystemPluginHashSet);

            int unlockedEquipmentCount = unlockedEquipmentHashSet?.Count ?? 0;
            int unlockedSystemPluginCount = unlockedSystemPluginHashSet?.Count ?? 0;

            m_GList_Item_EquipmentUnlock.numItems = unlockedEquipmentCount;
            m_GList_Item_SystemPluginUnlock.numItems = unlockedSystemPluginCount;
            // Page 0 means nothing was unlocked; page 1 means at least one equipment or plugin was
            // unlocked.
            m_Controller_UnlockProgress.selectedIndex = (unlockedEquipmentCount == 0 && unlockedSystemPluginCount == 0) ? 0 : 1;

            m_Btn_EnterNextDifficulty.visible = tmp_isUnlocked;
            m_TextField_UnlockDifficulty.visible = tmp_isUnlocked;
            // Shows the next difficulty number, e.g. 3 after clearing 2; the text is set even when
            // the field is hidden.
            m_TextField_UnlockDifficulty.SetVar("count", (Main.Game.DifficultyLevel + 1).ToString()).FlushVars();

            // Progress points are placed at the new value and the bar starts at the old one. When
            // the show transition ends, a one-shot one-second timer tweens the bar to the new
            // value over one second and plays the reward sound.
            m_ProgressBar_MonsterHPUnlock.InitProgressPoint((double)currentUnlockProgress);
            m_ProgressBar_MonsterHPUnlock.value = (double)previousUnlockProgress;
            m_Transition_Show.Play(delegate ()
            {
                Timers.inst.Add(1, 1, delegate (object _)
                {
                    m_ProgressBar_MonsterHPUnlock.TweenValue((double)currentUnlockProgress, 1);
                    SingletonBehaviour<UIManager>.Inst.PlaySound_RewardSettlementClip();
                });
            });
        }

        public void Hide()
        {
            visible = false;
        }

        private UI_Tooltip_BackpackItem _tooltip_BackpackItem;

        /// <summary>
        /// The tooltip is created on first use and reused for every later rollover.
        /// </summary>
        public UI_Tooltip_BackpackItem Tooltip_BackpackItem => _tooltip_BackpackItem ??= UI_Tooltip_BackpackItem.CreateInstance();

        private void OnRollOver_BackpackItem(EventContext context)
        {
            // The sender is the rendered list item, whose data the equipment renderer set to the
            // equipment name.
            Tooltip_BackpackItem.UpdateUI(((GObject)context.sender).data as string);
            SingletonBehaviour<UIManager>.Inst.ShowTooltipsWin(Tooltip_BackpackItem, Stage.inst.touchPosition);
        }

        private void OnRollOut_BackpackItem(EventContext context)
        {
            SingletonBehaviour<UIManager>.Inst.HideTooltips();
        }

        private UI_Tooltip_SystemPluginItem _tooltip_SystemPluginItem;

        public UI_Tooltip_SystemPluginItem Tooltip_SystemPluginItem => _tooltip_SystemPluginItem ??= UI_Tooltip_SystemPluginItem.CreateInstance();

        private void OnRollOver_SystemPlugin(EventContext context)
        {
            // Only string data resolves a plugin setting; the tooltip also receives the current
            // level number.
            if (((GObject)context.sender).data is string tmp_data_string)
            {
                DataSystem.SystemPluginSetting tmp_systemPluginSetting = Utility.DataSystem.SettingCenter.GetSetting<DataSystem.SystemPluginSetting>(tmp_data_string);
                Tooltip_SystemPluginItem.UpdateUI(tmp_systemPluginSetting, Main.Game.Data.LevelNumber);
                SingletonBehaviour<UIManager>.Inst.ShowTooltipsWin(Tooltip_SystemPluginItem, Stage.inst.touchPosition);
            }
        }

        private void OnRollOut_SystemPlugin(EventContext context)
        {
            SingletonBehaviour<UIManager>.Inst.HideTooltips();
        }
    }
}
