/*
 * Declares the vocabulary of a data system as attributed enums: UI actions that take positional
 * parameters, events grouped by their source (equipment, game, monster, status, system plugin,
 * turret, UI), and per-equipment fields with labels and limits. Each enum carries a ContextFlags
 * attribute naming its own context. Event enums also carry an AllowedContextFlags attribute, built
 * by OR-ing members of the ContextFlags enum declared here. The file holds only declarations and
 * metadata and runs no logic of its own. System is imported for the Flags attribute on
 * ContextFlags.
 */
using System;

namespace Fields
{
    /// <summary>
    /// 动作-枚举。命名规则：Actions_BlockName
    /// </summary>
    [Utility.DataSystem.Attributes.ActionEnum(prefix = "UI/")]
    [Utility.DataSystem.Attributes.ContextFlags(ContextFlags.UI)]
    public enum Actions_UI
    {
        /// <summary>
        /// The second Action argument matches the number of Param attributes beneath it: one here,
        /// two for UI_ShowDialog_2 and UI_ShowImage, and zero for every member from
        /// UI_UpdateUIPanelHandfulItem on. Param's first argument is the zero-based slot index, so
        /// adding a parameter means adding a Param with the next index and raising that count as
        /// well.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("显示对话", 1)]
        [Utility.DataSystem.Attributes.Param(0, "文本名称", typeof(string), null)]
        UI_ShowDialog,
        /// <summary>
        /// Slot 0 is typed as string, while slot 1 passes null where a type would go; UI_ShowImage
        /// splits its two slots the same way.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("显示对话_2", 2)]
        [Utility.DataSystem.Attributes.Param(0, "文本名称", typeof(string), null)]
        [Utility.DataSystem.Attributes.Param(1, "持续时间", null, null)]
        UI_ShowDialog_2,
        [Utility.DataSystem.Attributes.Action("显示图片", 2)]
        [Utility.DataSystem.Attributes.Param(0, "图片名称", typeof(string), null)]
        [Utility.DataSystem.Attributes.Param(1, "持续时间", null, null)]
        UI_ShowImage,
        /// <summary>
        /// Unlike the slash-grouped labels around it, this display string is a dotted English name;
        /// its one parameter is named expression and left untyped, while UI_Debug_LogString below
        /// types its parameter as string.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("Debug.LogExpression", 1)]
        [Utility.DataSystem.Attributes.Param(0, "expression", null, null)]
        UI_Debug_LogExpression,
        [Utility.DataSystem.Attributes.Action("Debug.LogString", 1)]
        [Utility.DataSystem.Attributes.Param(0, "string", typeof(string), null)]
        UI_Debug_LogString,
        /// <summary>
        /// From here to the end of the enum, every action takes no parameters. The text before the
        /// slash groups them by verb: 显示 and 隐藏 pairs, 可见 and 不可见 pairs, one 启用 and 禁用 pair, a
        /// single 播放动效 entry, and 快捷键 entries at the end.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("刷新手牌", 0)]
        UI_UpdateUIPanelHandfulItem,
        /// <summary>
        /// The backpack panel has both this 显示/隐藏 pair and a separate 可见/不可见 pair
        /// (UI_Visible_UIPanel_Backpack). These are distinct members with distinct values, so a
        /// script that picks one does not reference the other.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("显示/背包面板", 0)]
        UI_ShowUIPanelBackpack,
        [Utility.DataSystem.Attributes.Action("隐藏/背包面板", 0)]
        UI_HideUIPanelBackpack,
        [Utility.DataSystem.Attributes.Action("显示/插件面板", 0)]
        UI_ShowUIPanelSystemPlugin,
        [Utility.DataSystem.Attributes.Action("隐藏/插件面板", 0)]
        UI_HideUIPanelSystemPlugin,
        /// <summary>
        /// The building panel gets only a hide action; this enum has no 显示/建筑面板 member.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("隐藏/建筑面板", 0)]
        UI_HideUIPanelBuilding,
        [Utility.DataSystem.Attributes.Action("显示/战斗统计", 0)]
        UI_ShowAttackInfo,
        [Utility.DataSystem.Attributes.Action("隐藏/战斗统计", 0)]
        UI_HideAttackInfo,
        [Utility.DataSystem.Attributes.Action("显示/合成表", 0)]
        UI_ShowCraftTable,
        [Utility.DataSystem.Attributes.Action("隐藏/合成表", 0)]
        UI_HideCraftTable,
        /// <summary>
        /// The labels split the bottom area in two: Bottom1 is the backpack and plugin buttons,
        /// Bottom2 is the hand cards, and Bottom1_2 is both. The UI_ShowBottom1, UI_ShowBottom2 and
        /// UI_ShowBottom1_2 variants below divide the same way.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("隐藏/背包、插件按钮和手牌", 0)]
        UI_HideBottom1_2,
        [Utility.DataSystem.Attributes.Action("显示/手牌", 0)]
        UI_ShowBottom2,
        [Utility.DataSystem.Attributes.Action("显示/背包、插件按钮和手牌", 0)]
        UI_ShowBottom1_2,
        [Utility.DataSystem.Attributes.Action("显示/背包、插件按钮", 0)]
        UI_ShowBottom1,
        [Utility.DataSystem.Attributes.Action("显示/右下角", 0)]
        UI_ShowRightCorner,
        [Utility.DataSystem.Attributes.Action("隐藏/右下角", 0)]
        UI_HideRightCorner,
        /// <summary>
        /// StartBattle in these member names is labelled as the next-level button (下一关按钮). The same
        /// mapping holds for the visibility and enable/disable members further down.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("显示/下一关按钮", 0)]
        UI_ShowStartBattle,
        [Utility.DataSystem.Attributes.Action("显示/抽牌按钮和补给数量", 0)]
        UI_ShowDrawCard_SupplyCount,
        [Utility.DataSystem.Attributes.Action("显示/掉落等级", 0)]
        UI_ShowLootLevel,
        [Utility.DataSystem.Attributes.Action("显示/补给等级", 0)]
        UI_ShowSupplyLevel,
        [Utility.DataSystem.Attributes.Action("可见/移除按钮", 0)]
        UI_Visible_BtnRemove,
        [Utility.DataSystem.Attributes.Action("不可见/移除按钮", 0)]
        UI_InVisible_BtnRemove,
        [Utility.DataSystem.Attributes.Action("可见/购买地块按钮(新手引导)", 0)]
        UI_Visible_BtnBuyGround,
        [Utility.DataSystem.Attributes.Action("不可见/购买地块按钮(新手引导)", 0)]
        UI_InVisible_BtnBuyGround,
        [Utility.DataSystem.Attributes.Action("可见/购买地块按钮(系统插件)", 0)]
        UI_Visible_BtnBuyGround_SystemPlugin,
        [Utility.DataSystem.Attributes.Action("不可见/购买地块按钮(系统插件)", 0)]
        UI_InVisible_BtnBuyGround_SystemPlugin,
        [Utility.DataSystem.Attributes.Action("可见/战斗统计按钮和缩略图", 0)]
        UI_Visible_BtnAttackInfo,
        [Utility.DataSystem.Attributes.Action("不可见/战斗统计按钮和缩略图", 0)]
        UI_InVisible_BtnAttackInfo,
        [Utility.DataSystem.Attributes.Action("可见/合成表", 0)]
        UI_Visible_CraftTable,
        [Utility.DataSystem.Attributes.Action("不可见/合成表", 0)]
        UI_InVisible_CraftTable,
        [Utility.DataSystem.Attributes.Action("可见/背包、插件按钮和手牌", 0)]
        UI_Visible_Bottom1_2,
        [Utility.DataSystem.Attributes.Action("不可见/背包、插件按钮和手牌", 0)]
        UI_InVisible_Bottom1_2,
        [Utility.DataSystem.Attributes.Action("可见/背包、插件按钮", 0)]
        UI_Visible_Bottom1,
        [Utility.DataSystem.Attributes.Action("可见/手牌", 0)]
        UI_Visible_Bottom2,
        [Utility.DataSystem.Attributes.Action("可见/右下角", 0)]
        UI_Visible_RightCorner,
        [Utility.DataSystem.Attributes.Action("不可见/右下角", 0)]
        UI_InVisible_RightCorner,
        [Utility.DataSystem.Attributes.Action("可见/下一关按钮", 0)]
        UI_VisibleBtnStartBattle,
        [Utility.DataSystem.Attributes.Action("不可见/下一关按钮", 0)]
        UI_InVisibleBtnStartBattle,
        [Utility.DataSystem.Attributes.Action("可见/抽牌按钮", 0)]
        UI_VisibleBtn_DrawCard,
        [Utility.DataSystem.Attributes.Action("不可见/抽牌按钮", 0)]
        UI_InVisibleBtn_DrawCard,
        [Utility.DataSystem.Attributes.Action("可见/补给数量", 0)]
        UI_VisibleButton_SupplyCount,
        [Utility.DataSystem.Attributes.Action("不可见/补给数量", 0)]
        UI_InVisibleButton_SupplyCount,
        [Utility.DataSystem.Attributes.Action("可见/芯片", 0)]
        UI_VisibleComponent_GainChip,
        [Utility.DataSystem.Attributes.Action("不可见/芯片", 0)]
        UI_InVisibleComponent_GainChip,
        [Utility.DataSystem.Attributes.Action("可见/掉落等级", 0)]
        UI_VisibleUIPanel_DropLevel,
        [Utility.DataSystem.Attributes.Action("不可见/掉落等级", 0)]
        UI_InVisibleUIPanel_DropLevel,
        [Utility.DataSystem.Attributes.Action("可见/补给等级", 0)]
        UI_VisibleButton_SupplyLevel,
        [Utility.DataSystem.Attributes.Action("不可见/补给等级", 0)]
        UI_InVisibleButton_SupplyLevel,
        [Utility.DataSystem.Attributes.Action("可见/升级补给等级花费", 0)]
        UI_VisibleLabel_UpgradeSupplyLevelCost,
        [Utility.DataSystem.Attributes.Action("不可见/升级补给等级花费", 0)]
        UI_InVisibleLabel_UpgradeSupplyLevelCost,
        [Utility.DataSystem.Attributes.Action("可见/升级补给等级按钮", 0)]
        UI_VisibleBtn_UpgradeSupplyLevel,
        [Utility.DataSystem.Attributes.Action("不可见/升级补给等级按钮", 0)]
        UI_InVisible_Btn_UpgradeSupplyLevel,
        [Utility.DataSystem.Attributes.Action("可见/怪物信息按钮", 0)]
        UI_Visible_Button_MonsterInfo,
        [Utility.DataSystem.Attributes.Action("不可见/怪物信息按钮", 0)]
        UI_InVisible_Button_MonsterInfo,
        [Utility.DataSystem.Attributes.Action("可见/背包面板", 0)]
        UI_Visible_UIPanel_Backpack,
        [Utility.DataSystem.Attributes.Action("不可见/背包面板", 0)]
        UI_InVisible_UIPanel_Backpack,
        [Utility.DataSystem.Attributes.Action("可见/插件面板", 0)]
        UI_Visible_UIPanel_SystemPlugin,
        [Utility.DataSystem.Attributes.Action("不可见/插件面板", 0)]
        UI_InVisible_UIPanel_SystemPlugin,
        /// <summary>
        /// This is the only 启用/禁用 pair in the enum, and it acts on the same next-level button that
        /// UI_VisibleBtnStartBattle and UI_InVisibleBtnStartBattle show and hide.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("启用/下一关按钮", 0)]
        UI_EnableBtnStartBattle,
        [Utility.DataSystem.Attributes.Action("禁用/下一关按钮", 0)]
        UI_DisableBtnStartBattle,
        [Utility.DataSystem.Attributes.Action("播放动效/掉落等级提示", 0)]
        UI_PlayTransition_DropLevelTip,
        /// <summary>
        /// The 快捷键 block runs from here to the end of the enum. Since these entries take no
        /// parameters, any key-specific choice is encoded in the member itself, as with UI_Speed1
        /// to UI_Speed3 and UI_PlaceIBuildable0 to UI_PlaceIBuildable9.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("快捷键/居中摄像机", 0)]
        UI_CenterCamera,
        [Utility.DataSystem.Attributes.Action("快捷键/向前移动摄像机", 0)]
        UI_MoveCameraForward,
        [Utility.DataSystem.Attributes.Action("快捷键/向左移动摄像机", 0)]
        UI_MoveCameraLeft,
        [Utility.DataSystem.Attributes.Action("快捷键/向右移动摄像机", 0)]
        UI_MoveCameraRight,
        [Utility.DataSystem.Attributes.Action("快捷键/向后移动摄像机", 0)]
        UI_MoveCameraBack,
        [Utility.DataSystem.Attributes.Action("快捷键/顺时针旋转摄像机", 0)]
        UI_RotateCameraClockwise,
        [Utility.DataSystem.Attributes.Action("快捷键/逆时针旋转摄像机", 0)]
        UI_RotateCameraCounterclockwise,
        [Utility.DataSystem.Attributes.Action("快捷键/切换俯角", 0)]
        UI_SwitchCameraDepressAngle,
        [Utility.DataSystem.Attributes.Action("快捷键/塔信息缩略图", 0)]
        UI_BuildingInfoThumbnail,
        [Utility.DataSystem.Attributes.Action("快捷键/拆除", 0)]
        UI_Remove,
        [Utility.DataSystem.Attributes.Action("快捷键/速度1", 0)]
        UI_Speed1,
        [Utility.DataSystem.Attributes.Action("快捷键/速度2", 0)]
        UI_Speed2,
        [Utility.DataSystem.Attributes.Action("快捷键/速度3", 0)]
        UI_Speed3,
        /// <summary>
        /// There are ten slot-numbered members, 0 to 9, rather than one action with an index
        /// parameter. Their integer values are consecutive, so (int)UI_PlaceIBuildable0 + 3 equals
        /// (int)UI_PlaceIBuildable3, but only while no member is inserted between them.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("快捷键/放置物体0", 0)]
        UI_PlaceIBuildable0,
        [Utility.DataSystem.Attributes.Action("快捷键/放置物体1", 0)]
        UI_PlaceIBuildable1,
        [Utility.DataSystem.Attributes.Action("快捷键/放置物体2", 0)]
        UI_PlaceIBuildable2,
        [Utility.DataSystem.Attributes.Action("快捷键/放置物体3", 0)]
        UI_PlaceIBuildable3,
        [Utility.DataSystem.Attributes.Action("快捷键/放置物体4", 0)]
        UI_PlaceIBuildable4,
        [Utility.DataSystem.Attributes.Action("快捷键/放置物体5", 0)]
        UI_PlaceIBuildable5,
        [Utility.DataSystem.Attributes.Action("快捷键/放置物体6", 0)]
        UI_PlaceIBuildable6,
        [Utility.DataSystem.Attributes.Action("快捷键/放置物体7", 0)]
        UI_PlaceIBuildable7,
        [Utility.DataSystem.Attributes.Action("快捷键/放置物体8", 0)]
        UI_PlaceIBuildable8,
        [Utility.DataSystem.Attributes.Action("快捷键/放置物体9", 0)]
        UI_PlaceIBuildable9,
        [Utility.DataSystem.Attributes.Action("快捷键/退出界面", 0)]
        UI_Esc,
        [Utility.DataSystem.Attributes.Action("快捷键/旋转", 0)]
        UI_Rotate,
        [Utility.DataSystem.Attributes.Action("快捷键/开关合成表", 0)]
        UI_ToggleCraftTable,
        [Utility.DataSystem.Attributes.Action("快捷键/开关装备库", 0)]
        UI_ToggleBackpack,
        [Utility.DataSystem.Attributes.Action("快捷键/开关插件库", 0)]
        UI_ToggleSystemPlugin,
        [Utility.DataSystem.Attributes.Action("快捷键/开关伤害榜", 0)]
        UI_ToggleAttackInfo,
        [Utility.DataSystem.Attributes.Action("快捷键/开关怪物栏", 0)]
        UI_ToggleMonsterInfo,
        [Utility.DataSystem.Attributes.Action("快捷键/开关抽取补给", 0)]
        UI_ToggleDrawCard,
        [Utility.DataSystem.Attributes.Action("快捷键/开始战斗", 0)]
        UI_StartBattle,
        /// <summary>
        /// This is the last member. No member sets an explicit value, so each one's integer is its
        /// position. New actions belong at the end, because inserting one earlier shifts the
        /// integer of every member after it.
        /// </summary>
        [Utility.DataSystem.Attributes.Action("快捷键/拆除所有出怪口", 0)]
        UI_RemoveAllSpawner,
    }

    /// <summary>
    /// Context flags compared as plain ints.
    /// </summary>
    public static class FieldContextFlags
    {
        /// <summary>
        /// This is 64, bit 6: the one bit between SystemPlugin (32) and UI (128) that ContextFlags
        /// leaves unnamed. Because ContextFlags.All sets every bit, ((int)ContextFlags.All &amp;
        /// Others) is 64, not 0.
        /// </summary>
        public const int Others = 1 << 6;
    }

    /// <summary>
    /// Every named member is a single distinct bit, so several kinds can be combined with | in the
    /// AllowedContextFlags attributes. Value 1 &lt;&lt; 6 is FieldContextFlags.Others. A new kind needs a
    /// fresh bit that no member already uses.
    /// </summary>
    [Flags]
    public enum ContextFlags
    {
        /// <summary>
        /// None is 0, so ANDing any value with it gives 0. A test such as (value &amp; None) != 0
        /// is never true, and HasFlag(None) is true for every value.
        /// </summary>
        None = 0,
        /// <summary>
        /// Game is OR-ed into every AllowedContextFlags list in this file, including the
        /// member-level one on Turret_OnAttack, and it is the only flag allowed on Events_Game.
        /// </summary>
        Game = 1 << 0,
        Turret = 1 << 1,
        Equipment = 1 << 2,
        Monster = 1 << 3,
        Status = 1 << 4,
        SystemPlugin = 1 << 5,
        /// <summary>
        /// UI skips to bit 7 (128). A new context given bit 6 would collide with
        /// FieldContextFlags.Others, so the next free bit is 1 &lt;&lt; 8.
        /// </summary>
        UI = 1 << 7,
        /// <summary>
        /// ~0 is -1 as an int, with all 32 bits set. That includes bit 6 and every bit without a
        /// named member, so All also covers FieldContextFlags.Others and any flag added later.
        /// </summary>
        All = ~0
    }

    /// <summary>
    /// 事件-枚举。命名规则：Events_BlockName
    /// </summary>
    [Utility.DataSystem.Attributes.EventEnum(prefix = "装备/")]
    [Utility.DataSystem.Attributes.ContextFlags(ContextFlags.Equipment)]
    [Utility.DataSystem.Attributes.AllowedContextFlags(ContextFlags.Equipment | ContextFlags.Game | ContextFlags.Turret | ContextFlags.Monster)]
    public enum Events_Equipment
    {
        /// <summary>
        /// The enum-level allowed set, Equipment | Game | Turret | Monster, is 4 | 1 | 2 | 8 = 15;
        /// it leaves out Status, SystemPlugin and UI.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("获得时")]
        Equipment_OnGain,
        [Utility.DataSystem.Attributes.Event("装备时")]
        Equipment_OnEquip,
        [Utility.DataSystem.Attributes.Event("卸下时")]
        Equipment_OnUnEquip,
        [Utility.DataSystem.Attributes.Event("点击时")]
        Equipment_OnClickCard,
    }
    /// <summary>
    /// 事件-枚举。命名规则：Events_BlockName
    /// </summary>
    [Utility.DataSystem.Attributes.EventEnum(prefix = "游戏/")]
    [Utility.DataSystem.Attributes.ContextFlags(ContextFlags.Game)]
    [Utility.DataSystem.Attributes.AllowedContextFlags(ContextFlags.Game)]
    public enum Events_Game
    {
        /// <summary>
        /// These two battle ticks, per second and per tenth of a second, are the only members in
        /// the file with a Debug attribute, both with argument 0. The enum's allowed set is Game
        /// alone, value 1, the narrowest in the file.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("战斗-每秒时")]
        [Utility.DataSystem.Attributes.Debug(0)]
        Game_Battle_OnSecond,
        [Utility.DataSystem.Attributes.Event("战斗-每0.1秒时")]
        [Utility.DataSystem.Attributes.Debug(0)]
        Game_Battle_OnOneTenthSecond,
        [Utility.DataSystem.Attributes.Event("游戏开始时")]
        Game_OnStart,
        [Utility.DataSystem.Attributes.Event("游戏结束时")]
        Game_OnEnd,
        [Utility.DataSystem.Attributes.Event("关卡开始时")]
        Game_OnLevelStart,
        [Utility.DataSystem.Attributes.Event("关卡结束时")]
        Game_OnLevelEnd,
        [Utility.DataSystem.Attributes.Event("建造开始时")]
        Game_OnConstructionStart,
        [Utility.DataSystem.Attributes.Event("建造结束时")]
        Game_OnConstructionEnd,
        [Utility.DataSystem.Attributes.Event("战斗开始时")]
        Game_OnBattleStart,
        [Utility.DataSystem.Attributes.Event("战斗结束时")]
        Game_OnBattleEnd,
        [Utility.DataSystem.Attributes.Event("塔合成时")]
        Game_OnTurretCraft,
        [Utility.DataSystem.Attributes.Event("获得装备时")]
        Game_OnGainEquipment,
        [Utility.DataSystem.Attributes.Event("获得系统插件时")]
        Game_OnGainSystemPlugin,
        [Utility.DataSystem.Attributes.Event("解锁成就时")]
        Game_OnUnlockAchievement,
        /// <summary>
        /// Two change events close the enum. Each label is 变化时 followed by what changed (currency,
        /// supply chance), the same pattern Turret_OnChange_Equipment uses.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("变化时-货币")]
        Game_OnChange_Currency,
        [Utility.DataSystem.Attributes.Event("变化时-补给机会")]
        Game_OnChange_SupplyChance,
    }
    /// <summary>
    /// 事件-枚举。命名规则：Events_BlockName
    /// </summary>
    [Utility.DataSystem.Attributes.EventEnum(prefix = "怪物/")]
    [Utility.DataSystem.Attributes.ContextFlags(ContextFlags.Monster)]
    [Utility.DataSystem.Attributes.AllowedContextFlags(ContextFlags.Monster | ContextFlags.Game)]
    public enum Events_Monster
    {
        /// <summary>
        /// The allowed set Monster | Game is 8 | 1 = 9, which leaves out Turret, Equipment, Status,
        /// SystemPlugin and UI.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("诞生时")]
        Monster_OnCreate,
        [Utility.DataSystem.Attributes.Event("经过格子中心时")]
        Monster_OnPassTile,
        [Utility.DataSystem.Attributes.Event("被击中时")]
        Monster_OnBeingHit,
        [Utility.DataSystem.Attributes.Event("死亡时")]
        Monster_OnDie,
        /// <summary>
        /// Pre- events are separate members from their On- counterparts: Monster_PreSufferingDamage
        /// and Monster_OnSufferingDamage are two distinct values, each with its own label.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("将要受到伤害时")]
        Monster_PreSufferingDamage,
        [Utility.DataSystem.Attributes.Event("受到伤害时")]
        Monster_OnSufferingDamage,
        [Utility.DataSystem.Attributes.Event("受到酸蚀时")]
        Monster_OnGainAcid,
        [Utility.DataSystem.Attributes.Event("受到酸蚀伤害时")]
        Monster_OnTakeAcidDamage,
        [Utility.DataSystem.Attributes.Event("融合别的怪物时")]
        Monster_OnMergeOtherMonster,
        [Utility.DataSystem.Attributes.Event("到达核心时")]
        Monster_OnArriveCore,
        [Utility.DataSystem.Attributes.Event("将要设置最大生命值时")]
        Monster_PreSetMaXHP,
        [Utility.DataSystem.Attributes.Event("仆从死亡时")]
        Monster_OnMinionDie,
        [Utility.DataSystem.Attributes.Event("仆从兄弟死亡时")]
        Monster_OnSiblingMinionDie,
    }
    /// <summary>
    /// 事件-枚举。命名规则：Events_BlockName
    /// </summary>
    [Utility.DataSystem.Attributes.EventEnum(prefix = "状态/")]
    [Utility.DataSystem.Attributes.ContextFlags(ContextFlags.Status)]
    [Utility.DataSystem.Attributes.AllowedContextFlags(ContextFlags.Status | ContextFlags.Monster | ContextFlags.Game)]
    public enum Events_Status
    {
        /// <summary>
        /// The allowed set Status | Monster | Game is 16 | 8 | 1 = 25.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("开始时")]
        Status_OnStart,
        [Utility.DataSystem.Attributes.Event("融合时")]
        Status_OnMerge,
        [Utility.DataSystem.Attributes.Event("移除时")]
        Status_OnRemove,
    }
    /// <summary>
    /// 事件-枚举。命名规则：Events_BlockName
    /// </summary>
    [Utility.DataSystem.Attributes.EventEnum(prefix = "系统插件/")]
    [Utility.DataSystem.Attributes.ContextFlags(ContextFlags.SystemPlugin)]
    [Utility.DataSystem.Attributes.AllowedContextFlags(ContextFlags.Game | ContextFlags.UI | ContextFlags.SystemPlugin)]
    public enum Events_SystemPlugin
    {
        /// <summary>
        /// This enum has a single member. Its allowed set, Game | UI | SystemPlugin = 1 | 128 | 32
        /// = 161, is the only one apart from Events_UI that includes UI.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("获得时")]
        SystemPlugin_OnGain,
    }
    /// <summary>
    /// 事件-枚举。命名规则：Events_BlockName
    /// </summary>
    [Utility.DataSystem.Attributes.EventEnum(prefix = "塔/")]
    [Utility.DataSystem.Attributes.ContextFlags(ContextFlags.Turret)]
    [Utility.DataSystem.Attributes.AllowedContextFlags(ContextFlags.Game | ContextFlags.Turret | ContextFlags.Monster)]
    public enum Events_Turret
    {
        /// <summary>
        /// This member carries its own AllowedContextFlags, Game | Turret = 3, which leaves out
        /// Monster from the enum-level set Game | Turret | Monster = 11. It is the only
        /// member-level allowed set in the file.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("攻击时")]
        [Utility.DataSystem.Attributes.AllowedContextFlags(ContextFlags.Game | ContextFlags.Turret)]
        Turret_OnAttack,
        [Utility.DataSystem.Attributes.Event("造成伤害时")]
        Turret_OnDamage,
        [Utility.DataSystem.Attributes.Event("命中时")]
        Turret_OnHit,
        [Utility.DataSystem.Attributes.Event("击杀时")]
        Turret_OnKill,
        [Utility.DataSystem.Attributes.Event("暴击时")]
        Turret_OnCrit,
        [Utility.DataSystem.Attributes.Event("参与合成时")]
        Turret_OnCraft,
        [Utility.DataSystem.Attributes.Event("变化时-装备")]
        Turret_OnChange_Equipment,
    }
    /// <summary>
    /// 事件-枚举。命名规则：Events_BlockName
    /// </summary>
    [Utility.DataSystem.Attributes.EventEnum(prefix = "UI/")]
    [Utility.DataSystem.Attributes.ContextFlags(ContextFlags.UI)]
    [Utility.DataSystem.Attributes.AllowedContextFlags(ContextFlags.Game | ContextFlags.UI)]
    public enum Events_UI
    {
        /// <summary>
        /// The allowed set Game | UI is 1 | 128 = 129. Click events for the speed, option,
        /// draw-card, craft-table and go buttons come first. Rollover (悬停) events follow for the
        /// same buttons in the same order, plus one for the drop-level panel.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("点击_速度x1_时")]
        UI_OnClick_Btn_Speed_X1,
        [Utility.DataSystem.Attributes.Event("点击_速度x2_时")]
        UI_OnClick_Btn_Speed_X2,
        [Utility.DataSystem.Attributes.Event("点击_速度x4_时")]
        UI_OnClick_Btn_Speed_X4,
        [Utility.DataSystem.Attributes.Event("点击_选项_时")]
        UI_OnClick_Btn_Option,
        [Utility.DataSystem.Attributes.Event("点击_抽卡_时")]
        UI_OnClick_Btn_DrawCard,
        [Utility.DataSystem.Attributes.Event("点击_合成表_时")]
        UI_OnClick_Btn_CraftTable,
        [Utility.DataSystem.Attributes.Event("点击_go_时")]
        UI_OnClick_Btn_StartBattle,
        [Utility.DataSystem.Attributes.Event("悬停_速度x1_时")]
        UI_OnRollOver_Btn_Speed_X1,
        [Utility.DataSystem.Attributes.Event("悬停_速度x2_时")]
        UI_OnRollOver_Btn_Speed_X2,
        [Utility.DataSystem.Attributes.Event("悬停_速度x4_时")]
        UI_OnRollOver_Btn_Speed_X4,
        [Utility.DataSystem.Attributes.Event("悬停_选项_时")]
        UI_OnRollOver_Btn_Option,
        [Utility.DataSystem.Attributes.Event("悬停_抽卡_时")]
        UI_OnRollOver_Btn_DrawCard,
        [Utility.DataSystem.Attributes.Event("悬停_合成表_时")]
        UI_OnRollOver_Btn_CraftTable,
        [Utility.DataSystem.Attributes.Event("悬停_go_时")]
        UI_OnRollOver_Btn_StartBattle,
        [Utility.DataSystem.Attributes.Event("悬停_掉落等级_时")]
        UI_OnRollOver_PanelDropLevel,
        /// <summary>
        /// From here on, the labels describe gameplay moments seen from the UI rather than button
        /// input: construction ticks, placing objects, platforms and ground, path connection, card
        /// draws, core damage, kills and card clicks.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("玩家建设中每秒时")]
        UI_OnConstructionTick,
        [Utility.DataSystem.Attributes.Event("玩家放置时")]
        UI_OnPlaceObject,
        [Utility.DataSystem.Attributes.Event("玩家放置平台时")]
        UI_OnPlacePlatform,
        [Utility.DataSystem.Attributes.Event("玩家放置地块时")]
        UI_OnPlaceGround,
        [Utility.DataSystem.Attributes.Event("地面形成通路时")]
        UI_OnConnecting,
        [Utility.DataSystem.Attributes.Event("地面未形成通路时")]
        UI_OnDisconnecting,
        [Utility.DataSystem.Attributes.Event("获得地块时")]
        UI_OnGainGround,
        [Utility.DataSystem.Attributes.Event("玩家抽卡时")]
        UI_OnDrawCard,
        [Utility.DataSystem.Attributes.Event("核心受伤时")]
        UI_OnCoreHurt,
        [Utility.DataSystem.Attributes.Event("怪物被击杀时")]
        UI_OnMonsterBeingKilled,
        [Utility.DataSystem.Attributes.Event("玩家点击平台卡片时")]
        UI_OnClickPlatformCard,
        [Utility.DataSystem.Attributes.Event("玩家点击3x3地块卡片时")]
        UI_OnClick3x3GroundCard,
        [Utility.DataSystem.Attributes.Event("玩家点击1x1地块卡片时")]
        UI_OnClick1x1GroundCard,
        [Utility.DataSystem.Attributes.Event("玩家点击核心卡片时")]
        UI_OnClickCoreCard,
        [Utility.DataSystem.Attributes.Event("玩家点击出怪口卡片时")]
        UI_OnClickSpawnerCard,
        [Utility.DataSystem.Attributes.Event("获得塔时")]
        UI_OnGainTurret,
        /// <summary>
        /// By their labels, these two track whether all spawners are connected, while
        /// UI_OnConnecting and UI_OnDisconnecting above track whether the ground forms a path.
        /// </summary>
        [Utility.DataSystem.Attributes.Event("出怪口全部连通时")]
        OnSpawnerConnect,
        [Utility.DataSystem.Attributes.Event("出怪口未全部连通时")]
        OnSpawnerDisconnect,
    }


    /// <summary>
    /// 字段-枚举。命名规则：F_BlockName
    /// </summary>
    [Utility.DataSystem.Attributes.FieldEnum(prefix = "装备/")]
    [Utility.DataSystem.Attributes.ContextFlags(ContextFlags.Equipment)]
    [Utility.DataSystem.Attributes.IsContextLocal]
    public enum F_Equipment
    {
        /// <summary>
        /// F_Equipment is the only enum here marked IsContextLocal, and it has no
        /// AllowedContextFlags. Every field in it passes 0 as the second attribute argument.
        /// </summary>
        [Utility.DataSystem.Attributes.Bool("是永久的", 0)]
        Equipment_IsPermanent,
        /// <summary>
        /// Initial and current values come in pairs: InitLifeTime with LifeTime, and InitUseTimes
        /// with UseTimes. These four are the only fields given Min = 0; the counters below carry no
        /// Min.
        /// </summary>
        [Utility.DataSystem.Attributes.Number("初始生命时长", 0, Min = 0)]
        Equipment_InitLifeTime,
        [Utility.DataSystem.Attributes.Number("生命时间", 0, Min = 0)]
        Equipment_LifeTime,
        [Utility.DataSystem.Attributes.Bool("是无限使用的", 0)]
        Equipment_IsUnlimitedUse,
        [Utility.DataSystem.Attributes.Number("初始使用次数", 0, Min = 0)]
        Equipment_InitUseTimes,
        [Utility.DataSystem.Attributes.Number("使用次数", 0, Min = 0)]
        Equipment_UseTimes,
        /// <summary>
        /// The four counters that follow (attack count, damage count, kill count and damage sum)
        /// are the only fields marked NotEditable.
        /// </summary>
        [Utility.DataSystem.Attributes.Number("攻击次数-全局", 0)]
        [Utility.DataSystem.Attributes.NotEditable]
        Equipment_AttackCount_Total,
        [Utility.DataSystem.Attributes.Number("伤害次数-战斗", 0)]
        [Utility.DataSystem.Attributes.NotEditable]
        Equipment_DamageCount_Total,
        [Utility.DataSystem.Attributes.Number("击杀次数-全局", 0)]
        [Utility.DataSystem.Attributes.NotEditable]
        Equipment_KillCount_Total,
        [Utility.DataSystem.Attributes.Number("伤害总量-全局", 0)]
        [Utility.DataSystem.Attributes.NotEditable]
        Equipment_DamageSum_Total,
        /// <summary>
        /// IsTimeout and StoredValue are the only fields with AllowCache(false); the other ten
        /// fields carry no AllowCache attribute.
        /// </summary>
        [Utility.DataSystem.Attributes.Bool("时间耗尽", 0)]
        [Utility.DataSystem.Attributes.AllowCache(false)]
        Equipment_IsTimeout,
        /// <summary>
        /// This is the last field. Like the rest it relies on implicit numbering, so
        /// Equipment_IsPermanent is 0 and this field is 11, and inserting a field earlier shifts
        /// every value after it.
        /// </summary>
        [Utility.DataSystem.Attributes.Number("储存值", 0)]
        [Utility.DataSystem.Attributes.AllowCache(false)]
        Equipment_StoredValue,
    }
}
