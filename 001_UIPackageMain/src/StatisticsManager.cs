/*
 * Keeps the player's persistent records in SaveCenter. These cover per-run and per-level
 * timestamps, per-item records for equipment, system plugins, monsters, buildings and levels,
 * per-difficulty unlock progress, and the default shortcut key table in the meta data. Init seeds
 * the per-item dictionaries from SettingCenter when they are empty and builds the key table before
 * ShortcutManager initializes. The Record_* calls stamp times on the current run and level and
 * then save, while most other setters only change memory and rely on a later SaveCenter.Save.
 * TryUnlockProgress reads a difficulty's stored progress, draws weighted random equipment and
 * plugin unlocks for newly reached progress points, may unlock the next difficulty, and saves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utility;
using UISystem;
using Utility.DataSystem;
using Utility.Random;
using Utility.Math;
using DataSystem;

public static class StatisticsManager
{
	/// <summary>
	/// Starts a fresh run record. It remembers the difficulty, shifts the previous entry time into
	/// the "last" slot before stamping the new one, replaces currentStatisticsGame with an empty
	/// record, and saves.
	/// </summary>
	public static void Record_GameStart()
	{
		SaveCenter.Data.PlayerData.difficulty_lastPlayed = Main.Game.Data.DifficultyIndex;

		// The old value must be copied before the next line overwrites date_enterGame, otherwise
		// the previous session's entry time would be lost.
		SaveCenter.Data.PlayerData.date_LastEnterGame = SaveCenter.Data.PlayerData.date_enterGame;
		SaveCenter.Data.PlayerData.date_enterGame = Main.CurrentDataTime;

		SaveCenter.Data.PlayerData.currentStatisticsGame = new Statistics.Statistics_Game();

		SaveCenter.Save();
	}

	/// <summary>
	/// Mirrors Record_GameStart for exit times by shifting the stored exit time to the "last" slot
	/// and stamping the current time before saving. The current run record is left in place.
	/// </summary>
	public static void Record_GameEnd()
	{
		SaveCenter.Data.PlayerData.date_LastExitGame = SaveCenter.Data.PlayerData.date_exitGame;
		SaveCenter.Data.PlayerData.date_exitGame = Main.CurrentDataTime;

		SaveCenter.Save();
	}

	/// <summary>
	/// Reads as false when there is no save data, player data or current run. The setter writes
	/// only when a run record exists, but it saves in every case.
	/// </summary>
	public static bool GameResult
	{
		get => SaveCenter.Data?.PlayerData?.currentStatisticsGame is { } game && game.result;
		set
		{
			if(SaveCenter.Data?.PlayerData?.currentStatisticsGame is { } game)
				game.result = value;

			SaveCenter.Save();
		}
	}

	/// <summary>
	/// Uses the same null-tolerant access as GameResult. The setter does not call SaveCenter.Save,
	/// so the flag reaches disk only with the next save made elsewhere.
	/// </summary>
	public static bool IsInTestLevel
	{
		get => SaveCenter.Data?.PlayerData?.currentStatisticsGame is { } game && game.isInTestLevel;
		set
		{
			if(SaveCenter.Data?.PlayerData?.currentStatisticsGame is { } game)
				game.isInTestLevel = value;
		}
	}

	/// <summary>
	/// Stamps the level entry time and adds a new empty level record to the current run, keyed by
	/// that entry time. Without a current run nothing is recorded, but the save still happens.
	/// </summary>
	public static void Record_LevelStart()
	{
		var currentStatisticsGame = SaveCenter.Data.PlayerData.currentStatisticsGame;
		if(currentStatisticsGame is not null)
		{
			currentStatisticsGame.date_LastEnterLevel = currentStatisticsGame.date_enterLevel;
			currentStatisticsGame.date_enterLevel = Main.CurrentDataTime;

			Statistics.Statistics_Level statistics_Level = new Statistics.Statistics_Level();
			currentStatisticsGame.statistics_Level.Add(currentStatisticsGame.date_enterLevel, statistics_Level);
		}

		SaveCenter.Save();
	}

	/// <summary>
	/// Stamps the level exit time and marks the last battle as succeeded exactly when
	/// Main.Game.Battle.Damaged is false. Both steps are skipped when there is no run record,
	/// though the save still runs.
	/// </summary>
	public static void Record_LevelEnd()
	{
		var currentStatisticsGame = SaveCenter.Data.PlayerData.currentStatisticsGame;
		if(currentStatisticsGame is not null)
		{
			currentStatisticsGame.date_LastExitLevel = currentStatisticsGame.date_exitLevel;
			currentStatisticsGame.date_exitLevel = Main.CurrentDataTime;

			currentStatisticsGame.isLastBattleSucceed = !Main.Game.Battle.Damaged;
		}

		SaveCenter.Save();
	}

	/// <summary>
	/// Works on the current level record of the current run. Any missing link in the chain makes
	/// the getter return false and reduces the setter to just the save.
	/// </summary>
	public static bool HasDrawnCardInCurrentLevel
	{
		get => SaveCenter.Data?.PlayerData?.currentStatisticsGame?.CurrentStatisticsLevel is { } level && level.hasDrawnCard;
		set
		{
			if(SaveCenter.Data?.PlayerData?.currentStatisticsGame?.CurrentStatisticsLevel is { } level)
				level.hasDrawnCard = value;

			SaveCenter.Save();
		}
	}

	#region Init
	/// <summary>
	/// Runs the five per-item seeding steps and then the key table setup. That last step also
	/// initializes ShortcutManager, so the bindings are in place before the shortcuts read them.
	/// </summary>
	public static void Init()
	{
		Init_SettingName_StatisticsPerEquipment_Dic();
		Init_SettingName_StatisticsPerSystemPlugin_Dic();
		Init_DifficultyLevel_StatisticsPerDifficulty_Dic();
		Init_SettingName_StatisticsPerMonster_Dic();
		Init_SettingName_StatisticsPerBuilding_Dic();
		Init_Action_KeyConfig_Dict();
	}
	/// <summary>
	/// 确保 游戏中所有 装备 都有对应的数据记录
	/// </summary>
	private static void Init_SettingName_StatisticsPerEquipment_Dic()
	{
		// Seeding happens only when the dictionary is empty, so a save that already has entries
		// gets no records here for equipment added later; Get_PerEquipment_unlock creates those on
		// demand. Each seeded record starts unlocked exactly when its setting is not StartLocked.
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perEquipment;
		if(statisticsDictionary.Count == 0)
		{
			foreach(var setting in SettingCenter.GetSettings<EquipmentSetting>())
			{
				Statistics.Statistics_PerEquipment statistics = new()
				{
					unlock = !setting.StartLocked,
				};
				// Handles two settings sharing a SettingName: the later one overwrites the earlier
				// record instead of Add throwing on the duplicate key.
				if(!statisticsDictionary.ContainsKey(setting.SettingName))
				{
					statisticsDictionary.Add(setting.SettingName, statistics);
				}
				else
				{
					statisticsDictionary[setting.SettingName] = statistics;
				}
			}
		}
	}
	/// <summary>
	/// 确保 游戏中所有 系统插件 都有对应的数据记录
	/// </summary>
	private static void Init_SettingName_StatisticsPerSystemPlugin_Dic()
	{
		// Follows the same seeding rule as equipment: it runs only on an empty dictionary and
		// unlocks the plugins whose setting is not StartLocked.
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perSystemPlugin;
		if(statisticsDictionary.Count == 0)
		{
			foreach(var setting in SettingCenter.GetSettings<SystemPluginSetting>())
			{
				Statistics.Statistics_PerSystemPlugin statistics = new()
				{
					unlock = !setting.StartLocked,
				};
				if(!statisticsDictionary.ContainsKey(setting.SettingName))
				{
					statisticsDictionary.Add(setting.SettingName, statistics);
				}
				else
				{
					statisticsDictionary[setting.SettingName] = statistics;
				}
			}
		}
	}
	/// <summary>
	/// 确保 游戏中所有 关卡难度 都有对应的数据记录
	/// </summary>
	private static void Init_DifficultyLevel_StatisticsPerDifficulty_Dic()
	{
		// Keyed by the integer DifficultyLevel rather than a name. If two settings share a level,
		// the record of the later one is kept.
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perDifficulty;
		if(statisticsDictionary.Count == 0)
		{
			foreach(var setting in SettingCenter.GetSettings<DifficultySetting>())
			{
				Statistics.Statistics_PerDifficulty statistics = new()
				{
					unlock = !setting.StartLocked,
				};
				if(!statisticsDictionary.ContainsKey(setting.DifficultyLevel))
				{
					statisticsDictionary.Add(setting.DifficultyLevel, statistics);
				}
				else
				{
					statisticsDictionary[setting.DifficultyLevel] = statistics;
				}
			}
		}
	}
	/// <summary>
	/// 确保 游戏中所有 怪物 都有对应的数据记录
	/// </summary>
	private static void Init_SettingName_StatisticsPerMonster_Dic()
	{
		// Monster records start with default values, and only the key set comes from the settings.
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perMonster;
		if(statisticsDictionary.Count == 0)
		{
			foreach(var setting in SettingCenter.GetSettings<MonsterSetting>())
			{
				Statistics.Statistics_PerMonster statistics = new()
				{
				};
				if(!statisticsDictionary.ContainsKey(setting.SettingName))
				{
					statisticsDictionary.Add(setting.SettingName, statistics);
				}
				else
				{
					statisticsDictionary[setting.SettingName] = statistics;
				}
			}
		}
	}
	/// <summary>
	/// 确保 游戏中所有 野怪据点 都有对应的数据记录
	/// </summary>
	private static void Init_SettingName_StatisticsPerBuilding_Dic()
	{
		// Building records are seeded like monster records, with a default record per SettingName.
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perBuilding;
		if(statisticsDictionary.Count == 0)
		{
			foreach(var setting in SettingCenter.GetSettings<BuildingSetting>())
			{
				Statistics.Statistics_PerBuilding statistics = new()
				{
				};
				if(!statisticsDictionary.ContainsKey(setting.SettingName))
				{
					statisticsDictionary.Add(setting.SettingName, statistics);
				}
				else
				{
					statisticsDictionary[setting.SettingName] = statistics;
				}
			}
		}
	}

	/// <summary>
	/// Shortcut bindings live in SaveCenter.MetaData, not in the per-player save data used by the
	/// rest of this class.
	/// </summary>
	public static Dictionary<string, KeyConfig> action_KeyConfig_Dict => SaveCenter.MetaData.action_KeyConfig_Dict;
	/// <summary>
	/// Fills the default bindings when the table is empty or forceInit is true, so passing true
	/// discards any rebinding. Keys are the action enum names produced by ToString.
	/// </summary>
	public static void Init_Action_KeyConfig_Dict(bool forceInit = false)
	{
		var dic = SaveCenter.MetaData.action_KeyConfig_Dict;
		if(dic.Count == 0 || forceInit)
		{
			// Clearing first lets the forced path call Add for every action without colliding with
			// existing keys.
			dic.Clear();
			dic.Add(Fields.Actions_UI.UI_CenterCamera.ToString(), new KeyConfig() { _KeyCode = KeyCode.H });
			dic.Add(Fields.Actions_UI.UI_MoveCameraForward.ToString(), new KeyConfig() { _KeyCode = KeyCode.W, _PressMode = KeyConfig.PressMode.Hold });
			dic.Add(Fields.Actions_UI.UI_MoveCameraLeft.ToString(), new KeyConfig() { _KeyCode = KeyCode.A, _PressMode = KeyConfig.PressMode.Hold });
			dic.Add(Fields.Actions_UI.UI_MoveCameraBack.ToString(), new KeyConfig() { _KeyCode = KeyCode.S, _PressMode = KeyConfig.PressMode.Hold });
			dic.Add(Fields.Actions_UI.UI_MoveCameraRight.ToString(), new KeyConfig() { _KeyCode = KeyCode.D, _PressMode = KeyConfig.PressMode.Hold });
			dic.Add(Fields.Actions_UI.UI_RotateCameraClockwise.ToString(), new KeyConfig() { _KeyCode = KeyCode.E });
			dic.Add(Fields.Actions_UI.UI_RotateCameraCounterclockwise.ToString(), new KeyConfig() { _KeyCode = KeyCode.Q });
			dic.Add(Fields.Actions_UI.UI_SwitchCameraDepressAngle.ToString(), new KeyConfig() { _KeyCode = KeyCode.Mouse2 });
			// This binding uses KeyCode.None with _Ctrl set, so it rests on the Ctrl modifier
			// instead of a main key.
			dic.Add(Fields.Actions_UI.UI_BuildingInfoThumbnail.ToString(), new KeyConfig() { _KeyCode = KeyCode.None, _PressMode = KeyConfig.PressMode.Hold, _Ctrl = true });
			dic.Add(Fields.Actions_UI.UI_Remove.ToString(), new KeyConfig() { _KeyCode = KeyCode.F });
			dic.Add(Fields.Actions_UI.UI_Speed1.ToString(), new KeyConfig() { _KeyCode = KeyCode.F1 });
			dic.Add(Fields.Actions_UI.UI_Speed2.ToString(), new KeyConfig() { _KeyCode = KeyCode.F2 });
			dic.Add(Fields.Actions_UI.UI_Speed3.ToString(), new KeyConfig() { _KeyCode = KeyCode.F3 });
			dic.Add(Fields.Actions_UI.UI_PlaceIBuildable1.ToString(), new KeyConfig() { _KeyCode = KeyCode.Alpha1 });
			dic.Add(Fields.Actions_UI.UI_PlaceIBuildable2.ToString(), new KeyConfig() { _KeyCode = KeyCode.Alpha2 });
			dic.Add(Fields.Actions_UI.UI_PlaceIBuildable3.ToString(), new KeyConfig() { _KeyCode = KeyCode.Alpha3 });
			dic.Add(Fields.Actions_UI.UI_PlaceIBuildable4.ToString(), new KeyConfig() { _KeyCode = KeyCode.Alpha4 });
			dic.Add(Fields.Actions_UI.UI_PlaceIBuildable5.ToString(), new KeyConfig() { _KeyCode = KeyCode.Alpha5 });
			dic.Add(Fields.Actions_UI.UI_PlaceIBuildable6.ToString(), new KeyConfig() { _KeyCode = KeyCode.Alpha6 });
			dic.Add(Fields.Actions_UI.UI_PlaceIBuildable7.ToString(), new KeyConfig() { _KeyCode = KeyCode.Alpha7 });
			dic.Add(Fields.Actions_UI.UI_PlaceIBuildable8.ToString(), new KeyConfig() { _KeyCode = KeyCode.Alpha8 });
			dic.Add(Fields.Actions_UI.UI_PlaceIBuildable9.ToString(), new KeyConfig() { _KeyCode = KeyCode.Alpha9 });
			dic.Add(Fields.Actions_UI.UI_PlaceIBuildable0.ToString(), new KeyConfig() { _KeyCode = KeyCode.Alpha0 });
			dic.Add(Fields.Actions_UI.UI_Esc.ToString(), new KeyConfig() { _KeyCode = KeyCode.Escape });
			dic.Add(Fields.Actions_UI.UI_Rotate.ToString(), new KeyConfig() { _KeyCode = KeyCode.R });
			dic.Add(Fields.Actions_UI.UI_ToggleCraftTable.ToString(), new KeyConfig() { _KeyCode = KeyCode.Y });
			dic.Add(Fields.Actions_UI.UI_ToggleBackpack.ToString(), new KeyConfig() { _KeyCode = KeyCode.U });
			dic.Add(Fields.Actions_UI.UI_ToggleSystemPlugin.ToString(), new KeyConfig() { _KeyCode = KeyCode.I });
			dic.Add(Fields.Actions_UI.UI_ToggleAttackInfo.ToString(), new KeyConfig() { _KeyCode = KeyCode.O });
			dic.Add(Fields.Actions_UI.UI_ToggleMonsterInfo.ToString(), new KeyConfig() { _KeyCode = KeyCode.P });
			dic.Add(Fields.Actions_UI.UI_ToggleDrawCard.ToString(), new KeyConfig() { _KeyCode = KeyCode.T });
			dic.Add(Fields.Actions_UI.UI_StartBattle.ToString(), new KeyConfig() { _KeyCode = KeyCode.Space });
			dic.Add(Fields.Actions_UI.UI_RemoveAllSpawner.ToString(), new KeyConfig() { _KeyCode = KeyCode.B });
		}
		// Runs on every call, not only after the defaults are filled. The entry's press mode is
		// set to the enum default, stored back under the same key, and the meta data saved.
		// Whenever the entry exists, it leaves this method with the default press mode, replacing
		// the Hold given in the defaults above.
		if(action_KeyConfig_Dict.TryGetValue(Fields.Actions_UI.UI_BuildingInfoThumbnail.ToString(), out KeyConfig data))
		{
			data._PressMode = default;
			action_KeyConfig_Dict[Fields.Actions_UI.UI_BuildingInfoThumbnail.ToString()] = data;
			SaveCenter.SaveMetaData();
		}
		// ShortcutManager is initialized last so it reads the final state of the table.
		SingletonBehaviour<ShortcutManager>.Inst.Init();
	}

	#endregion
	#region 成就统计相关
	/// <summary>
	/// Returns false when the dictionary or the name is null. Otherwise the record comes from
	/// GetOrNew, so an unknown name reads as that record's default hasMet.
	/// </summary>
	public static bool Get_PerEquipment_hasMet(string settingName)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perEquipment;
		if(statisticsDictionary is null || settingName is null)
			return false;
		var statistics = statisticsDictionary.GetOrNew(settingName);
		return statistics.hasMet;
	}
	/// <summary>
	/// Fetches or creates the record, changes it, then stores it back under the name with the
	/// indexer, so an unknown name gains an entry. Nothing is saved here.
	/// </summary>
	public static void Set_PerEquipment_hasMet(string settingName, bool hasMet)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perEquipment;
		if(statisticsDictionary is null || settingName is null)
			return;
		var statistics = statisticsDictionary.GetOrNew(settingName);
		statistics.hasMet = hasMet;
		statisticsDictionary[settingName] = statistics;
	}
	/// <summary>
	/// Same lookup as Get_PerEquipment_hasMet, over the system plugin records.
	/// </summary>
	public static bool Get_PerSystemPlugin_hasMet(string settingName)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perSystemPlugin;
		if(statisticsDictionary is null || settingName is null)
			return false;
		var statistics = statisticsDictionary.GetOrNew(settingName);
		return statistics.hasMet;
	}
	/// <summary>
	/// Same read-change-store pattern as Set_PerEquipment_hasMet, so an unknown plugin name is
	/// added.
	/// </summary>
	public static void Set_SystemPlugin_hasMet(string settingName, bool hasMet)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perSystemPlugin;
		if(statisticsDictionary is null || settingName is null)
			return;
		var statistics = statisticsDictionary.GetOrNew(settingName);
		statistics.hasMet = hasMet;
		statisticsDictionary[settingName] = statistics;
	}
	/// <summary>
	/// Same lookup as Get_PerEquipment_hasMet, over the monster records.
	/// </summary>
	public static bool Get_PerMonster_hasMet(string settingName)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perMonster;
		if(statisticsDictionary is null || settingName is null)
			return false;
		var statistics = statisticsDictionary.GetOrNew(settingName);
		return statistics.hasMet;
	}
	/// <summary>
	/// Same read-change-store pattern, so an unknown monster name gains a record.
	/// </summary>
	public static void Set_Monster_hasMet(string settingName, bool hasMet)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perMonster;
		if(statisticsDictionary is null || settingName is null)
			return;
		var statistics = statisticsDictionary.GetOrNew(settingName);
		statistics.hasMet = hasMet;
		statisticsDictionary[settingName] = statistics;
	}
	/// <summary>
	/// Same lookup as Get_PerEquipment_hasMet, over the building records.
	/// </summary>
	public static bool Get_PerBuilding_hasMet(string settingName)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perBuilding;
		if(statisticsDictionary is null || settingName is null)
			return false;
		var statistics = statisticsDictionary.GetOrNew(settingName);
		return statistics.hasMet;
	}
	/// <summary>
	/// Same read-change-store pattern, so an unknown building name gains a record.
	/// </summary>
	public static void Set_Building_hasMet(string settingName, bool hasMet)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perBuilding;
		if(statisticsDictionary is null || settingName is null)
			return;
		var statistics = statisticsDictionary.GetOrNew(settingName);
		statistics.hasMet = hasMet;
		statisticsDictionary[settingName] = statistics;
	}
	/// <summary>
	/// Creates missing records on demand. When the setting exists, a record with unlock taken from
	/// !StartLocked is added and its unlock returned. An unknown name returns false and stores
	/// nothing.
	/// </summary>
	public static bool Get_PerEquipment_unlock(string settingName)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perEquipment;
		if(statisticsDictionary is null)
			return false;
		if(!statisticsDictionary.ContainsKey(settingName))
		{
			var setting = SettingCenter.GetSetting<EquipmentSetting>(settingName);
			if(setting is not null)
			{
				Statistics.Statistics_PerEquipment statistics = new()
				{
					unlock = !setting.StartLocked,
				};
				statisticsDictionary.Add(settingName, statistics);
				return statisticsDictionary[settingName].unlock;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return statisticsDictionary[settingName].unlock;
		}
	}
	/// <summary>
	/// Changes only records that already exist, so an unknown name is ignored. Call
	/// Get_PerEquipment_unlock first if the record may not have been created yet. Nothing is saved
	/// here.
	/// </summary>
	public static void Set_PerEquipment_unlock(string settingName, bool unlock)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perEquipment;
		if(statisticsDictionary is null || settingName is null)
			return;
		if(statisticsDictionary.ContainsKey(settingName))
		{
			var statistics = statisticsDictionary[settingName];
			statistics.unlock = unlock;
			statisticsDictionary[settingName] = statistics;
		}

	}
	/// <summary>
	/// Uses the same on-demand creation as Get_PerEquipment_unlock, looking the setting up by name
	/// among system plugins.
	/// </summary>
	public static bool Get_PerSystemPlugin_unlock(string settingName)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perSystemPlugin;
		if(statisticsDictionary is null)
			return false;
		if(!statisticsDictionary.ContainsKey(settingName))
		{
			var setting = SettingCenter.GetSetting<SystemPluginSetting>(settingName);
			if(setting is not null)
			{
				Statistics.Statistics_PerSystemPlugin statistics = new()
				{
					unlock = !setting.StartLocked
				};
				statisticsDictionary.Add(settingName, statistics);
				return statisticsDictionary[settingName].unlock;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return statisticsDictionary[settingName].unlock;
		}
	}
	/// <summary>
	/// Like Set_PerEquipment_unlock, this changes only existing plugin records and does not save.
	/// </summary>
	public static void Set_PerSystemPlugin_unlock(string settingName, bool unlock)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perSystemPlugin;
		if(statisticsDictionary is null || settingName is null)
			return;
		if(statisticsDictionary.ContainsKey(settingName))
		{
			var statistics = statisticsDictionary[settingName];
			statistics.unlock = unlock;
			statisticsDictionary[settingName] = statistics;
		}

	}
	/// <summary>
	/// Finds the setting by scanning all difficulty settings for the first one with a matching
	/// DifficultyLevel, because this dictionary is keyed by level rather than by name.
	/// </summary>
	public static bool Get_PerDifficulty_unlock(int difficultyLevel)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perDifficulty;
		if(statisticsDictionary is null)
			return false;
		if(!statisticsDictionary.ContainsKey(difficultyLevel))
		{
			var setting = SettingCenter.GetSettings<DifficultySetting>().FirstOrDefault(s => s.DifficultyLevel == difficultyLevel);
			if(setting is not null)
			{
				Statistics.Statistics_PerDifficulty statistics = new()
				{
					unlock = !setting.StartLocked
				};
				statisticsDictionary.Add(difficultyLevel, statistics);
				return statisticsDictionary[difficultyLevel].unlock;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return statisticsDictionary[difficultyLevel].unlock;
		}
	}
	/// <summary>
	/// Changes only an existing record, so unknown levels are ignored.
	/// </summary>
	public static void Set_PerDifficulty_unlock(int difficultyLevel, bool unlock)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perDifficulty;
		if(statisticsDictionary is null)
			return;
		if(statisticsDictionary.ContainsKey(difficultyLevel))
		{
			var statistics = statisticsDictionary[difficultyLevel];
			statistics.unlock = unlock;
			statisticsDictionary[difficultyLevel] = statistics;
		}

	}
	/// <summary>
	/// Returns false when the dictionary or the level's record is missing, and never creates a
	/// record.
	/// </summary>
	public static bool Get_PerDifficulty_passUnlockLevel(int difficultyLevel)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perDifficulty;
		return statisticsDictionary is not null && statisticsDictionary.ContainsKey(difficultyLevel) && statisticsDictionary[difficultyLevel].passUnlockLevel;
	}
	/// <summary>
	/// Updates only an existing record.
	/// </summary>
	public static void Set_PerDifficulty_passUnlockLevel(int difficultyLevel, bool passUnlockLevel)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perDifficulty;
		if(statisticsDictionary is null)
			return;
		if(statisticsDictionary.ContainsKey(difficultyLevel))
		{
			var statistics = statisticsDictionary[difficultyLevel];
			statistics.passUnlockLevel = passUnlockLevel;
			statisticsDictionary[difficultyLevel] = statistics;
		}
	}
	/// <summary>
	/// A read-only check, like Get_PerDifficulty_passUnlockLevel.
	/// </summary>
	public static bool Get_PerDifficulty_passLevel30(int difficultyLevel)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perDifficulty;
		return statisticsDictionary is not null && statisticsDictionary.ContainsKey(difficultyLevel) && statisticsDictionary[difficultyLevel].passLevel30;
	}
	/// <summary>
	/// Unlike the other difficulty setters, this one first creates the record from the matching
	/// setting when it is missing, so the flag can be recorded for a difficulty with no entry yet.
	/// If no setting matches, the second ContainsKey fails and nothing is written.
	/// </summary>
	public static void Set_PerDifficulty_passLevel30(int difficultyLevel, bool passLevel30)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perDifficulty;
		if(statisticsDictionary is null)
			return;
		if(!statisticsDictionary.ContainsKey(difficultyLevel))
		{
			var setting = SettingCenter.GetSettings<DifficultySetting>().FirstOrDefault(s => s.DifficultyLevel == difficultyLevel);
			if(setting is not null)
			{
				Statistics.Statistics_PerDifficulty statistics = new()
				{
					unlock = !setting.StartLocked
				};
				statisticsDictionary.Add(difficultyLevel, statistics);
			}
		}
		if(statisticsDictionary.ContainsKey(difficultyLevel))
		{
			var statistics = statisticsDictionary[difficultyLevel];
			statistics.passLevel30 = passLevel30;
			statisticsDictionary[difficultyLevel] = statistics;
		}
	}

	/// <summary>
	/// When the name is present, returns true with the stored record in the out value. Otherwise it
	/// returns false with the out value set to default.
	/// </summary>
	public static bool Get_StatisticsPerEquipment(string settingName, out Statistics.Statistics_PerEquipment statisticsPerEquipment)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perEquipment;
		if(statisticsDictionary is not null && statisticsDictionary.ContainsKey(settingName))
		{
			statisticsPerEquipment = statisticsDictionary[settingName];
			return true;
		}
		else
		{
			statisticsPerEquipment = default;
			return false;
		}
    }
	/// <summary>
	/// Adds or replaces the record under the name. A null name or dictionary is ignored.
	/// </summary>
	public static void Set_StatisticsPerEquipment(string settingName, Statistics.Statistics_PerEquipment statisticsPerEquipment)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perEquipment;
		if(statisticsDictionary is null || settingName is null)
			return;
		if(!statisticsDictionary.ContainsKey(settingName))
		{
			statisticsDictionary.Add(settingName, statisticsPerEquipment);
		}
		else
		{
			statisticsDictionary[settingName] = statisticsPerEquipment;
		}
	}

	/// <summary>
	/// Same lookup contract as Get_StatisticsPerEquipment, for system plugins.
	/// </summary>
	public static bool Get_StatisticsSystemPlugin(string settingName, out Statistics.Statistics_PerSystemPlugin statisticsPerSystemPlugin)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perSystemPlugin;
		if(statisticsDictionary is not null && statisticsDictionary.ContainsKey(settingName))
		{
			statisticsPerSystemPlugin = statisticsDictionary[settingName];
			return true;
		}
		else
		{
			statisticsPerSystemPlugin = default;
			return false;
		}
	}
	/// <summary>
	/// Adds or replaces a plugin record, ignoring a null name or dictionary.
	/// </summary>
	public static void Set_StatisticsPerSystemPlugin(string settingName, Statistics.Statistics_PerSystemPlugin statisticsPerSystemPlugin)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perSystemPlugin;
		if(statisticsDictionary is null || settingName is null)
			return;
		if(!statisticsDictionary.ContainsKey(settingName))
		{
			statisticsDictionary.Add(settingName, statisticsPerSystemPlugin);
		}
		else
		{
			statisticsDictionary[settingName] = statisticsPerSystemPlugin;
		}
	}

	/// <summary>
	/// Same lookup contract, keyed by difficulty level.
	/// </summary>
	public static bool Get_StatisticsPerDifficulty(int difficultyLevel, out Statistics.Statistics_PerDifficulty statisticsPerDifficulty)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perDifficulty;
		if(statisticsDictionary is not null && statisticsDictionary.ContainsKey(difficultyLevel))
		{
			statisticsPerDifficulty = statisticsDictionary[difficultyLevel];
			return true;
		}
		else
		{
			statisticsPerDifficulty = default;
			return false;
		}
	}
	/// <summary>
	/// Adds or replaces the record for the level.
	/// </summary>
	public static void Set_StatisticsPerDifficulty(int difficultyLevel, Statistics.Statistics_PerDifficulty statisticsPerDifficulty)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perDifficulty;
		if(statisticsDictionary is null)
			return;
		if(!statisticsDictionary.ContainsKey(difficultyLevel))
		{
			statisticsDictionary.Add(difficultyLevel, statisticsPerDifficulty);
		}
		else
		{
			statisticsDictionary[difficultyLevel] = statisticsPerDifficulty;
		}
	}
	#endregion

	/// <summary>
	/// These are shared result buffers. Each unlock call clears its set and returns the same
	/// instance, so a set returned earlier changes when the next call runs; copy it if it must be
	/// kept.
	/// </summary>
	private static readonly HashSet<string> _UnlockedEquipmentHashSet = new();
	private static readonly HashSet<string> _UnlockedSystemPluginHashSet = new();
	#region 解锁装备
	/// <summary>
	/// 根据 难度 解锁装备
	/// </summary>
	/// <param name="currentUnlockProgress"></param>
	/// <param name="currentDifficultyLevel"></param>
	/// <returns></returns>
	public static HashSet<string> UnlockEquipmentByProgressPoint(decimal currentUnlockProgress, int currentDifficultyLevel)
	{
		// Unlocks equipment for the progress points crossed between the stored unlockProgress_Last
		// of the given difficulty and currentUnlockProgress. The stored value is the lower bound,
		// so this must run before unlockProgress_Last is raised.
		SingletonBehaviour<UIManager>.Inst.Log($"~~~~~~~~~~~~~~~~~~~~~~Start UnlockEquipment~~~~~~~~~~~~~~~~~~~~~~");
		_UnlockedEquipmentHashSet.Clear();
		// Reaching full progress (1 or more) also unlocks the fixed equipment list of the current
		// game's difficulty setting.
		if(currentUnlockProgress >= 1)
		{
			UnlockEquipmentFixed(_UnlockedEquipmentHashSet);
		}
		// Example: with a stored last of 0.3, a current of 0.7, and points 0.25, 0.5 and 0.75,
		// only 0.5 satisfies 0.3 < point ≤ 0.7. So only its equipmentCount draws happen. The
		// points come from Main.Game's current difficulty setting, while the lower bound comes
		// from the record of currentDifficultyLevel. If that record is missing, no point
		// qualifies.
		foreach(var unlockSetting in Main.Game.PerDifficultySetting.DifficultySetting.UnlockSettings)
		{
			if(Get_StatisticsPerDifficulty(currentDifficultyLevel, out Statistics.Statistics_PerDifficulty statistics_PerDifficulty)
				&& (decimal)unlockSetting.progressPoint > statistics_PerDifficulty.unlockProgress_Last
				&& (decimal)unlockSetting.progressPoint <= currentUnlockProgress
			)
			{
				SingletonBehaviour<UIManager>.Inst.Log($"unlockProgress_Last:{statistics_PerDifficulty.unlockProgress_Last} progressPoint: {unlockSetting.progressPoint} currentUnlockProgress:{currentUnlockProgress} unlockSetting.equipmentCount: {unlockSetting.equipmentCount}");
				//这一段代表的是要达成哪些进度最高但尚未解锁的装备个数
				for(int i = 0; i < unlockSetting.equipmentCount; i++)
				{
					// Rebuilds the candidate list from the still-locked records on each draw, so
					// equipment unlocked by the previous draw is no longer eligible. The using
					// declaration disposes the list at the end of each draw.
					using var candidates = BufferList<string>.Spawn(SaveCenter.Data.PlayerData.statistics_perEquipment
						.Where(pair => !pair.Value.unlock)
						.Select(pair => pair.Key));
					// Takes weights from each setting's UnlockWeight, with 0 for a name that has
					// no setting. A null result adds nothing and still uses up that draw.
					var settingName = Main.Game.Rnd.GetWeightedElement(candidates, name => SettingCenter.GetSetting<EquipmentSetting>(name)?.UnlockWeight ?? 0);
					if(settingName != null)
					{
						_UnlockedEquipmentHashSet.Add(settingName);
						// The candidate came from this dictionary, so its record is present; the
						// record is marked unlocked and stored back.
						if(Get_StatisticsPerEquipment(settingName, out Statistics.Statistics_PerEquipment statisticsPerEquipment))
						{
							statisticsPerEquipment.unlock = true;
							Set_StatisticsPerEquipment(settingName, statisticsPerEquipment);
						}
					}
				}
			}
		}
		SingletonBehaviour<UIManager>.Inst.Log($"~~~~~~~~~~~~~~~~~~~~~~End UnlockEquipment~~~~~~~~~~~~~~~~~~~~~~");
		return _UnlockedEquipmentHashSet;
	}
	/// <summary>
	/// Marks every non-null entry of the difficulty's fixed list as unlocked and adds its name to
	/// the given set. Set_PerEquipment_unlock ignores names without a record, so the set can list a
	/// name whose record was not changed.
	/// </summary>
	public static void UnlockEquipmentFixed(HashSet<string> unlockedEquipmentHashSet)
	{
		foreach(var unlock_EquipmentSetting in Main.Game.PerDifficultySetting.DifficultySetting.Unlock_EquipmentSettings)
		{
			if(unlock_EquipmentSetting != null)
			{
				Set_PerEquipment_unlock(unlock_EquipmentSetting.SettingName, true);
				unlockedEquipmentHashSet.Add(unlock_EquipmentSetting.SettingName);
			}
		}
	}
	/// <summary>
	/// By default skips settings whose UnlockWeight is 0 or below, which the weighted draw could
	/// not pick anyway. Only names that already have a record are changed, and nothing is saved.
	/// </summary>
	public static void UnlockAllEquipments(bool includeZeroWeighted = false)
	{
		foreach(var setting in SettingCenter.GetSettings<EquipmentSetting>())
		{
			if(!includeZeroWeighted && setting.UnlockWeight <= 0)
				continue;
			Set_PerEquipment_unlock(setting.SettingName, true);
		}
	}
	#endregion
	#region 解锁系统插件
	public static HashSet<string> UnlockSystemPluginByProgressPoint(decimal currentUnlockProgress, int currentDifficultyLevel)
	{
		// Mirrors UnlockEquipmentByProgressPoint for system plugins, using systemPluginCount as
		// the number of draws per point and its own shared result set.
		SingletonBehaviour<UIManager>.Inst.Log($"~~~~~~~~~~~~~~~~~~~~~~Start UnlockSystemPlugin~~~~~~~~~~~~~~~~~~~~~~");
		_UnlockedSystemPluginHashSet.Clear();
		if(currentUnlockProgress >= 1)
		{
			UnlockSystemPluginFixed(_UnlockedSystemPluginHashSet);
		}
		// Uses the same window rule: a point counts only when it is above the stored
		// unlockProgress_Last and at most currentUnlockProgress.
		foreach(var unlockSetting in Main.Game.PerDifficultySetting.DifficultySetting.UnlockSettings)
		{
			if(Get_StatisticsPerDifficulty(currentDifficultyLevel, out Statistics.Statistics_PerDifficulty statistics_PerDifficulty)
				&& (decimal)unlockSetting.progressPoint > statistics_PerDifficulty.unlockProgress_Last
				&& (decimal)unlockSetting.progressPoint <= currentUnlockProgress
			)
			{
				SingletonBehaviour<UIManager>.Inst.Log($"unlockProgress_Last:{statistics_PerDifficulty.unlockProgress_Last} progressPoint: {unlockSetting.progressPoint} currentUnlockProgress:{currentUnlockProgress} unlockSetting.systemPluginCount: {unlockSetting.systemPluginCount}");
				//这一段代表的是要达成哪些进度最高但尚未解锁的系统插件个数
				for(int i = 0; i < unlockSetting.systemPluginCount; i++)
				{
					// The candidates are rebuilt from the locked plugin records on each draw, so
					// one plugin cannot be drawn twice in a call.
					using var candidates = BufferList<string>.Spawn(SaveCenter.Data.PlayerData.statistics_perSystemPlugin
						.Where(pair => !pair.Value.unlock)
						.Select(pair => pair.Key));
					var settingName = Main.Game.Rnd.GetWeightedElement(candidates, name => SettingCenter.GetSetting<SystemPluginSetting>(name)?.UnlockWeight ?? 0);
					if(settingName != null)
					{
						_UnlockedSystemPluginHashSet.Add(settingName);
						if(Get_StatisticsSystemPlugin(settingName, out Statistics.Statistics_PerSystemPlugin statisticsPerSystemPlugin))
						{
							statisticsPerSystemPlugin.unlock = true;
							Set_StatisticsPerSystemPlugin(settingName, statisticsPerSystemPlugin);
						}
					}
				}
			}
		}
		SingletonBehaviour<UIManager>.Inst.Log($"~~~~~~~~~~~~~~~~~~~~~~End UnlockSystemPlugin~~~~~~~~~~~~~~~~~~~~~~");
		return _UnlockedSystemPluginHashSet;
	}
	/// <summary>
	/// Marks the non-null fixed plugin settings as unlocked and records their names. As with
	/// equipment, names without a record are listed but not changed.
	/// </summary>
	public static void UnlockSystemPluginFixed(HashSet<string> unlockedSystemPluginHashSet)
	{
		foreach(var unlock_SystemPluginSettings in Main.Game.PerDifficultySetting.DifficultySetting.Unlock_SystemPluginSettings)
		{
			if(unlock_SystemPluginSettings != null)
			{
				Set_PerSystemPlugin_unlock(unlock_SystemPluginSettings.SettingName, true);
				unlockedSystemPluginHashSet.Add(unlock_SystemPluginSettings.SettingName);
			}
		}
	}
	/// <summary>
	/// Skips zero or negative UnlockWeight unless includeZeroWeighted is true, and changes only
	/// existing records.
	/// </summary>
	public static void UnlockAllSystemPlugins(bool includeZeroWeighted = false)
	{
		foreach(var setting in SettingCenter.GetSettings<SystemPluginSetting>())
		{
			if(!includeZeroWeighted && setting.UnlockWeight <= 0)
				continue;
			Set_PerSystemPlugin_unlock(setting.SettingName, true);
		}
	}
	#endregion
	/// <summary>
	/// 尝试解锁进度
	/// </summary>
	/// <param name="currentDifficultyLevel"></param>
	/// <returns></returns>
	public static void TryUnlockProgress(int currentDifficultyLevel, out bool unlockResult, out decimal lastUnlockProgress, out decimal currentUnlockProgress, out HashSet<string> unlockedEquipmentHashSet, out HashSet<string> unlockedSystemPluginHashSet)
	{
		// These are the outputs when the difficulty has no record: unlockResult false, both
		// progress values 0, both sets null, and no save.
		lastUnlockProgress = default;
		currentUnlockProgress = default;
		unlockResult = false;
		unlockedEquipmentHashSet = null;
		unlockedSystemPluginHashSet = null;
		if(Get_StatisticsPerDifficulty(currentDifficultyLevel, out Statistics.Statistics_PerDifficulty statisticsPerDifficulty))
		{
			// Both progress values come from the stored record. The unlocks only run when the
			// stored current exceeds the stored last, so progress is processed once as it moves
			// forward.
			lastUnlockProgress = statisticsPerDifficulty.unlockProgress_Last;
			currentUnlockProgress = statisticsPerDifficulty.unlockProgress_Current;
			// 如果 当前进度 大于 上次进度
			if(currentUnlockProgress > lastUnlockProgress)
			{
				// 如果 当前进度 超过 解锁等级的最高进度
				if(currentUnlockProgress >= 1)
				{
					// 调整 数据 为 通过
					statisticsPerDifficulty.passUnlockLevel = true;
				}
				//解锁装备
				unlockedEquipmentHashSet = UnlockEquipmentByProgressPoint(currentUnlockProgress, currentDifficultyLevel);
				// Both unlock calls read unlockProgress_Last from the save, and this record's last
				// is raised only after them. That order is why each crossed point unlocks exactly
				// once.
				unlockedSystemPluginHashSet = UnlockSystemPluginByProgressPoint(currentUnlockProgress, currentDifficultyLevel);
				// 记录 数据
				statisticsPerDifficulty.unlockProgress_Current = currentUnlockProgress.Clamp(0, 1);
				statisticsPerDifficulty.unlockProgress_Last = currentUnlockProgress.Clamp(0, 1);
			}

			// 解锁 下一个 难度
			var nextDifficultyLevel = currentDifficultyLevel + 1;
			// The next difficulty is checked even when no progress was made in this call. It is
			// considered only when it has a record and is still locked.
			if(Get_StatisticsPerDifficulty(nextDifficultyLevel, out Statistics.Statistics_PerDifficulty statisticsPerDifficulty_Next)
				&& !statisticsPerDifficulty_Next.unlock
			)
			{
				// With neither condition flag set, the next difficulty unlocks unconditionally,
				// and each set flag adds one requirement. The flags come from the current game's
				// difficulty setting, while the passed flags come from the record of
				// currentDifficultyLevel.
				bool unlockNewDifficult = true;
				//判断当前难度是否已经通关（类似"和平"难度，只需要解锁画卡就算通关了）
				var unlockCondition = Main.Game.PerDifficultySetting.DifficultySetting.UnlockCondition;
				if(unlockCondition.HasFlag(DifficultySetting.UnlockConditionEnum.PassUnlockLevel))
				{
					unlockNewDifficult &= statisticsPerDifficulty.passUnlockLevel;
				}
				if(unlockCondition.HasFlag(DifficultySetting.UnlockConditionEnum.PassLevel30))
				{
					unlockNewDifficult &= statisticsPerDifficulty.passLevel30;
				}
				//- 解锁难度
				if(unlockNewDifficult)
				{
					unlockResult = true;
					statisticsPerDifficulty_Next.unlock = true;
					// The next difficulty's record is stored here, and the current record is
					// stored just below, before the single save.
					Set_StatisticsPerDifficulty(nextDifficultyLevel, statisticsPerDifficulty_Next);
				}
			}
			//保存
			Set_StatisticsPerDifficulty(currentDifficultyLevel, statisticsPerDifficulty);
			// One save covers the current record, any next-difficulty unlock, and the equipment
			// and plugin unlocks made above.
			SaveCenter.Save();
		}
	}

	/// <summary>
	/// 返回对应怪物在 当前存档 中的击杀数
	/// </summary>
	/// <param name="settingName"></param>
	/// <returns></returns>
	public static int TheMonsterKillCount(string settingName)
	{
		// GetOrNew gives an unknown monster name the count of a default record.
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perMonster;
		var statistics = statisticsDictionary.GetOrNew(settingName);
		return statistics.count_kill;
	}
	/// <summary>
	/// 返回 当前存档 杀怪总数
	/// </summary>
	/// <returns></returns>
	public static int MonsterKillTotalCount()
	{
		// Returns the total that PlayerData itself provides, not a sum built here.
		return SaveCenter.Data.PlayerData.MonsterKillTotalCount;
	}
	/// <summary>
	/// 检查是否所有 装备 均已解锁
	/// </summary>
	/// <returns></returns>
	public static bool IsAllEquipmentUnlock()
	{
		// Returns true for an empty dictionary. Each record's unlock is ANDed in with no early
		// exit.
		bool isAllUnlock = true;
		foreach(Statistics.Statistics_PerEquipment statistics in SaveCenter.Data.PlayerData.statistics_perEquipment.Values)
		{
			isAllUnlock &= statistics.unlock;
		}
		return isAllUnlock;
	}

	/// <summary>
	/// 检查是否所有 系统插件 均已解锁
	/// </summary>
	/// <returns></returns>
	public static bool IsAllSystemPluginUnlock()
	{
		// Same rule as IsAllEquipmentUnlock: true when there are no plugin records.
		bool isAllUnlock = true;
		foreach(Statistics.Statistics_PerSystemPlugin statistics in SaveCenter.Data.PlayerData.statistics_perSystemPlugin.Values)
		{
			isAllUnlock &= statistics.unlock;
		}
		return isAllUnlock;
	}
	/// <summary>
	/// 该难度是否通关
	/// </summary>
	/// <param name="difficultySetting"></param>
	/// <returns></returns>
	public static bool TheDifficultyHasCompleted(DifficultySetting difficultySetting)
	{
		if(difficultySetting is null)
			return false;
		bool isComplete = true;
		// A difficulty without an entry counts as completed. The conditions are taken from the
		// difficulty given as the argument.
		if(Get_StatisticsPerDifficulty(difficultySetting.DifficultyLevel, out Statistics.Statistics_PerDifficulty statisticsPerDifficulty))
		{
			//判断当前难度是否已经通关（类似"和平"难度，只需要解锁画卡就算通关了）
			var unlockCondition = difficultySetting.UnlockCondition;
			// Example: a difficulty whose only flag is PassUnlockLevel counts as completed once
			// passUnlockLevel is true, whatever passLevel30 holds.
			if(unlockCondition.HasFlag(DifficultySetting.UnlockConditionEnum.PassUnlockLevel))
			{
				isComplete &= statisticsPerDifficulty.passUnlockLevel;
			}
			if(unlockCondition.HasFlag(DifficultySetting.UnlockConditionEnum.PassLevel30))
			{
				isComplete &= statisticsPerDifficulty.passLevel30;
			}
		}
		return isComplete;
	}
	/// <summary>
	/// 该难度是否已经解锁
	/// </summary>
	/// <param name="difficultySetting"></param>
	/// <returns></returns>
	public static bool TheDifficultyHasUnlocked(DifficultySetting difficultySetting)
	{
		if(difficultySetting is null)
			return false;
		// Goes through Get_PerDifficulty_unlock, so the query can add a missing record for a known
		// difficulty.
		return Get_PerDifficulty_unlock(difficultySetting.DifficultyLevel);
	}
	/// <summary>
	/// 该难度是否已经通过30级
	/// </summary>
	/// <param name="difficultySetting"></param>
	/// <returns></returns>
	public static bool TheDifficultyHasPassedLevel30(DifficultySetting difficultySetting)
	{
		if(difficultySetting is null)
			return false;
		// A read-only query, so a missing record reads as false.
		return Get_PerDifficulty_passLevel30(difficultySetting.DifficultyLevel);
	}
	/// <summary>
	/// 该难度是否已经通过本难度的解锁关卡
	/// </summary>
	/// <param name="difficultySetting"></param>
	/// <returns></returns>
	public static bool TheDifficultyHasPassedUnlockLevel(DifficultySetting difficultySetting)
	{
		if(difficultySetting is null)
			return false;
		// A read-only query that creates no record.
		return Get_PerDifficulty_passUnlockLevel(difficultySetting.DifficultyLevel);
	}
	/// <summary>
	/// 该 地图 已通关次数
	/// </summary>
	/// <param name="levelSetting"></param>
	/// <returns></returns>
	public static int Get_TheLevelPassedCount(LevelSetting levelSetting)
	{
		// A null setting or dictionary gives 0, and GetOrNew gives an unplayed level the default
		// count.
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perLevel;
		if(levelSetting is null || statisticsDictionary is null)
			return 0;
		var statistics = statisticsDictionary.GetOrNew(levelSetting.SettingName);
		return statistics.count_Passed;
	}
	/// <summary>
	/// 设置 地图 已通关次数
	/// </summary>
	/// <param name="levelSetting"></param>
	/// <param name="passedCount"></param>
	public static void Set_TheLevelPassedCount(LevelSetting levelSetting, int passedCount)
	{
		var statisticsDictionary = SaveCenter.Data.PlayerData.statistics_perLevel;
		if(levelSetting is null || statisticsDictionary is null)
			return;
		// The record is fetched or created and stored back under the level's SettingName, so a new
		// level gains an entry. Nothing is saved here.
		var statistics = statisticsDictionary.GetOrNew(levelSetting.SettingName);
		statistics.count_Passed = passedCount;
		statisticsDictionary[levelSetting.SettingName] = statistics;
	}
}
