/*
 * Shows loot-level progress on the drop panel. Construction binds the controller, the three lists
 * and the transition by child position. It then makes every child of the three lists
 * non-touchable, so they only display. Update forwards to the refresh, which does nothing while a
 * battle is running. Outside battle it selects bottom-list buttons from the current loot level
 * plus a predicted bonus. It also switches each middle-list item's controller using the current
 * loot level alone.
 */
using FairyGUI;
using System.Linq;
using UnityEngine;
using DataSystem;
using UISystem;

namespace UIPackage_Main
{
    public class UI_UIPanel_DropLevel : GComponent
    {
        public Controller m_Controller_DropLevel;
        public GList m_GlList_AnimBottom;
        public GList m_list;
        public GList m_GlList_AnimTop;
        public Transition m_t0;
        public const string URL = "ui://oky0ubd1m4jf7n";

        public static UI_UIPanel_DropLevel CreateInstance()
        {
            return (UI_UIPanel_DropLevel)UIPackage.CreateObject("UIPackage_Main", "UIPanel_DropLevel");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Children and controllers are fetched by position, so reordering them in the package
            // layout makes these casts throw.
            m_Controller_DropLevel = GetControllerAt(0);
            m_GlList_AnimBottom = (GList)GetChildAt(0);
            m_list = (GList)GetChildAt(1);
            m_GlList_AnimTop = (GList)GetChildAt(2);
            m_t0 = GetTransitionAt(0);

            OnCreate();
        }

        private void OnCreate()
        {
            // Touch is disabled only on children that exist at construction; items added to these
            // lists later keep their default touchability.
            foreach (GObject _item in m_GlList_AnimBottom.GetChildren())
            {
                _item.touchable = false;
            }

            foreach (GObject _item in m_list.GetChildren())
            {
                _item.touchable = false;
            }

            foreach (GObject _item in m_GlList_AnimTop.GetChildren())
            {
                _item.touchable = false;
            }
        }

        public void Update()
        {
            RefreshDropLevel();
        }

        private void RefreshDropLevel()
        {
            if(!Main.Game.Battle.InBattle)
            {
                for (int i = 0; i < m_GlList_AnimBottom.numItems; i++)
                {
                    if (m_GlList_AnimBottom.GetChildAt(i) is GButton tmp_item)
                    {
                        // Only the first queued level's reward counts; an empty queue yields null
                        // and the reward stays 0.
                        LevelSetting tmp_item_LevelSetting = Main.Game.Data.LevelQueue.FirstOrDefault();
                        int tmp_item_LevelSetting_lootLevelReward = 0;
                        if (tmp_item_LevelSetting != null)
                        {
                            tmp_item_LevelSetting_lootLevelReward = tmp_item_LevelSetting.LootLevelReward;
                        }
                        // The fast-forward bonus is 0 once a card was drawn in this level,
                        // otherwise counter plus one, e.g. counter 2 gives 3.
                        int normalFastForwardLootLevel = StatisticsManager.HasDrawnCardInCurrentLevel ? 0 : Main.Game.Data.FastForwardCounter + 1;
                        //快进的时候，再额外掉默认的等级，所以快进的时候比平时多掉那么几级，没快进看默认值
                        int totalLootLevel = tmp_item_LevelSetting_lootLevelReward + normalFastForwardLootLevel;

                        // Worked example: LootLevel 4, reward 2 and bonus 3 give a total of 5, so
                        // buttons 0 to 8 are selected and the rest deselected.
                        tmp_item.selected = i < Main.Game.Data.LootLevel + totalLootLevel;
                    }
                }

                for (int i = 0; i < m_list.numItems; i++)
                {
                    if (m_list.GetChildAt(i) is UI_Item_DropLevel tmp_item)
                    {
                        // Page 1 marks items below the current loot level without the predicted
                        // extra levels, e.g. LootLevel 4 lights items 0 to 3.
                        tmp_item.m_c1.selectedIndex = i < Main.Game.Data.LootLevel ? 1 : 0;
                    }
                }
            }
        }
    }
}
