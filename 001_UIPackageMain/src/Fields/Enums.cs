/*
 * Declares one action catalogue per context: equipment, game, monster and turret. Each enum has an
 * ActionEnum prefix and a ContextFlags value, and only the equipment enum is also IsContextLocal.
 * An Action attribute gives a display label and, where present, a parameter count. Param
 * attributes label slots by index, and a type argument names the setting type a slot holds.
 */
using System.Linq.Expressions;
using DataSystem;
using Utility.DataSystem.Attributes;

namespace Fields
{
	#region Action Enums

	/// <summary>
	/// 命名格式：[Field.Context]_[FunctionDescription]
	/// </summary>
	[ActionEnum(prefix = "装备/"), IsContextLocal]
	[ContextFlags(ContextFlags.Equipment)]
	public enum Actions_Equipment
	{
		/// <summary>
		/// The trailing 1 is the parameter count, and no Param attribute is declared, so the single
		/// slot has no label or type here.
		/// </summary>
		[Action("设置储存值", 1)]
		Equipment_SetStoredValue,
		[Action("增加储存值", 1)]
		Equipment_GainStoredValue,
		[Action("增加生命时长", 1)]
		Equipment_GainLifeTime,
		[Action("增加使用次数", 1)]
		Equipment_GainUseTimes,
		/// <summary>
		/// No count is given, so this action takes no parameters, and none are declared.
		/// </summary>
		[Action("随机装备在一个普通塔")]
		Equipment_RandomlyEquippedOnABaseTurret,
		[Action("卸下装备")]
		Equipment_UnEquip,
		[Action("销毁装备")]
		Equipment_DestroyEquip
	}

	/// <summary>
	/// Game-wide actions are tied to ContextFlags.Game and, unlike the equipment enum, are not
	/// marked IsContextLocal.
	/// </summary>
	[ActionEnum(prefix = "游戏/")]
	[ContextFlags(ContextFlags.Game)]
	public enum Actions_Game
	{
		[Action("获得货币", 1)]
		Game_GainCurrency,
		[Action("获得奖励金", 1)]
		Game_GainCurrencyLevelReward,
		/// <summary>
		/// Param index 0 fills the single slot the count allows, and its type marks that slot as an
		/// EquipmentSetting rather than a plain number.
		/// </summary>
		[Action("获得装备-直接", 1)]
		[Param(0, "装备", typeof(EquipmentSetting))]
		Game_GainEquipment_Directly,
		[Action("获得装备-掉落池", 1)]
		[Param(0, "数量")]
		Game_GainEquipment_FromPool,
		[Action("获得装备-随机", 1)]
		[Param(0, "数量")]
		Game_GainEquipment_Random,
		[Action("获得插件-直接", 1)]
		[Param(0, "插件", typeof(SystemPluginSetting))]
		Game_GainSystemPlugin_Directly,
		[Action("获得插件-掉落池", 1)]
		[Param(0, "数量")]
		Game_GainSystemPlugin_FromPool,
		[Action("获得建筑", 1)]
		[Param(0, "建筑", typeof(BuildingSetting))]
		Game_GainBuilding,
		[Action("获得建筑-数量", 2)]
		[Param(0, "建筑", typeof(BuildingSetting))]
		[Param(1, "数量")]
		Game_GainBuildingSeveral,
		/// <summary>
		/// One string slot encodes several buildings: entries are split by | and each pairs a
		/// setting name with a count by _, so A1_1|B5_2 means one A1 and two B5.
		/// </summary>
		[Action("获得建筑-设置名_数量，格式：A1_1|B5_2|C2_3", 1)]
		[Param(0, "设置名_数量", typeof(string))]
		Game_GainBuildingWithTypeAndCount,
		[Action("获得地块组", 1)]
		[Param(0, "地块组", typeof(TileGroupSetting))]
		Game_GainTileGroup,
		[Action("获得地块组-数量", 2)]
		[Param(0, "地块组", typeof(TileGroupSetting))]
		[Param(1, "数量")]
		Game_GainTileGroupWithCount,
		[Action("获得平台", 1)]
		[Param(0, "数量")]
		Game_GainPlatform,
		/// <summary>
		/// Slot 1 lists platform names to exclude, separated by |, as in the label's
		/// I_Platform|L_Platform example.
		/// </summary>
		[Action("获得平台-排除，格式：I_Platform|L_Platform", 2)]
		[Param(0, "数量")]
		[Param(1 ,"排除", typeof(string))]
		Game_GainPlatformWithExclusion,
		[Action("插入关卡", 1)]
		[Param(0, "关卡设定", typeof(LevelSetting))]
		Game_InsertLevel,
		[Action("获得补给次数", 1)]
		Game_GainSupplyCount,
		[Action("获得补给等级", 1)]
		Game_GainSupplyLevel,
		/// <summary>
		/// Status actions use three slots in a fixed order: status setting, duration, value, and
		/// the monster and turret enums repeat this layout.
		/// </summary>
		[Action("附加状态", 3)]
		[Param(0, "状态", typeof(StatusSetting))]
		[Param(1, "持续时间")]
		[Param(2, "数值")]
		Game_AddStatus,
		[Action("移除状态", 1)]
		[Param(0, "状态", typeof(StatusSetting))]
		Game_RemoveStatus,
		/// <summary>
		/// Slot 0 is a string title key and slot 1 the maximum number of items that may be
		/// selected.
		/// </summary>
		[Action("复制选择的装备", 2)]
		[Param(0, "标题key", typeof(string))]
		[Param(1, "最多选几个")]
		Game_DuplicateSelectedEquip,
		[Action("移除选择的装备", 2)]
		[Param(0, "标题key", typeof(string))]
		[Param(1, "最多选几个")]
		Game_RemoveSelectedEquip,
		[Action("获得战利品等级", 1)]
		[Param(0, "数值")]
		Game_GainLootLevel,
		[Action("获得建筑-基于补给等级", 1)]
		[Param(0, "等级")]
		Game_GainBuilding_BySupplyLevel,
		[Action("升级所有基础塔")]
		Game_UpgradeAllBasicTurrets,
		[Action("获得系统插件刷新机会", 1)]
		Game_GainSystemPluginRefreshChance,
		[Action("获得护盾次数", 1)]
		Game_GainShieldCount,
		[Action("选择无法抽到的卡类别", 1)]
		[Param(0, "标题key", typeof(string))]
		Game_ChooseCannotDrawnCard,
		[Action("获得生命值", 1)]
		Game_GainLife,
		[Action("解锁成就", 1)]
		[Param(0, "成就设定", typeof(AchievementSetting))]
		Game_UnlockAchievement,
	}

	[ActionEnum(prefix = "怪物/")]
	[ContextFlags(ContextFlags.Monster)]
	public enum Actions_Monster
	{
		[Action("设置血量", 1)]
		Monster_SetHP,
		[Action("激发酸蚀")]
		Monster_InvokeAcid,
		[Action("附加酸蚀", 1)]
		Monster_ApplyAcid,
		[Action("附加状态", 3)]
		[Param(0, "状态", typeof(StatusSetting))]
		[Param(1, "持续时间")]
		[Param(2, "数值")]
		Monster_AddStatus,
		[Action("移除状态", 1)]
		[Param(0, "状态", typeof(StatusSetting))]
		Monster_RemoveStatus,
		[Action("自杀")]
		Monster_Suicide,
		[Action("移动", 1)]
		Monster_Move,
		[Action("生成怪物-分裂", 3)]
		[Param(0, "怪物", typeof(MonsterSetting))]
		[Param(1, "初始位移-0")]
		[Param(2, "初始位移-1")]
		Monster_SpawnMonster_Split,
		/// <summary>
		/// Slot 1 is labelled as whether to use the main body's HP.
		/// </summary>
		[Action("生成怪物-躯体", 2)]
		[Param(0, "怪物", typeof(MonsterSetting))]
		[Param(1, "使用主体血量")]
		Monster_SpawnMonster_Body, // 生成的单位继承主体血量
		[Action("生成怪物-躯体-2", 4)]
		[Param(0, "怪物", typeof(MonsterSetting))]
		[Param(1, "x")]
		[Param(2, "y")]
		[Param(3, "高度")]
		Monster_SpawnMonster_Body_2,
		[Action("生成怪物-仆从", 2)]
		[Param(0, "怪物", typeof(MonsterSetting))]
		[Param(1, "初始位移")]
		Monster_SpawnMonster_Minion,
		/// <summary>
		/// Range comes first at index 0, which moves the status, duration and value to slots 1 to 3
		/// compared with Monster_AddStatus.
		/// </summary>
		[Action("范围内塔附加状态", 4)]
		[Param(0, "范围")]
		[Param(1, "状态", typeof(StatusSetting))]
		[Param(2, "持续时间")]
		[Param(3, "数值")]
		Monster_ApplyStatusToNearbyTurrets,
		[Action("尝试融合其他怪物")]
		Monster_TryMergeOtherMonster,
		[Action("设置事件数值", 1)]
		[Param(0, "数值")]
		Monster_SetEventParam,
		[Action("引发连锁伤害", 1)]
		[Param(0, "要连锁的状态", typeof(StatusSetting))]
		Monster_RaiseChainDamage,
		[Action("杀死所有仆从")]
		Monster_KillAllMinions,
		[Action("杀死仆从-序号", 1)]
		Monster_KillMinion_ByIndex,
		[Action("设置相对高度", 1)]
		Monster_SetMasterPositionHeightOffset,
		[Action("切换图片", 1)]
		[Param(0, "索引")]
		Monster_SwitchImage,
		/// <summary>
		/// Slot 0 is typed as TurretGeneralVFXSetting even in the monster context, and slot 1 is
		/// the duration.
		/// </summary>
		[Action("产生特效", 2)]
		[Param(0, "Buff特效设定", typeof(TurretGeneralVFXSetting))]
		[Param(1, "持续时间")]
		Monster_SpawnEffect,
		[Action("给范围内其他怪物附加状态", 4)]
		[Param(0, "范围")]
		[Param(1, "状态", typeof(StatusSetting))]
		[Param(2, "持续时间")]
		[Param(3, "数值")]
		Monster_ApplyStatusToMonstersInRange
	}

	/// <summary>
	/// Members take implicit values from their position, so inserting one renumbers every member
	/// after it in this and the other enums.
	/// </summary>
	[ActionEnum(prefix = "塔/")]
	[ContextFlags(ContextFlags.Turret)]
	public enum Actions_Turret
	{
		[Action("升级")]
		Turret_Upgrade,
		[Action("重置攻击冷却时间", 1)]
		[Param(0, "冷却时间")]
		Turret_ResetAttackInterval,
		[Action("附加状态", 3)]
		[Param(0, "状态", typeof(StatusSetting))]
		[Param(1, "持续时间")]
		[Param(2, "数值")]
		Turret_AddStatus,
		[Action("移除状态", 1)]
		[Param(0, "状态", typeof(StatusSetting))]
		Turret_RemoveStatus,
		[Action("给范围内怪物附加状态", 4)]
		[Param(0, "范围")]
		[Param(1, "状态", typeof(StatusSetting))]
		[Param(2, "持续时间")]
		[Param(3, "数值")]
		Turret_ApplyStatusToMonsterInRange,
		[Action("给范围内其它塔附加状态", 4)]
		[Param(0, "范围")]
		[Param(1, "状态", typeof(StatusSetting))]
		[Param(2, "持续时间")]
		[Param(3, "数值")]
		Turret_ApplyStatusToTurretsInRange
	}

	#endregion

}
