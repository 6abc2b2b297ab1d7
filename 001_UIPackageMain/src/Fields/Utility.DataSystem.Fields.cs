/*
 * Declares the named data fields the data system reads, grouped into one enum per context kind:
 * game, monster, status, system plugin, turret and UI. Each member carries a Number, Bool or Enum
 * attribute with a display label, a parameter count as its second argument, and optional settings
 * such as Min, Max, InitValue, caching, composition, overriding or editability. Each enum's
 * FieldEnum prefix and ContextFlags tie its members to one context. Member integers restart at 0
 * in every enum, so a field is identified by its enum type together with its value.
 */
using System;
using Utility.DataSystem;
using Utility.DataSystem.Attributes;


namespace Fields
{
	
	// -------------------------------------------------
	
	[FieldEnum(prefix = "游戏/"), ContextFlags(ContextFlags.Game)]
	public enum F_Game
	{
		/// <summary>
		/// ComplexNumber here marks the reward and ground-cost values, while the plain counters and
		/// flags below lack it. Every integer is written out, so moving a line keeps its number,
		/// and a new member takes the next unused value, 53 in this enum.
		/// </summary>
		[Number("奖励-平台", 0), ComplexNumber] Game_Reward_Platform = 0,
		[Number("奖励-地面", 0), ComplexNumber] Game_Reward_Ground = 1,
		[Number("奖励-地面-1x1", 0), ComplexNumber] Game_Reward_Ground_1x1 = 2,
		[Number("奖励-出怪口", 0), ComplexNumber] Game_Reward_Spawner = 3,
		[Number("奖励-货币", 0), ComplexNumber] Game_Reward_Currency = 4,
		[Number("奖励-战利品等级", 0)] Game_Reward_LootLevel = 5,
		[Number("战利品等级", 0)] Game_LootLevel = 6,
		[Number("地块购买价格", 0), ComplexNumber] Game_PurchaseGroundCost = 7,
		[Number("速度状态额外数值", 0)] Game_ExtraSpeedStatusValue = 8,
		[Number("翻牌次数", 0)] Game_Supply_FlipChances = 9,
		/// <summary>
		/// This is the only F_Game member with an InitValue. A multiplier starting at 1 leaves a
		/// count unchanged, for example 12 monsters × 1 = 12.
		/// </summary>
		[Number("怪物数量系数", 0, InitValue = 1)] Game_MonsterCountMulti = 10,
		[Bool("可以升级塔", 0)] Game_CanUpgradeTurret = 11,
		[Bool("翻开所有补给牌", 0)] Game_RevealAllSupplyCards = 12,
		[Bool("使用高级补给表", 0)] Game_UseAdvanceSupplyTable = 13,
		/// <summary>
		/// The label gives the half-open range [0,1), so 0 can occur and 1 cannot. Like the
		/// currency field, it is marked AllowCache(false).
		/// </summary>
		[Number("随机数[0,1)", 0), AllowCache(false)] Game_Random01 = 14,
		[Number("战斗时间", 0)] Game_BattleTime = 15,
		[Number("关卡数", 0)] Game_LevelNumber = 16,
		[Number("货币", 0), AllowCache(false)] Game_Currency = 17,
		[Number("生命", 0)] Game_Life = 18,
		[Number("难度", 0)] Game_Difficulty = 19,
		[Number("已购买地块次数", 0)] Game_PurchasedGroundCount = 20,
		[Bool("是普通关", 0)] Game_IsNormalLevel = 21,
		[Bool("是精英关", 0)] Game_IsEliteLevel = 22,
		[Bool("是Boss关", 0)] Game_IsBossLevel = 23,
		[Bool("核心受到伤害", 0)] Game_CoreDamaged = 24,
		[Bool("本轮有抽牌", 0)] HasDrawnCardInCurrentLevel = 25,
		[Number("最后获得的装备ID", 0)] Game_LastEquipmentId = 26,
		[Bool("可以开始战斗", 0)] Game_CanStartBattle = 27,
		[Bool("不能抽卡", 0)] Game_CannotDrawCard = 28,
		[Bool("不能放置地块组", 0)] Game_CannotPlaceTileGroup = 29,
		[Number("插件最低选取数量", 0)] Game_SystemPluginMinTakeAmount = 30,
		[Number("当前插件数量", 0)] Game_CurrentSystemPluginCount = 31,
		[Number("当前补给次数", 0)] Game_CurrentSupplyCount = 32,
		[Number("当前补给等级", 0)] Game_CurrentSupplyLevel = 33,
		/// <summary>
		/// The label defines the encoding. 0 fires the acid once per tile and 1 fires it once per
		/// second, and no other value is named.
		/// </summary>
		[Number("强酸的激发方式。0：每格一次；1：每秒一次", 0)] Game_AcidActivateMode = 34,
		[Bool("强酸可以暴击", 0)] Game_AcidCanCrit = 35,
		[Bool("无法抽到A_B_C_D_E_F_G中的一种", 0)] Game_CannotDrawnCertainCard = 36,
		[Number("下一关奖励金", 0), AllowCache(false)] Game_NextLevelCurrencyReward = 37,
		[Number("当前关卡怪物最高血量", 0), AllowCache(false)] Game_HighestMonsterMaxHP = 38,
		/// <summary>
		/// The second argument 1 matches the single Param at index 0, which gives the setting type
		/// the field takes, here a building setting. Every parameterised member in this document
		/// pairs a count of 1 with exactly one Param(0, …).
		/// </summary>
		[Number("拥有物品数量-建筑", 1), Param(0, "建筑设定", typeof(DataSystem.BuildingSetting), null)] Game_OwnItemCount_Building = 39,
		[Number("拥有建筑数量", 1), Param(0, "建筑设定", typeof(DataSystem.BuildingSetting), null)] Game_OwnedCount_Building = 40,
		[Number("成就数量", 0)] Game_AchievementCount = 41,
		[Bool("拥有成就", 1), Param(0, "成就设定", typeof(DataSystem.AchievementSetting), null)] Game_OwnAchievement = 42,
		[Number("最长路径长度", 0)] Game_LongestPathLength = 43,
		[Number("某怪物击杀数量", 1), Param(0, "怪物设定", typeof(DataSystem.MonsterSetting), null)] Game_TheMonsterKillCount = 44,
		[Number("怪物击杀总数", 0)] Game_MonsterKillTotalCount = 45,
		[Bool("某难度是否解锁", 1), Param(0, "难度等级", typeof(DataSystem.DifficultySetting), null)] Game_TheDifficultyHasUnlocked = 46,
		[Bool("某难度是否完成", 1), Param(0, "难度等级", typeof(DataSystem.DifficultySetting), null)] Game_TheDifficultyHasCompleted = 47,
		[Bool("某难度是否通过第30关", 1), Param(0, "难度等级", typeof(DataSystem.DifficultySetting), null)] Game_TheDifficultyHasPassedLevel30 = 48,
		[Bool("某难度是否通过解锁关", 1), Param(0, "难度等级", typeof(DataSystem.DifficultySetting), null)] Game_TheDifficultyHasPassedUnlockLevel = 49,
		[Bool("是否解锁所有装备", 0)] Game_IsAllEquipmentUnlock = 50,
		[Bool("是否解锁所有插件", 0)] Game_IsAllSystemPluginUnlock = 51,
		[Number("某关卡通过次数", 1), Param(0, "关卡设定", typeof(DataSystem.LevelSetting), null)] Game_TheLevelPassedCount = 52,
	}


	// -------------------------------------------------
	
	[FieldEnum(prefix = "怪物/"), ContextFlags(ContextFlags.Monster)]
	public enum F_Monster
	{
		/// <summary>
		/// Min = 0 bounds stats that must not go negative, such as max HP, speed and the absorption
		/// rates. Monster_HP_Regain has no Min, so its value is not bounded below.
		/// </summary>
		[Number("血量最大值", 0, Min = 0), ComplexNumber] Monster_MaxHP = 0,
		[Number("移动速度", 0, Min = 0), ComplexNumber] Monster_Speed = 1,
		[Number("血量恢复", 0)] Monster_HP_Regain = 2,
		[Number("伤害吸收率", 0, Min = 0), ComplexNumber] Monster_DamageAbsorption = 3,
		[Number("酸蚀吸收率", 0, Min = 0), ComplexNumber] Monster_AcidAbsorption = 4,
		[Number("酸激发伤害吸收率", 0, Min = 0), ComplexNumber] Monster_AcidDamageAbsorption = 5,
		[Number("伤害", 0, Min = 0)] Monster_Damage = 6,
		[Bool("是空中单位", 0)] Monster_IsAerialUnit = 7,
		[Bool("是地面单位", 0)] Monster_IsGroundUnit = 8,
		[Bool("免疫眩晕", 0)] Monster_ImmuneStun = 9,
		[Bool("免疫减速", 0)] Monster_ImmuneSlow = 10,
		[Number("血量比例", 0), AllowCache(false)] Monster_HPProportion = 11,
		[Number("血量", 0), AllowCache(false)] Monster_HP = 12,
		[Number("酸蚀层数", 0), AllowCache(false)] Monster_AcidLevel = 13,
		[Number("战斗时间", 0)] Monster_BattleTime = 14,
		[Number("移动距离", 0)] Monster_MovedDistance = 15,
		[Number("剩余距离", 0)] Monster_RemainingDistance = 16,
		/// <summary>
		/// These labels use the same slash-separated form as the enum prefixes, with 主怪/ (master)
		/// here and 地块/ (tile) further down. Every master and minion value in this group is
		/// AllowCache(false).
		/// </summary>
		[Bool("主怪/存在", 0), AllowCache(false)] Monster_Master_Exist = 17,
		[Number("主怪/血量", 0), AllowCache(false)] Monster_Master_HP = 18,
		[Number("主怪/酸蚀", 0), AllowCache(false)] Monster_Master_Acid = 19,
		[Number("主怪/速度", 0), AllowCache(false)] Monster_Master_Speed = 20,
		[Number("主怪/仆从数量-小于自身序号", 0), AllowCache(false)] Monster_Master_MinionCount_IndexLessThenSelf = 21,
		[Number("仆从数量", 0), AllowCache(false)] Monster_MinionCount = 22,
		[Bool("地块/是边缘", 0)] Monster_Tile_IsEdge = 23,
		[Bool("地块/是岔路", 0)] Monster_Tile_IsPathFork = 24,
		[Bool("来自最后一个出怪口", 0)] Monster_FromLastSpawner = 25,
		/// <summary>
		/// Min = 1 keeps the bar count at one or more, unlike the Min = 0 on the other bounded
		/// monster numbers.
		/// </summary>
		[Number("血条总数量", 0, Min = 1), ComplexNumber] Monster_HPBarTotalCount = 26,
		[Bool("在转向", 0), AllowCache(false)] Monster_IsTurning = 27,
		[Number("事件数值", 0), AllowCache(false)] Monster_EventParam = 28,
	}


	// -------------------------------------------------
	
	[FieldEnum(prefix = "状态/"), ContextFlags(ContextFlags.Status), IsContextLocal]
	public enum F_Status
	{
		/// <summary>
		/// The whole enum is IsContextLocal. Lifetime and value are both AllowCache(false), and the
		/// three Bool members name, by their labels, whether the status belongs to a monster, a
		/// turret or the game.
		/// </summary>
		[Number("生命时间", 0), AllowCache(false)] Status_LifeTime = 0,
		[Number("数值", 0), AllowCache(false)] Status_Value = 1,
		[Bool("是怪物状态", 0)] Status_IsMonsterStatus = 2,
		[Bool("是塔状态", 0)] Status_IsTurretStatus = 3,
		[Bool("是游戏状态", 0)] Status_IsGameStatus = 4,
	}


	// -------------------------------------------------
	
	[FieldEnum(prefix = "系统插件/"), ContextFlags(ContextFlags.SystemPlugin), IsContextLocal]
	public enum F_SystemPlugin
	{
		/// <summary>
		/// This enum is also IsContextLocal at the enum level. By its label, the number holds the
		/// level number at the time the plugin was gained, and the two Bools flag effect one and
		/// effect two separately.
		/// </summary>
		[Number("获得时回合数", 0)] SystemPlugin_LevelNumberOfGain = 0,
		[Bool("效果一在生效", 0)] SystemPlugin_Effect1IsActive = 1,
		[Bool("效果二在生效", 0)] SystemPlugin_Effect2IsActive = 2,
	}


	// -------------------------------------------------
	
	[FieldEnum(prefix = "塔/"), ContextFlags(ContextFlags.Turret)]
	public enum F_Turret
	{
		/// <summary>
		/// Most combat stats here are ComplexNumber with Min = 0. AttackInterval_Min is a separate
		/// field next to AttackInterval, not a bound on it.
		/// </summary>
		[Number("攻击力", 0, Min = 0), ComplexNumber] AttackDamage = 0,
		[Number("暴击率", 0, Min = 0), ComplexNumber] CritChance = 1,
		[Number("暴伤系数", 0, Min = 0), ComplexNumber] CritDamageMulti = 2,
		[Number("攻击间隔", 0, Min = 0), ComplexNumber] AttackInterval = 3,
		[Number("攻击间隔-最小值", 0, Min = 0), ComplexNumber] AttackInterval_Min = 4,
		[Number("攻击次数", 0, Min = 0), ComplexNumber] AttackCount = 5,
		/// <summary>
		/// This is the only member in the document with a Max, so the attack range is held between
		/// 0 and 20.
		/// </summary>
		[Number("攻击范围", 0, Min = 0, Max = 20), ComplexNumber] AttackRange = 6,
		/// <summary>
		/// With no Min and InitValue = -1, this field starts negative. That sets it apart from the
		/// Min = 0 stats around it.
		/// </summary>
		[Number("禁止攻击范围", 0, InitValue = -1)] CannotAttackRange = 7,
		[Number("最大目标数", 0, Min = 0), ComplexNumber] AttackMaxTargets = 8,
		[Number("酸蚀伤害", 0, Min = 0), ComplexNumber] AcidDamage = 9,
		[Number("装备槽", 0, Min = 0), ComplexNumber] EquimentSlot = 10,
		[Number("溅射伤害系数", 0, Min = 0)] Turret_SplashDamageMulti = 11,
		[Number("溅射范围", 0, Min = 0)] Turret_SplashRadius = 12,
		/// <summary>
		/// The Enum fields name their value type, a nested enum of Building_TurretSetting, and use
		/// FieldComposition.Set. No numeric or Bool field in the document declares a Composition.
		/// </summary>
		[Enum("索敌类型", typeof(DataSystem.Building_TurretSetting.TargetingTypes), 0), Composition(FieldComposition.Set)] AttackTargetingType = 13,
		[Enum("次要索敌类型", typeof(DataSystem.Building_TurretSetting.TargetingTypes), 0), Composition(FieldComposition.Set)] SecondaryAttackTargetingType = 14,
		[Enum("攻击范围类型", typeof(DataSystem.Building_TurretSetting.RangeTypes), 0), Composition(FieldComposition.Set)] AttackRangeType = 15,
		[Enum("攻击类型", typeof(DataSystem.Building_TurretSetting.AttackTypes), 0), Composition(FieldComposition.Set)] AttackType = 16,
		/// <summary>
		/// These three targeting and lock-on Bools are the only Overrideable members in the
		/// document.
		/// </summary>
		[Bool("可攻击地面", 0), Overrideable] CanTargetGroundUnit = 17,
		[Bool("可攻击空中", 0), Overrideable] CanTargetAerialUnit = 18,
		[Bool("锁定目标", 0), Overrideable] AttackLockOnTarget = 19,
		[Number("额外攻击力系数", 0, InitValue = 1)] AdditionalAttackMultiplier = 20,
		[Number("装备效果系数", 0, InitValue = 1)] EquipmentOmniMulti = 21,
		[Number("攻击子间隔", 0)] AttackSubInterval = 22,
		[Bool("攻击力锁定最大值", 0)] AttackDamageLockOnMaximumLevel = 23,
		[Number("特效等级", 0)] EffectLevel = 24,
		[Number("特效-命中效果大小", 0, InitValue = 1)] Effect_OnHitVFXSize = 25,
		/// <summary>
		/// The four per-battle counters are the only NotEditable members in the document.
		/// </summary>
		[Number("攻击次数-战斗", 0), NotEditable] Turret_AttackCount_Battle = 26,
		[Number("伤害次数-战斗", 0), NotEditable] Turret_DamageCount_Battle = 27,
		[Number("击杀次数-战斗", 0), NotEditable] Turret_KillCount_Battle = 28,
		[Number("伤害总量-战斗", 0), NotEditable] Turret_DamageSum_Battle = 29,
		[Number("攻击范围内目标数量", 0)] Turret_TargetsCountInRange = 30,
		[Number("周围通道数量-1", 0), AllowCache(false)] Turret_SurroundingPassageCount_1 = 31,
		[Number("周围通道数量-2", 0), AllowCache(false)] Turret_SurroundingPassageCount_2 = 32,
		[Number("周围塔数量-1", 0), AllowCache(false)] Turret_SurroundingTurretCount_1 = 33,
		[Number("周围塔数量-2", 0), AllowCache(false)] Turret_SurroundingTurretCount_2 = 34,
		[Number("目标所处范围", 0)] Turret_TargetRange = 35,
		[Number("装备数量", 0)] Turret_EquipmentCount = 36,
		[Bool("是基础塔", 0)] Turret_IsBaseTurret = 37,
		[Bool("是合成塔", 0)] Turret_IsSyntheticTurret = 38,
		[Bool("是DPS第一", 0)] Turret_IsDPSRankOne = 39,
		[Bool("有升级目标", 0), AllowCache(false)] Turret_HasUpgrade = 40,
		[Bool("正在冷却", 0)] Turret_IsCooling = 41,
		/// <summary>
		/// From here to Turret_HasStatus, IsContextLocal is applied per member. F_Status and
		/// F_SystemPlugin instead apply it to their whole enum.
		/// </summary>
		[Number("目标/目标方位相对移动方向", 0), IsContextLocal] Turret_Target_TargetLocationAgainstTargetMoveDir = 42,
		[Number("目标/建筑朝向相对移动方向", 0), IsContextLocal] Turret_Target_BuildingOrientationAgainstTargetMoveDir = 43,
		[Number("目标/命中次数", 0), IsContextLocal] Turret_Target_HitCount = 44,
		[Bool("正在计算伤害", 0), IsContextLocal] Turret_IsCalculatingDamage = 45,
		/// <summary>
		/// This parameterised member combines IsContextLocal with one Param(0, …) naming a status
		/// setting as its argument type.
		/// </summary>
		[Bool("拥有状态", 1), IsContextLocal, Param(0, "状态设定", typeof(DataSystem.StatusSetting), null)] Turret_HasStatus = 46,
		[Number("命中特效缩放系数", 0, InitValue = 1)] Turret_HitVFXScaleMultiplier = 47,
	}


	// -------------------------------------------------
	
	[FieldEnum(prefix = "UI/"), ContextFlags(ContextFlags.UI)]
	public enum F_UI
	{
		/// <summary>
		/// Every Number in F_UI has Min = 0, so the UI timers and counters are bounded below by
		/// zero.
		/// </summary>
		[Number("距离上次关闭游戏的时间", 0, Min = 0)] UI_TimeSinceLastCloseApplication = 0,
		[Number("距离上一句话出现的时间", 0, Min = 0)] UI_TimeSinceLastShowDialogueEntry = 1,
		[Number("玩家未进行建设操作时间", 0, Min = 0)] UI_AFKTime = 2,
		[Number("玩家获得装备的数量", 0, Min = 0)] UI_EquipmentGainCount = 3,
		/// <summary>
		/// This member repeats the label of Game_MonsterKillTotalCount but is a separate member of
		/// F_UI under the UI context. Its value 4 does not collide with F_Game's 45, because the
		/// enum type tells them apart.
		/// </summary>
		[Number("怪物击杀总数", 0, Min = 0)] UI_MonsterKillTotalCount = 4,
		[Bool("上一关是否成功", 0)] UI_IsLastBattleSucceed = 5,
		[Number("距离进入游戏的时间", 0, Min = 0)] UI_TimeSinceEnterGame = 6,
		[Number("上一句话的文本", 0, Min = 0)] UI_LastShowDialogueEntry = 7,
		[Number("剩余抽卡次数", 0, Min = 0)] UI_RemainDrawCardCount = 8,
		[Bool("手卡是否有平台卡片", 0)] UI_HasPlatformCardInHand = 9,
		[Bool("手卡是否有核心卡片", 0)] UI_HasCoreCardInHand = 10,
		[Bool("手卡是否有出怪口卡片", 0)] UI_HasSpawnerCardInHand = 11,
		[Bool("手卡是否有塔卡片", 0)] UI_HasTurretCardInHand = 12,
		[Bool("鼠标是否悬停在掉落等级", 0)] UI_HasMouseRollOverDropLevel = 13,
		[Bool("是否启用教学", 0)] UI_EnableTeach = 14,
		[Bool("正在拿取补给", 0)] UI_SupplyIsUnderTaking = 15,
	}

}
