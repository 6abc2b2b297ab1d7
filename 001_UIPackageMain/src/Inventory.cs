using System.Collections.Generic;
using System.Linq;
using DataSystem;
using EquipmentSystem;
using Fields;
using Newtonsoft.Json;
using SystemPluginSystem;
using UISystem;
using Utility.DataSystem;

/// <summary>
/// What the player holds in a run: the hand (stacks of buildings and tile groups), the
/// equipment in the backpack and the system plugins.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Inventory
{
    [JsonProperty]
    private List<Item> items = new List<Item>();
    [JsonProperty]
    private List<Equipment> equipments = new List<Equipment>();
    [JsonProperty]
    private List<SystemPlugin> systemPlugins = new List<SystemPlugin>();

    public IReadOnlyList<Item> Items => items;
    public IReadOnlyList<Equipment> Equipments => equipments;
    public IReadOnlyList<SystemPlugin> SystemPlugins => systemPlugins;
    /// <summary>
    /// Stacks of universal parts, which can stand in for any craft component.
    /// </summary>
    public IEnumerable<Item> UniversalItems => items.Where(item => item.BuildingSetting?.TurretSetting?.TurretType == Building_TurretSetting.TurretTypes.Universal);
    public Equipment Equipment_LastGained { get; private set; }

    public void Add(BuildingSetting setting)
    {
        if (setting == null)
            return;
        var item = GetItem(setting);
        if (item != null)
            item.Count++;
        else
            items.Add(new Item(setting));
        StatisticsManager.Set_Building_hasMet(setting.SettingName, true);
        Refresh();
    }

    public void Add(TileGroupSetting setting)
    {
        if (setting == null)
            return;
        var item = items.FirstOrDefault(i => i.TileGroupSetting == setting);
        if (item != null)
            item.Count++;
        else
            items.Add(new Item(setting));
        Refresh();
    }

    /// <summary>
    /// A newly gained equipment (not one coming back from a turret) is recorded as gained.
    /// </summary>
    public void Add(Equipment equipment, bool isNewlyGained)
    {
        equipments.Add(equipment);
        Refresh();
        if (!isNewlyGained)
            return;
        Equipment_LastGained = equipment;
        if (InGame)
            UIManager.Inst.UIView_Game_Construction.ShowGainNewEquipmentNotification();
        StatisticsManager.Set_PerEquipment_hasMet(equipment.Setting.SettingName, true);
        if (SaveCenter.Data.PlayerData.currentStatisticsGame is { } statisticsGame)
            statisticsGame.EquipmentGainCount++;
        equipment.OnGain();
        Main.Game.Context.InvokeEvent(Events_Game.Game_OnGainEquipment);
    }

    public void Add(SystemPlugin plugin)
    {
        systemPlugins.Add(plugin);
        StatisticsManager.Set_SystemPlugin_hasMet(plugin.Setting.SettingName, true);
        plugin.OnGain();
        Main.Game.Context.InvokeEvent(Events_Game.Game_OnGainSystemPlugin);
    }

    public void Remove(Equipment equipment)
    {
        equipments.Remove(equipment);
        Refresh();
    }

    public void Remove(EquipmentSetting setting)
    {
        var equipment = equipments.FirstOrDefault(e => e.Setting == setting);
        if (equipment != null)
            Remove(equipment);
    }

    public void Remove(BuildingSetting setting) => Remove(GetItem(setting));

    /// <summary>
    /// Takes count from the stack; an emptied stack leaves the hand.
    /// </summary>
    public void Remove(Item item, int count = 1)
    {
        if (item == null)
            return;
        item.Count -= count;
        if (item.Count <= 0)
            items.Remove(item);
        Refresh();
    }

    public Item GetItem(BuildingSetting setting) => items.FirstOrDefault(item => item.BuildingSetting == setting);
    public int GetCount(BuildingSetting setting) => GetItem(setting)?.Count ?? 0;

    public void Clear()
    {
        items.Clear();
        equipments.Clear();
        systemPlugins.Clear();
        Equipment_LastGained = null;
        Refresh();
    }

    /// <summary>
    /// True while a game runs: its construction view is up, in the construction and the battle.
    /// </summary>
    private static bool InGame => Main.FSMAgent.FSMAgent.IsIn(FSM_Main.State_Game_Construction.s_construction.UpperState);

    /// <summary>
    /// The hand and the backpack list show each change of the inventory at once.
    /// </summary>
    private static void Refresh()
    {
        if (!InGame)
            return;
        UIManager.Inst.UIView_Game_Construction.Update_UIPanel_HandfulItems();
        UIManager.Inst.UIView_Game_Construction.Update_UIPanel_Backpack();
    }
}
