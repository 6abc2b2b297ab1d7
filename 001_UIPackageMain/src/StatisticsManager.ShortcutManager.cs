/*
 * Runs three command structs and a keyboard shortcut system. Each command builds a
 * ChooseItemParam, opens the shared UI_Panel_ChooseTurret, and acts on the player's choice in a
 * static Callback1. The three choices are a turret category, equipment to copy into the inventory,
 * and equipment to remove from the inventory or from turrets. ShortcutManager polls
 * StatisticsManager.action_KeyConfig_Dict every frame and calls Main.Game.Context.PerformAction
 * for each binding that matches. Edits go through keyMapBuffer, which Init fills; SetKeyConfig,
 * GetKeyConfig and Apply do nothing useful until Init has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UISystem;
using Utility;
using Utility.DataSystem;
using BuildingSystem;
using UIPackage_Main;
using DataSystem;
using EquipmentSystem;

/// <summary>
/// Opens the panel with a fixed list of seven categories and stores the single chosen entry in
/// Main.Game.Data.CannotDrawnCardCategory.
/// </summary>
public struct CMD_ChooseTurretCategory
{
    #region Static & ReadOnly

    private static string _btnTitleKey1 => "确定";
    private static string _btnTitleKey2 => "取消";

    /// <summary>
    /// Kept in the same order as _itemDataCollection, so a selected item index can be looked up
    /// here directly.
    /// </summary>
    private static readonly string[] options = new string[] { "A", "B", "C", "D", "E", "F", "G" };
    /// <summary>
    /// Entry titles match options position by position, so index 2 is both the third card and "C".
    /// </summary>
    private static readonly UI_Panel_ChooseTurret.ItemData[] _itemDataCollection = new UI_Panel_ChooseTurret.ItemData[]
    {
        new UI_Panel_ChooseTurret.ItemData()
        {
            title = "A",
            icon = "A6",

            titleVisible = true,
            iconVisible = true
        },
        new UI_Panel_ChooseTurret.ItemData()
        {
            title = "B",
            icon = "B6",

            titleVisible = true,
            iconVisible = true
        },
        new UI_Panel_ChooseTurret.ItemData()
        {
            title = "C",
            icon = "C6",

            titleVisible = true,
            iconVisible = true
        },
        new UI_Panel_ChooseTurret.ItemData()
        {
            title = "D",
            icon = "D6",

            titleVisible = true,
            iconVisible = true
        },
        new UI_Panel_ChooseTurret.ItemData()
        {
            title = "E",
            icon = "E6",

            titleVisible = true,
            iconVisible = true
        },
        new UI_Panel_ChooseTurret.ItemData()
        {
            title = "F",
            icon = "F6",

            titleVisible = true,
            iconVisible = true
        },
        new UI_Panel_ChooseTurret.ItemData()
        {
            title = "G",
            icon = "G6",

            titleVisible = true,
            iconVisible = true
        }
    };
    #endregion

    #region Fields

    private readonly string _panelTitleKey;

    #endregion

    #region ~Constructor

    public static CMD_ChooseTurretCategory New(string panelTitleKey) => new CMD_ChooseTurretCategory(panelTitleKey);

    private CMD_ChooseTurretCategory(string panelTitleKey)
    {
        _panelTitleKey = panelTitleKey;
    }

    #endregion

    #region CMD_Func

    /// <summary>
    /// 执行命令。
    /// </summary>
    public void Execute()
    {
        // Both min and max selection are 1 and the close button and second button are hidden, so
        // the panel asks for exactly one category.
        var chooseItemParam = new UI_Panel_ChooseTurret.ChooseItemParam()
        {
            itemDataCollection = _itemDataCollection,

            panelTitleKey = _panelTitleKey,
            btnTitleKey1 = _btnTitleKey1,
            btnTitleKey2 = _btnTitleKey2,

            action1 = Callback1,

            closeBtnVisible = false,
            button2Visible = false,

            minSelectCount = 1,
            maxSelectCount = 1
        };
        UIManager.Inst.UI_Panel_ChooseTurret.Show(chooseItemParam);
    }

    /// <summary>
    /// Runs when the panel's first button is pressed; an invalid result leaves the stored category
    /// unchanged.
    /// </summary>
    private static void Callback1(UI_Panel_ChooseTurret.ChooseItemResult result)
    {
        if (result.IsValid)
        {
            // The buffer is used only to test that at least one index was selected, and it is
            // released at the end of the using block.
            using (var idxes = BufferSet<int>.Spawn(result.itemIndexes))
            {
                if (idxes.Count > 0)
                {
                    var firstIdx = result.itemIndexes.FirstOrDefault();

                    // Picking the third card gives firstIdx 2, which maps to options[2], "C".
                    Main.Game.Data.CannotDrawnCardCategory = options.TryGet(firstIdx);  //选中的类型
                }
            }
        }
    }

    #endregion
}


/// <summary>
/// Lets the player pick up to a set number of equipment pieces, excluding the copy item. For each
/// pick it adds a fresh copy to the inventory and consumes one copy item.
/// </summary>
public struct CMD_DuplicateEquipment
{
    #region Fields

    private readonly string _panelTitleKey;
    /// <summary>
    /// Upper bound passed to the panel; the lower bound is fixed at 1.
    /// </summary>
    private readonly int _maxSelectCount;

    private static string _btnTitleKey1 => "确定";
    private static string _btnTitleKey2 => "取消";


    #endregion

    #region ~Constructor

    public static CMD_DuplicateEquipment New(string panelTitleKey, int maxSelectCount) => new CMD_DuplicateEquipment(panelTitleKey, maxSelectCount);

    private CMD_DuplicateEquipment(string panelTitleKey, int maxSelectCount)
    {
        _panelTitleKey = panelTitleKey;
        _maxSelectCount = maxSelectCount;
    }

    #endregion

    #region CMD_Func

    public void Execute()
    {
        RunNow();
    }

    private static void Callback1(UI_Panel_ChooseTurret.ChooseItemResult result)
    {
        if (result.IsValid)
        {
            foreach (var data in result.itemDataCollection)
            {
                if (data.data is Equipment equipment)
                {
                    // The new Equipment is built from the chosen piece's Setting, so the copy
                    // shares its configuration and not its instance. The original stays where it
                    // was, even on a turret.
                    Main.Game.Inventory.Add(new Equipment(equipment.Setting), false);   //复制的装备生成到背包中

                    // Runs once per selected piece, so choosing three pieces adds three copies and
                    // calls Remove with the copy item's setting three times.
                    Main.Game.Inventory.Remove(SettingCenter.GetSetting<EquipmentSetting>(UIManager.Inst.itemCopyKeySettingName));  //消耗复制装备
                }
            }
        }
    }

    /// <summary>
    /// Gathers the candidates into one buffer: inventory pieces first, then pieces mounted on
    /// terrain turrets. Both sources leave out the copy item.
    /// </summary>
    private void RunNow()
    {
        using (var equipments = BufferSet<Equipment>.Spawn())
        {
            var inventoryEquipments = Main.Game.Inventory.Equipments.Where(item => item.Setting.SettingName != UIManager.Inst.itemCopyKeySettingName);  //不是复制装备的装备
            // Takes only turret buildings whose type is not Others and which have at least one
            // equipment. It flattens them into their equipment and drops the copy item.
            var terrainEquipments = Main.Game.Terrain.Data.BuildingRefs_Turret.Select(bRef => new { bRef, building = bRef.Component as Building_Turret })
                .Where(a => a.building != null && a.building.TurretSetting.TurretType != Building_TurretSetting.TurretTypes.Others)
                .Select(a => a.building)
                .Where(turret => turret != null && turret.Equipments.Count > 0)
                .SelectMany(turret => turret.Equipments, (turret, equipment) => new { turret, equipment })
                .Where(a => a.equipment.Setting.SettingName != UIManager.Inst.itemCopyKeySettingName)  //不是复制装备的装备
                .Select(a => a.equipment);  //地图上装备

            equipments.AddRange(inventoryEquipments);
            equipments.AddRange(terrainEquipments);

            // A lazy projection; each piece becomes one ItemData whose data field carries the
            // Equipment back to Callback1.
            var itemDatas = equipments.Select(EquipmentToItemData);

            var chooseItemParam = new UI_Panel_ChooseTurret.ChooseItemParam()
            {
                itemDataCollection = itemDatas,

                panelTitleKey = _panelTitleKey,
                btnTitleKey1 = _btnTitleKey1,
                btnTitleKey2 = _btnTitleKey2,

                action1 = Callback1,

                closeBtnVisible = false,
                button2Visible = true,

                minSelectCount = 1,
                maxSelectCount = _maxSelectCount
            };
            UIManager.Inst.UI_Panel_ChooseTurret.Show(chooseItemParam);
        }
    }

    /// <summary>
    /// A null equipment or setting yields a default ItemData. Otherwise the title and description
    /// come from the localized equipment texts, keyed by the setting name.
    /// </summary>
    private static UI_Panel_ChooseTurret.ItemData EquipmentToItemData(Equipment equipment)
    {
        if (equipment?.Setting == null)
            return new UI_Panel_ChooseTurret.ItemData();

        // Stays null when LanguageSetting is null or the name has no entry, which sends the next
        // lines to their fallbacks.
        TextSetting t = null;
        Main.Game.LanguageSetting?.Texts_Equipment.TryGetValue(equipment.Setting.SettingName, out t);

        // For a setting named X with no localized text, the title is "X", the icon is "X" and the
        // description is "X_Description".
        var title = t?.ShowName ?? equipment.Setting.SettingName;
        var icon = equipment.Setting.SettingName;
        var desc = t?.Description_Effect ?? equipment.Setting.SettingName + "_Description";

        // Only the icon is shown on the card; the title and description reach the player through
        // the tooltip.
        return new UI_Panel_ChooseTurret.ItemData()
        {
            title = title,
            icon = icon,
            desc = desc,

            titleVisible = false,
            iconVisible = true,
            hasTooltip = true,

            data = equipment
        };
    }

    #endregion
}

/// <summary>
/// Lets the player pick pieces from the inventory and from terrain turrets. Each pick is deleted
/// from wherever it currently is.
/// </summary>
public struct CMD_RemoveEquipment
{
    #region Fields

    private readonly string _panelTitleKey;
    private readonly int _maxSelectCount;

    private static string _btnTitleKey1 => "确定";
    private static string _btnTitleKey2 => "取消";

    #endregion

    #region ~Constructor

    public static CMD_RemoveEquipment New(string panelTitleKey, int maxSelectCount) => new CMD_RemoveEquipment(panelTitleKey, maxSelectCount);

    public CMD_RemoveEquipment(string panelTitleKey, int maxSelectCount)
    {
        _panelTitleKey = panelTitleKey;
        _maxSelectCount = maxSelectCount;
    }

    #endregion

    #region CMD_Func

    public void Execute()
    {
        RunNow();
    }

    /// <summary>
    /// Where an item is removed from depends on each selected piece's Turret reference at the
    /// moment of confirmation.
    /// </summary>
    private static void Callback1(UI_Panel_ChooseTurret.ChooseItemResult result)
    {
        if (result.IsValid)
        {
            foreach (var data in result.itemDataCollection)
            {
                if (data.data is Equipment equipment)
                {
                    // A null Turret means the piece is in the inventory; otherwise the turret that
                    // holds it performs the removal.
                    if (equipment.Turret == null)
                        Main.Game.Inventory.Remove(equipment);  //库存装备删除
                    else
                        equipment.Turret.RemoveEquipment(equipment, false, true, false);  //炮台装备删除
                }
            }
        }
    }

    private void RunNow()
    {
        using (var equipments = BufferSet<Equipment>.Spawn())
        {
            // Unlike the copy command, the inventory list is taken unfiltered, so the copy item
            // can be chosen here. Turret equipment still excludes it.
            var inventoryEquipments = Main.Game.Inventory.Equipments;
            var terrainEquipments = Main.Game.Terrain.Data.BuildingRefs_Turret.Select(bRef => new { bRef, building = bRef.Component as Building_Turret })
                .Where(a => a.building != null && a.building.TurretSetting.TurretType != Building_TurretSetting.TurretTypes.Others)
                .Select(a => a.building)
                .Where(turret => turret != null && turret.Equipments.Count > 0)
                .SelectMany(turret => turret.Equipments, (turret, equipment) => new { turret, equipment })
                .Where(a => a.equipment.Setting.SettingName != UIManager.Inst.itemCopyKeySettingName)  //不是复制装备的装备
                .Select(a => a.equipment);  //地图上装备

            equipments.AddRange(inventoryEquipments);
            equipments.AddRange(terrainEquipments);

            var itemDatas = equipments.Select(EquipmentToItemData);

            var chooseItemParam = new UI_Panel_ChooseTurret.ChooseItemParam()
            {
                itemDataCollection = itemDatas,

                panelTitleKey = _panelTitleKey,
                btnTitleKey1 = _btnTitleKey1,
                btnTitleKey2 = _btnTitleKey2,

                action1 = Callback1,

                closeBtnVisible = false,
                button2Visible = false,

                minSelectCount = 1,
                maxSelectCount = _maxSelectCount
            };
            UIManager.Inst.UI_Panel_ChooseTurret.Show(chooseItemParam);
        }
    }

    private static UI_Panel_ChooseTurret.ItemData EquipmentToItemData(Equipment equipment)
    {
        if (equipment?.Setting == null)
            return new UI_Panel_ChooseTurret.ItemData();

        TextSetting t = null;
        Main.Game.LanguageSetting?.Texts_Equipment.TryGetValue(equipment.Setting.SettingName, out t);

        var title = t?.ShowName ?? equipment.Setting.SettingName;
        var icon = equipment.Setting.SettingName;
        var desc = t?.Description_Effect ?? equipment.Setting.SettingName + "_Description";

        return new UI_Panel_ChooseTurret.ItemData()
        {
            title = title,
            icon = icon,
            desc = desc,

            titleVisible = false,
            iconVisible = true,
            hasTooltip = true,

            data = equipment
        };
    }

    #endregion
}

/// <summary>
/// One shortcut binding: a main key plus the exact set of modifiers that must be held. The trigger
/// mode is also part of the value.
/// </summary>
public struct KeyConfig
{
    public KeyCode _KeyCode;
    public bool _Ctrl;
    public bool _Alt;
    public bool _Shift;
    public int _PressMode;// 按下模式。0触发一次，1持续触发
    /// <summary>
    /// Only Hold has a named constant; one-shot mode is the literal 0 matched in
    /// ShortcutManager.Update.
    /// </summary>
    public static class PressMode
    {
        public const int Hold = 1;
    }
    /// <summary>
    /// Renders modifiers in the fixed order Ctrl, Alt, Shift, then the key. Ctrl, Shift and
    /// KeyCode.S give "Ctrl+Shift+S".
    /// </summary>
    public override string ToString()
    {
        // Reuses the singleton's builder instead of allocating a new one. The returned string is a
        // separate copy, so later calls do not change it.
        StringBuilder temp = SingletonBehaviour<ShortcutManager>.Inst.sb;
        temp.Clear();

        #region 修饰键
        // The branches cover every combination of the three flags, so at most one modifier prefix
        // is written.
        if (_Ctrl && _Alt && _Shift)
        {
            temp.Append("Ctrl+Alt+Shift");
        }
        else if (_Ctrl && _Alt)
        {
            temp.Append("Ctrl+Alt");
        }
        else if (_Ctrl && _Shift)
        {
            temp.Append("Ctrl+Shift");
        }
        else if (_Alt && _Shift)
        {
            temp.Append("Alt+Shift");
        }
        else if (_Ctrl)
        {
            temp.Append("Ctrl");
        }
        else if (_Alt)
        {
            temp.Append("Alt");
        }
        else if (_Shift)
        {
            temp.Append("Shift");
        }
        #endregion

        #region _KeyCode
        // With no main key only the modifiers are written. With no modifiers as well, the result
        // is an empty string.
        if (_KeyCode != KeyCode.None)
        {
            if (temp.Length > 0)
                temp.Append("+");
            temp.Append(_KeyCode);
        }
        #endregion

        return temp.ToString();
    }
}

/// <summary>
/// Holds the live per-frame shortcut dispatch and an editable copy of the bindings for a settings
/// screen.
/// </summary>
public class ShortcutManager : SingletonBehaviour<ShortcutManager>
{
    /// <summary>
    /// Setting this to false stops all shortcut dispatch in Update without touching any bindings.
    /// </summary>
    [NonSerialized] public bool enableShortcut = true;
    /// <summary>
    /// Edits land here first and reach the live dictionary only when Apply is called; it is null
    /// before Init.
    /// </summary>
    public Dictionary<string, KeyConfig> keyMapBuffer;// 缓冲数组。初始化不要对key，value进行修饰

    public StringBuilder sb = new StringBuilder();// 避免GC

    void Start()
    {
    }
    /// <summary>
    /// Checks every registered binding each frame, so several actions can fire in the same frame.
    /// </summary>
    private void Update()
    {
        if (!enableShortcut) return;
        foreach (var item in StatisticsManager.action_KeyConfig_Dict)
        {
            // Press modes other than 0 and Hold match no case and are never dispatched.
            switch (item.Value._PressMode)
            {
                case 0: // 触发一次
                    {
                        var key = item.Key;
                        var value = item.Value;
                        // With no key code set, the one-shot mode fires on the frame a configured
                        // modifier goes down, so a modifier-only shortcut works here. Modifiers are
                        // read as held, so they may be pressed before the main key.
                        bool keyDown = value._KeyCode != KeyCode.None
                            ? Input.GetKeyDown(value._KeyCode)
                            : (value._Ctrl && (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl)))
                              || (value._Shift && (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)))
                              || (value._Alt && (Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt)));
                        bool ctrlHeld = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                        bool shiftHeld = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                        bool altHeld = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
                        // Modifiers must match exactly, not just be present. A Ctrl+S binding
                        // therefore does not fire while Shift is also held.
                        if (keyDown && value._Ctrl == ctrlHeld && value._Shift == shiftHeld && value._Alt == altHeld)
                        {
                            Main.Game.Context.PerformAction(key, null);
                        }
                    }
                    break;
                case KeyConfig.PressMode.Hold: // 持续触发
                    {
                        var key = item.Key;
                        var value = item.Value;
                        // Fires every frame for as long as the key and the exact modifier set stay
                        // held.
                        bool keyHeld = Input.GetKey(value._KeyCode);
                        bool ctrlHeld = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                        bool shiftHeld = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                        bool altHeld = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
                        if (keyHeld && value._Ctrl == ctrlHeld && value._Shift == shiftHeld && value._Alt == altHeld)
                        {
                            Main.Game.Context.PerformAction(key, null);
                        }
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// 初始化。从已注册字典中获取
    /// </summary>
    public void Init()
    {
        // The old dictionary is emptied in place before being dropped, so any other holder of that
        // reference sees it empty.
        keyMapBuffer?.Clear();
        keyMapBuffer = null;
        // KeyConfig is a struct, so the buffer holds its own values, and edits to it leave the
        // live bindings alone until Apply.
        keyMapBuffer = new(StatisticsManager.action_KeyConfig_Dict);
    }
    /// <summary>
    /// 重置
    /// </summary>
    public void Reset()
    {
        // Resets the registered bindings themselves; keyMapBuffer keeps its contents until Init
        // runs again.
        StatisticsManager.Init_Action_KeyConfig_Dict(true);
    }
    /// <summary>
    /// 应用
    /// </summary>
    public void Apply()
    {
        // Without Init there is nothing to apply, and nothing is saved.
        if (keyMapBuffer == null) return;

        foreach (var item in keyMapBuffer)
        {
            // Overwrites or adds each buffered entry. Live keys missing from the buffer keep their
            // current bindings.
            StatisticsManager.action_KeyConfig_Dict[item.Key] = item.Value;
        }
        // Saves only after all entries are copied, so the saved data reflects the whole edit.
        SaveCenter.SaveMetaData();
    }
    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void SetKeyConfig(string key, KeyConfig value)
    {
        if (keyMapBuffer == null) return;

        // Remapping an existing action keeps its trigger mode, so a one-shot binding stays
        // one-shot. A new key takes the mode given in value.
        if (keyMapBuffer.ContainsKey(key)) value._PressMode = keyMapBuffer[key]._PressMode;
        keyMapBuffer[key] = value;
    }

    /// <summary>
    /// 得到快捷键
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public KeyConfig GetKeyConfig(string key)
    {
        // A missing buffer or key yields a default value with KeyCode.None, no modifiers and
        // one-shot mode.
        if (keyMapBuffer == null || !keyMapBuffer.ContainsKey(key)) return default;
        return keyMapBuffer[key];
    }
    /// <summary>
    /// 检查冲突
    /// </summary>
    /// <returns></returns>
    public bool RepeatabilityCheck()
    {
        // Identical bindings collapse in the set. Five entries with two identical Ctrl+S bindings
        // give a set of 4, so the method returns true, meaning a conflict.
        using var set = BufferSet<KeyConfig>.Spawn(keyMapBuffer.Values);
        return set.Count != keyMapBuffer.Count;
    }
}
