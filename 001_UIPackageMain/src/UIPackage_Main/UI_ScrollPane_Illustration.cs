/*
 * Shows an illustration catalogue of four FairyGUI lists: equipment, system plugins, buildings and
 * monsters, each filled from the player's saved per-item statistics. Refresh filters each
 * statistics dictionary by its configuration setting, sorts the keys, stores them in one hash set
 * per category and sets the list's item count, which makes FairyGUI call the matching item
 * renderer for each index. Each renderer reads the key at its index, sets the icon or caption,
 * stores the key in the item's data and sets enabled from the saved statistics. Rolling over an
 * item shows a tooltip owned by the parent UI_Panel_Illustration, filled from that key, and
 * rolling out hides it.
 */
using FairyGUI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UISystem;
using Statistics;
using DataSystem;
using Utility;
using Utility.DataSystem;

namespace UIPackage_Main
{
    // Generated code
    public class UI_ScrollPane_Illustration : GComponent
    {
        /// <summary>
        /// These child references are set in ConstructFromXML by child index, so they stay null
        /// until the component is built from its package.
        /// </summary>
        public GButton m_Button_Close;
        public GList m_GList_Item_Equipment;
        public GList m_GList_Item_SystemPlugin;
        public GList m_GList_Item_Building;
        public GList m_GList_Item_Monster;
        public const string URL = "ui://oky0ubd1c8549t8";

        /// <summary>
        /// Keys of the items shown in each list, filled by Refresh; the renderers look up entries
        /// here by list index.
        /// </summary>
        private HashSet<string> hasMetEquipmentHashSet;
        private HashSet<string> hasMetSystemPluginHashSet;
        private HashSet<string> hasMetBuildingHashSet;
        private HashSet<string> hasMetMonsterHashSet;

        public static UI_ScrollPane_Illustration CreateInstance()
        {
            // If the created package object is not this class, the explicit cast throws.
            return (UI_ScrollPane_Illustration)UIPackage.CreateObject("UIPackage_Main", "ScrollPane_Illustration");
        }

        // Generated code
        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            // The indices follow the child order in the package layout, and children at the other
            // indices are not kept. Reordering children in the layout means changing these
            // indices.
            m_Button_Close = (GButton)GetChildAt(1);
            m_GList_Item_Equipment = (GList)GetChildAt(3);
            m_GList_Item_SystemPlugin = (GList)GetChildAt(5);
            m_GList_Item_Building = (GList)GetChildAt(7);
            m_GList_Item_Monster = (GList)GetChildAt(9);

            // Must run after the list fields are assigned, because it sets their renderers.
            OnCreate();
        }

        private void OnCreate()
        {
            // The renderers must be attached before Refresh sets numItems, since setting the count
            // is what invokes them.
            m_GList_Item_Equipment.itemRenderer = ItemRenderer_Equipment;
            m_GList_Item_SystemPlugin.itemRenderer = ItemRenderer_SystemPlugin;
            m_GList_Item_Building.itemRenderer = ItemRenderer_Building;
            m_GList_Item_Monster.itemRenderer = ItemRenderer_Monster;
        }

        /// <summary>
        /// Each set is created on first access, so Refresh and the renderers never read a null set.
        /// </summary>
        private HashSet<string> HasMetEquipmentHashSet => hasMetEquipmentHashSet ?? (hasMetEquipmentHashSet = new HashSet<string>());
        private HashSet<string> HasMetSystemPluginHashSet => hasMetSystemPluginHashSet ?? (hasMetSystemPluginHashSet = new HashSet<string>());
        private HashSet<string> HasMetBuildingHashSet => hasMetBuildingHashSet ?? (hasMetBuildingHashSet = new HashSet<string>());
        private HashSet<string> HasMetMonsterHashSet => hasMetMonsterHashSet ?? (hasMetMonsterHashSet = new HashSet<string>());

        private void ItemRenderer_Equipment(int index, GObject item)
        {
            // The pattern only rejects a null item; every other list item is handled through its
            // base GObject properties.
            if (item is GObject button)
            {
                // TryGet picks the key for this list index; a null or empty result leaves the icon
                // unchanged, but data and enabled are still set.
                var equipment = HasMetEquipmentHashSet.TryGet(index);
                if (!string.IsNullOrEmpty(equipment))
                {
                    // The key names the icon inside the main package: key "Sword" gives URL_Prefix
                    // + PackageName_Main + "/Sword".
                    button.icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + equipment;
                }

                button.data = equipment;
                // Entries without the unlock flag stay in the list but are shown disabled.
                button.enabled = StatisticsManager.Get_PerEquipment_unlock(equipment);

                // The same item object can be rendered again on each Refresh, so handlers are
                // cleared first; without the clear, each pass would stack another handler.
                button.onRollOver.Clear();
                button.onRollOver.Add(OnRollOver_BackpackItem);

                button.onRollOut.Clear();
                button.onRollOut.Add(OnRollOut_BackpackItem);
            }
        }

        private void ItemRenderer_SystemPlugin(int index, GObject item)
        {
            if (item is GObject button)
            {
                var systemPlugin = HasMetSystemPluginHashSet.TryGet(index);
                if (!string.IsNullOrEmpty(systemPlugin))
                {
                    TextSetting description = null;
                    // When LanguageSetting is null or has no entry for the key, description stays
                    // null and the raw key becomes the caption.
                    Main.Game.LanguageSetting?.Texts_SystemPlugin.TryGetValue(systemPlugin, out description);
                    button.text = !string.IsNullOrEmpty(description?.ShowName) ? description.ShowName : systemPlugin;
                }

                button.data = systemPlugin;
                button.enabled = StatisticsManager.Get_PerSystemPlugin_unlock(systemPlugin);

                button.onRollOver.Clear();
                button.onRollOver.Add(OnRollOver_SystemPlugin);

                button.onRollOut.Clear();
                button.onRollOut.Add(OnRollOut_SystemPlugin);
            }
        }

        private void ItemRenderer_Building(int index, GObject item)
        {
            // Same flow as the equipment renderer, written with an early return.
            if (item is not GObject button)
                return;

            var building = HasMetBuildingHashSet.TryGet(index);
            if (!string.IsNullOrEmpty(building))
            {
                button.icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + building;
            }

            button.data = building;
            // Buildings and monsters are enabled by their has-met flag rather than an unlock flag.
            button.enabled = StatisticsManager.Get_PerBuilding_hasMet(building);

            button.onRollOver.Clear();
            button.onRollOver.Add(OnRollOver_Building);

            button.onRollOut.Clear();
            button.onRollOut.Add(OnRollOut_Building);
        }

        private void ItemRenderer_Monster(int index, GObject item)
        {
            if (item is not GObject button)
                return;

            var monster = HasMetMonsterHashSet.TryGet(index);
            if (!string.IsNullOrEmpty(monster))
            {
                // Monster icons come from the character package instead of the main package.
                button.icon = UIManager.URL_Prefix + UIManager.PackageName_Character + "/" + monster;
            }

            button.data = monster;
            button.enabled = StatisticsManager.Get_PerMonster_hasMet(monster);

            button.onRollOver.Clear();
            button.onRollOver.Add(OnRollOver_Monster);

            button.onRollOut.Clear();
            button.onRollOut.Add(OnRollOut_Monster);
        }

        /// <summary>
        /// The parent is resolved on each access. Every tooltip property needs this pane to sit
        /// directly under a UI_Panel_Illustration, or the cast gives null.
        /// </summary>
        private UI_Panel_Illustration _panelIllustration => parent as UI_Panel_Illustration;

        //物品
        public UI_Tooltip_BackpackItem Tooltip_BackpackItem => _panelIllustration.m_EquipmentInfo;

        private void OnRollOver_BackpackItem(EventContext context)
        {
            // The key stored by the renderer is passed on as a string, which is null when the item
            // had no key.
            Tooltip_BackpackItem.UpdateUI(((GObject)context.sender).data as string);
            Tooltip_BackpackItem.visible = true;
        }

        private void OnRollOut_BackpackItem(EventContext context)
        {
            Tooltip_BackpackItem.visible = false;
        }

        //系统插件
        public UI_Tooltip_SystemPluginItem Tooltip_SystemPluginItem => _panelIllustration.m_SystemPluginInfo;

        private void OnRollOver_SystemPlugin(EventContext context)
        {
            // The type test skips items whose data is not a string, so no tooltip appears for
            // them.
            if (((GObject)context.sender).data is string systemPlugin)
            {
                // The plugin's setting is shown together with the current level number from the
                // game data.
                Tooltip_SystemPluginItem.UpdateUI(SettingCenter.GetSetting<SystemPluginSetting>(systemPlugin), Main.Game.Data.LevelNumber);
                Tooltip_SystemPluginItem.visible = true;
            }
        }

        private void OnRollOut_SystemPlugin(EventContext context)
        {
            Tooltip_SystemPluginItem.visible = false;
        }

        //建筑
        public UI_UIPanel_Building_Upgrade Tooltip_BuildingInfo => _panelIllustration.m_BuildingInfo;

        private void OnRollOver_Building(EventContext context)
        {
            if (((GObject)context.sender).data is string building)
            {
                // The building upgrade panel serves as the tooltip and is filled from the
                // building's setting.
                Tooltip_BuildingInfo.SetBuilding(SettingCenter.GetSetting<BuildingSetting>(building));
                Tooltip_BuildingInfo.visible = true;
            }
        }

        private void OnRollOut_Building(EventContext context)
        {
            Tooltip_BuildingInfo.visible = false;
        }

        //怪物
        public UI_MonsterInfo Tooltip_MonsterInfo => _panelIllustration.m_MonsterInfo;

        private void OnRollOver_Monster(EventContext context)
        {
            if (((GObject)context.sender).data is string monster)
            {
                Tooltip_MonsterInfo.Refresh(SettingCenter.GetSetting<MonsterSetting>(monster), false);
                Tooltip_MonsterInfo.visible = true;
            }
        }

        private void OnRollOut_Monster(EventContext context)
        {
            Tooltip_MonsterInfo.visible = false;
        }

        /// <summary>
        /// Each call rebuilds all four lists from the current save data. Every category goes
        /// through the same steps: filter, sort by key, refill the set, set the item count.
        /// </summary>
        public void Refresh()
        {
            // Keeps keys that have an EquipmentSetting; when InIllustrationVisibleWhenUnlock is
            // set, the entry also needs its unlock flag. Example: saved keys B, A and C, where C
            // requires unlock and is locked, give A then B, and the list gets 2 items.
            var equipments = SaveCenter.Data.PlayerData.statistics_perEquipment.Select(pair =>
                new {pair, setting = SettingCenter.GetSetting<EquipmentSetting>(pair.Key)}).Where(a =>
                a.setting != null && (!a.setting.InIllustrationVisibleWhenUnlock || a.pair.Value.unlock)).OrderBy(a =>
                a.pair.Key).Select(a => a.pair.Key);
            // The set is cleared before refilling so entries from an earlier Refresh do not
            // remain. The deferred query runs when AddRange enumerates it.
            HasMetEquipmentHashSet.Clear();
            HasMetEquipmentHashSet.AddRange(equipments);
            // Setting numItems renders that many items through the renderer, and ResizeToFit then
            // sizes the list to fit them all.
            m_GList_Item_Equipment.numItems = HasMetEquipmentHashSet.Count;
            m_GList_Item_Equipment.ResizeToFit(m_GList_Item_Equipment.numItems);

            // Same filter as for equipment, checked against SystemPluginSetting.
            var systemPlugins = SaveCenter.Data.PlayerData.statistics_perSystemPlugin.Select(pair =>
                new { pair, setting = SettingCenter.GetSetting<SystemPluginSetting>(pair.Key) }).Where(a =>
                a.setting != null && (!a.setting.InIllustrationVisibleWhenUnlock || a.pair.Value.unlock)).OrderBy(a =>
                a.pair.Key).Select(a => a.pair.Key);
            HasMetSystemPluginHashSet.Clear();
            HasMetSystemPluginHashSet.AddRange(systemPlugins);
            m_GList_Item_SystemPlugin.numItems = HasMetSystemPluginHashSet.Count;
            m_GList_Item_SystemPlugin.ResizeToFit(m_GList_Item_SystemPlugin.numItems);

            // Only buildings whose BuildingType is Turret and whose turret is a radiation or
            // synthesis turret are catalogued. Buildings without a TurretSetting are excluded
            // before TurretType is read.
            var buildings = SaveCenter.Data.PlayerData.statistics_perBuilding.Select(pair =>
                new { pair, setting = SettingCenter.GetSetting<BuildingSetting>(pair.Key) }).Where(a =>
                a.setting != null &&
                a.setting.TurretSetting != null &&
                a.setting.BuildingType == BuildingSetting.BuildingTypes.Turret &&
                (a.setting.TurretSetting.TurretType == Building_TurretSetting.TurretTypes.BaseTurret ||
                a.setting.TurretSetting.TurretType == Building_TurretSetting.TurretTypes.SynthesisTurret)).OrderBy(a =>
                a.pair.Key).Select(a => a.pair.Key);
            HasMetBuildingHashSet.Clear();
            HasMetBuildingHashSet.AddRange(buildings);
            m_GList_Item_Building.numItems = HasMetBuildingHashSet.Count;
            m_GList_Item_Building.ResizeToFit(m_GList_Item_Building.numItems);

            // Monsters are filtered by the setting's InIllustration_Visible flag alone; the saved
            // statistics value is not checked.
            var monsters = SaveCenter.Data.PlayerData.statistics_perMonster.Select(pair =>
                new { pair, setting = SettingCenter.GetSetting<MonsterSetting>(pair.Key) }).Where(a =>
                a.setting != null && a.setting.InIllustration_Visible).OrderBy(a => a.pair.Key).Select(a => a.pair.Key);
            HasMetMonsterHashSet.Clear();
            HasMetMonsterHashSet.AddRange(monsters);
            m_GList_Item_Monster.numItems = HasMetMonsterHashSet.Count;
            m_GList_Item_Monster.ResizeToFit(m_GList_Item_Monster.numItems);
        }
    }
}
