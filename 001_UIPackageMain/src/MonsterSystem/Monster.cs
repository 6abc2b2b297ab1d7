/*
 * Runs one pooled enemy unit through its life: it is placed on a terrain path, walks it, takes hit
 * and acid damage, regenerates, and then dies or reaches the end of the path before it goes back
 * to the pool. Spawn takes an instance from the pool and sets its path, its master and minion
 * links and its UI, while the pool callbacks create the FairyGUI clips once and reset the stats on
 * each reuse. A minion can share its master's HP, its path position or both, and every access
 * redirects to the master's values. The nested FieldContext links the unit to the data-field
 * system: it answers queries for built-in values, turns the per-second battle event into acid
 * ticks, and runs scripted actions such as splitting, spawning minions and applying statuses.
 * Values reach event listeners and come back from them through the context's EventParam, which is
 * reset to zero after each event.
 */
using CombatSystem;
using DataSystem;
using Fields;
using System.Collections.Generic;
using System.Linq;
using TerrainSystem;
using UISystem;
using UnityEngine;
using Utility;
using Utility.DataSystem;
using Utility.Math;
using Utility.PoolSystem;
using Utility.Random;

namespace MonsterSystem
{
	/// <summary>
	/// The pool drives this component through IPoolCallbackFull: OnCreate runs once per instance,
	/// and OnSpawn and OnDespawn run on every reuse, so per-life state must be reset there and not
	/// in field initialisers.
	/// </summary>
	public class Monster : MonoBehaviour, IPoolCallbackFull, IDataFieldContextOwner
	{
		/// <summary>
		/// Returns a default reference when the setting is null. Inside the pool callback the old
		/// master is cleared before the path is set up, so a previous master cannot block the
		/// writes to Path.
		/// </summary>
		public static UPRef<Monster> Spawn(Game_Battle battle, MonsterSetting setting, Vector2Int coord, SpawnParam spawnParam = default)
		{
			// With no setting, nothing is taken from the pool and callers get a default reference.
			if (setting == null) //null检测
			{
				return default;
			}
			// The lambda sets up the pooled object. The spawned item's Monster component is then
			// returned as a pooled reference.
			UPRef<Monster> UPMonster = PoolManager.Spawn(InternalResources.Prefab_Monster, item =>
			{
				//设置数值
				item.GetComponent<Monster>().Setting = setting;
				//设置寻路相关信息
				var monster = item.GetComponent<Monster>();
				{
					monster.Master = default;
					monster.Terrain = battle.Terrain;
					monster.Path = battle.Terrain.GetPath(monster.PathfinderType, coord);
					// When the terrain gives no path for this pathfinder type, PathPos falls back
					// to a default position.
					monster.PathPos = monster.Path?.NewPosition() ?? default;
					// The spawn height uses only the setting's PathAltitude, while MoveAlongPath
					// also adds GlobalPathAltitude. With PathAltitude 0.5 the unit starts at y +
					// 0.5 and sits at y + 0.55 after its first move.
					monster.transform.position = monster.PathPos.Pos + setting.PathAltitude * Vector3.up;
					monster.FromLastSpawner = spawnParam.fromLastSpawner;
				}
				// A reused instance can still hold minion references from its previous life, so
				// the list is emptied before new links are made.
				monster.MinionList.Clear();
				//设置主从关系
				Monster master = spawnParam.masterRef.Component;
				{
					if (master) //主从
					{
						monster.Master = spawnParam.masterRef;
						// MinionIndex is the minion's position in the master's list. The third
						// minion added gets index 2, and Monster_KillMinion_ByIndex and the
						// sibling-death events use that index.
						monster.MinionIndex = master.MinionList.Count;
						master.MinionList.Add(item.PooledRef.GetComponent<Monster>());
					}
					else //无主
					{
						monster.Master = default;
						monster.MinionIndex = -1;
					}
				}
				// A null offset keeps Position_UseMaster false, so the minion walks its own path
				// even when it has a master.
				monster.MasterPositionOffset = spawnParam.masterPosOffset;
				// This is only a request. HP is redirected only while HP_UseMaster also finds a
				// master reference.
				monster.HP_TryUseMaster = spawnParam.useMasterHP;
				//碰撞体积
				{
					// The MonsterCollider setter also applies the body-size centre and size to
					// this collider.
					monster.MonsterCollider = item.GetComponent<BoxCollider>();
				}
				//ui资源检测
				if (FairyGUI.UIPackage.GetByName(UIManager.PackageName_Character)?.GetItemByName("Monster_" + setting.SettingName) == null)
				{
					Debug.LogWarning($"ui资源 Monster_{setting.SettingName}不存在");
					monster.uiPanel.ui.visible = false;
				}
				else
				{
					monster.uiPanel.componentName = $"Monster_{setting.SettingName}";
					monster.uiPanel.CreateUI();
					monster.uiPanel.ui.visible = true;
				}
				// Whichever branch ran above, the setting's MonsterGComponent_Visible decides the
				// final visibility.
				monster.uiPanel.ui.visible = setting.MonsterGComponent_Visible;
				// Update_Move shifts the panel by a minion's height offset, so it is reset here
				// for the new life.
				monster.uiPanel.transform.localPosition = Vector3.zero;
			}).GetComponent<Monster>();
			return UPMonster;
		}
		[SerializeField] private FairyGUI.UIPanel uiPanel;
		/// <summary>
		/// Seconds between a normal kill and despawn. Kill passes zero instead when asked to
		/// despawn immediately.
		/// </summary>
		private const float despawnDelay = 1f;
		/// <summary>
		/// MoveAlongPath adds this extra height on top of the setting's PathAltitude.
		/// </summary>
		private static float GlobalPathAltitude => 0.05f;
		public MonsterSetting Setting { get; private set; }
		public FieldContext Context { get; private set; }
		IDataFieldContext IDataFieldContextOwner.Context => Context;
		private decimal _hp;
		/// <summary>
		/// While HP_UseMaster holds, reads and writes go to the master. Damage to such a minion
		/// therefore lowers the master's HP, and the minion reports the master's value.
		/// </summary>
		public decimal HP
		{
			get
			{
				return HP_UseMaster ? Master.Component.HP : _hp;
			}
			private set
			{
				if (HP_UseMaster)
				{
					Master.Component.HP = value;
				}
				else
				{
					_hp = value;
				}
			}
		}
		private decimal _hp_max;
		public decimal HP_Max
		{
			get
			{
				return HP_UseMaster ? Master.Component.HP_Max : _hp_max;
			}
			private set
			{
				if (HP_UseMaster)
				{
					Master.Component.HP_Max = value;
				}
				else
				{
					_hp_max = value;
				}
			}
		}
		/// <summary>
		/// A zero maximum yields 0 rather than dividing by zero. For example, 30 HP of 120 gives
		/// 0.25.
		/// </summary>
		public decimal HP_Proportion => HP_Max == 0m ? 0m : HP / HP_Max;
		public bool HP_UseMaster => HP_TryUseMaster && Master;
		public bool HP_TryUseMaster { get; private set; }
		private decimal _acidburn;
		/// <summary>
		/// Every assignment is rounded up. Adding 2.1 to 0 stores 3, so the per-tick decrement in
		/// TryActivateAcid always works on whole numbers.
		/// </summary>
		public decimal AcidBurn
		{
			get
			{
				return _acidburn;
			}
			private set
			{
				_acidburn = System.Math.Ceiling(value);
			}
		}
		/// <summary>
		/// These stats are read through Context on every access. OnFrameStart clears the context's
		/// cached values so that status changes take effect each frame.
		/// </summary>
		public float Speed => Context.GetValue(Fields.F_Monster.Monster_Speed, FieldComponents.All).AsFloat();
		public int Damage => Context.GetValue(Fields.F_Monster.Monster_Damage, FieldComponents.All).AsInt();
		public bool IsGroundUnit => Context.GetValue(Fields.F_Monster.Monster_IsGroundUnit, FieldComponents.All).AsBool();
		public bool IsAerialUnit => Context.GetValue(Fields.F_Monster.Monster_IsAerialUnit, FieldComponents.All).AsBool();
		public bool Alive { get; private set; } = true;
		/// <summary>
		/// -1 means no despawn is scheduled. Update_CheckDespawn acts only once this is zero or
		/// more and battle time has reached it.
		/// </summary>
		public float DespawnTime { get; private set; } = -1f;
		private Vector3 HitPosOffset;
		public Vector3 HitPos => transform.position + this.HitPosOffset;
		public TerrainObject.PathfinderTypes PathfinderType => Setting.PathfinderType;
		public TerrainObject Terrain { get; private set; }
		/// <summary>
		/// Battle time since this spawn. OnSpawn resets it and OnFrameStart advances it.
		/// </summary>
		public float Time { get; private set; }
		public StatusSystem.StatusStorage StatusStorage { get; private set; }
		public bool FromLastSpawner { get; set; }
		/// <summary>
		/// Mode 0 ticks acid when a path node is passed (Update_Move and OnMasterPassCenter). A
		/// mode above 0 ticks acid on the per-second battle event. A negative mode matches neither
		/// check.
		/// </summary>
		private static int AcidActivateMode => Main.Game.Context.GetValue(F_Game.Game_AcidActivateMode, FieldComponents.All).AsInt();
		public UPRef<Monster> Master { get; private set; }
		/// <summary>
		/// A minion follows its master's position only when it has a master and a height offset was
		/// given at spawn or set by an action.
		/// </summary>
		public bool Position_UseMaster => Master && MasterPositionOffset != null;
		public Vector3? MasterPositionOffset { get; set; }
		/// <summary>
		/// Counts only minions whose component still exists and is alive. A null predicate counts
		/// all of them, so dead entries that stay in MinionList are ignored.
		/// </summary>
		public int GetMinionCount(System.Func<Monster, bool> predicate = null)
		{
			int count = 0;
			foreach (UPRef<Monster> minion in MinionList)
			{
				Monster monster = minion.Component;
				if (monster != null && monster.Alive)
				{
					count += (predicate?.Invoke(monster) ?? true) ? 1 : 0;
				}
			}
			return count;
		}

		/// <summary>
		/// Holds the result of the last RecieveDamage call so that RaiseChainDamage can pass the
		/// same amounts to other monsters.
		/// </summary>
		private CombatSystem.Damage actualDamage;
		/// <summary>
		/// Damages received this frame with events enabled. OnFrameStart clears the list, so Kill
		/// credits only the sources that hit during the frame of death.
		/// </summary>
		private List<CombatSystem.Damage> currentDamages = new List<CombatSystem.Damage>();
		/// <summary>
		/// Filled while acid builds up and emptied when AcidBurn reaches zero.
		/// </summary>
		private List<CombatSystem.Damage> currentAcidDamages = new List<CombatSystem.Damage>();
		public List<UPRef<Monster>> MinionList = new List<UPRef<Monster>>();
		public int MinionIndex { get; set; } = -1;
		public MonsterSetting.MonsterBodySizes MonsterBodySize => Setting.MonsterBodySize;
		/// <summary>
		/// The body-size enum value is used as an index into the shared prefab list. The collider
		/// values below fall back to zero vectors when no entry or collider exists.
		/// </summary>
		private GameObject MonsterBodySize_Obj => InternalResources.Inst.monsterBodySize_List.TryGet((int)MonsterBodySize);//体积碰撞
		private BoxCollider MonsterBodySize_Collider => MonsterBodySize_Obj?.GetComponent<BoxCollider>();//体积碰撞
		private Vector3 MonsterBodySize_Collider_Center => MonsterBodySize_Collider?.center ?? Vector2.zero;//体积碰撞
		private Vector3 MonsterBodySize_Collider_Size => MonsterBodySize_Collider?.size ?? Vector2.zero;//体积碰撞
		/// <summary>
		/// Draws a random offset with RandomExtension from the body-size collider values and stores
		/// it, so HitPos keeps returning that point until the next refresh.
		/// </summary>
		public Vector3 Refresh_HitPosOffset()
		{
			HitPosOffset = RandomExtension.GetPosition_UniformCuboid(UnityRandom.Inst, MonsterBodySize_Collider_Size.x, MonsterBodySize_Collider_Center.y, 0, MonsterBodySize_Collider_Center);
			return HitPosOffset;
		}
		private GameObject DamageNumberRange_Obj => MonsterBodySize_Obj.transform.Find("DamageNumberRange").gameObject;//伤害数字范围
		private BoxCollider DamageNumberRange_Collider => DamageNumberRange_Obj?.GetComponent<BoxCollider>();//伤害数字范围
		private Vector3 DamageNumberRange_Collider_Center => DamageNumberRange_Collider?.center ?? Vector2.zero;//伤害数字范围
		private Vector3 DamageNumberRange_Collider_Size => DamageNumberRange_Collider?.size ?? Vector2.zero;//伤害数字范围
		/// <summary>
		/// Unlike the hit offset, this is not stored, so each call gives a new random point for a
		/// damage number.
		/// </summary>
		public Vector3 Refresh_DamageNumberPosOffset()
		{
			return RandomExtension.GetPosition_UniformCuboid(UnityRandom.Inst, DamageNumberRange_Collider_Size.x, DamageNumberRange_Collider_Size.y, 0, DamageNumberRange_Collider_Center);
		}
		private GameObject AcidNumberPointObj => MonsterBodySize_Obj.transform.Find("AcidNumberPoint").gameObject;//酸化点
		public Vector3 AcidNumberPos => transform.position + (AcidNumberPointObj?.transform.position) ?? Vector3.zero;//酸化数字显示位置
		private GameObject HeadBarPointObj => MonsterBodySize_Obj.transform.Find("HeadBarPoint").gameObject;//血条点
		public Vector3 HeadBarPos => transform.position + (transform.up * HeadBarPointObj?.transform.position.y) ?? Vector3.zero;//血条位置
		private BoxCollider monsterCollider;
		/// <summary>
		/// The getter applies the body-size centre and size again on every read, so the collider
		/// matches the current setting after the instance is reused with another MonsterSetting.
		/// </summary>
		public BoxCollider MonsterCollider//怪物碰撞体积
		{
			get
			{
				monsterCollider = monsterCollider ?? GetComponent<BoxCollider>();
				monsterCollider.center = MonsterBodySize_Collider_Center;
				monsterCollider.size = MonsterBodySize_Collider_Size;
				return monsterCollider;
			}
			set
			{
				monsterCollider = value;
				monsterCollider.center = MonsterBodySize_Collider_Center;
				monsterCollider.size = MonsterBodySize_Collider_Size;
			}
		}
		private Path _path;
		private Path.Position _pathpos;
		/// <summary>
		/// The getter returns the master's path while the position follows the master. Writes in
		/// that state are dropped, so a following minion cannot change its own path or position.
		/// </summary>
		public Path Path
		{
			get => Position_UseMaster ? Master.Component.Path : _path;
			set
			{
				if (!Position_UseMaster)
				{
					_path = value;
				}
			}
		}
		public Path.Position PathPos
		{
			get => Position_UseMaster ? Master.Component.PathPos : _pathpos;
			set
			{
				if (!Position_UseMaster)
				{
					_pathpos = value;
				}
			}
		}
		/// <summary>
		/// Computed from the world position on every call, so for a following minion it reflects
		/// the master's position plus the offset.
		/// </summary>
		public Vector2Int Coord => Terrain.PositionToCoord(transform.position);
		public Vector2 MoveDirection => PathPos.Dir;
		public bool IsTurning { get; private set; }
		/// <summary>
		/// Hit damage is multiplied by the absorption rate and rounded up: 10 damage at 0.75 gives
		/// 7.5, which becomes 8. With invokeEvent false, the pre- and on-damage events are skipped
		/// and the hit is not recorded for kill credit, but the acid-gain event and damage numbers
		/// still fire. The return value holds the amounts actually applied.
		/// </summary>
		public CombatSystem.Damage RecieveDamage(CombatSystem.Damage dmg, bool invokeEvent = true)
		{
			// Reset first, so a damage component that is not positive is reported as zero.
			actualDamage = default;
			//伤害结算
			if (dmg.damage > 0)
			{
				decimal DamageAbsorption = Context.GetValue(Fields.F_Monster.Monster_DamageAbsorption, FieldComponents.All).AsNumber();//打击伤害吸收率
				decimal actual_damage = System.Math.Ceiling(dmg.damage * DamageAbsorption);//应用吸收率
				if (invokeEvent)
				{
					// Listeners of the pre-damage event can rewrite EventParam, and the value is
					// read back as the final damage, so they can raise, lower or cancel the hit.
					Context.EventParam = actual_damage;
					Context.InvokeEvent(Fields.Events_Monster.Monster_PreSufferingDamage);
					actual_damage = Context.EventParam;
					Context.EventParam = 0;
				}
				actualDamage.damage = actual_damage;
				// HP can go below zero here. Death is detected later in Update_CheckAlive and is
				// not handled here.
				HP -= actual_damage;
				if (invokeEvent)
				{
					currentDamages.Add(dmg);
				}
				if (invokeEvent)
				{
					Context.EventParam = actual_damage;
					Context.InvokeEvent(Fields.Events_Monster.Monster_OnSufferingDamage);
					Context.EventParam = 0;
				}
				UIManager.ShowDamageNumber(this, transform.position, actual_damage, dmg.isCrit ? DamageNumberType.Combat_Crit : DamageNumberType.Combat);
			}
			//酸化伤害结算
			if (dmg.acidDamage > 0)
			{
				decimal AcidAbsorption = Context.GetValue(Fields.F_Monster.Monster_AcidAbsorption, FieldComponents.All).AsNumber();//酸化吸收率
				// Acid is also scaled and rounded up: 3 acid at 0.5 gives 1.5, which becomes 2
				// stacks added to AcidBurn.
				decimal acid = System.Math.Ceiling(dmg.acidDamage * AcidAbsorption);//应用吸收率
				actualDamage.acidDamage = acid;
				AcidBurn += acid;
				if (invokeEvent)
				{
					currentAcidDamages.Add(dmg);
				}
				Context.EventParam = acid;
				Context.InvokeEvent(Fields.Events_Monster.Monster_OnGainAcid);
				Context.EventParam = 0;
			}
			return actualDamage;
		}
		/// <summary>
		/// Each tick deals ceil(AcidBurn × rate) damage and then removes one stack. With 4 stacks
		/// at rate 1, the ticks deal 4, 3, 2 and 1 (10 in total), and after the last tick the acid
		/// is cleared. Damage numbers, the battle total and the acid-damage event happen only when
		/// the tick damage is positive.
		/// </summary>
		public void TryActivateAcid()
		{
			if (AcidBurn > 0)
			{
				var DamageAbsorption_Acid = Context.GetValue(Fields.F_Monster.Monster_AcidDamageAbsorption, FieldComponents.All).AsNumber();//酸化吸收率
				decimal acid = System.Math.Ceiling(AcidBurn * DamageAbsorption_Acid);//应用吸收率
				HP -= acid;
				AcidBurn--;
				// The value is clamped at zero and the acid bookkeeping is cleared once the stacks
				// are used up.
				if (AcidBurn <= 0)
				{
					AcidBurn = 0;
					OnAcidCleared();
				}
				if (acid > 0)
				{
					UIManager.ShowDamageNumber(this, transform.position, acid, DamageNumberType.Acid);
					Main.Game.Data.BattleData.TotalAcidDamage += acid;
					Context.EventParam = acid;
					Context.InvokeEvent(Events_Monster.Monster_OnTakeAcidDamage);
					Context.EventParam = 0;
				}
			}
		}
		/// <summary>
		/// Adds the regain value without going past the maximum: 95 of 100 with a regain of 10
		/// gives 100. HP is written back even when nothing changed, which goes through the master
		/// when HP is shared.
		/// </summary>
		public void TryRegainHP()
		{
			var hp = HP;
			var hp_max = HP_Max;
			if (hp < hp_max)
			{
				decimal HP_Regain = Context.GetValue(Fields.F_Monster.Monster_HP_Regain, FieldComponents.All).AsNumber();
				hp += HP_Regain;
				if (hp > hp_max)
				{
					hp = hp_max;
				}
			}
			HP = hp;
		}
		private void OnAcidCleared()
		{
			currentAcidDamages.Clear();
		}
		/// <summary>
		/// Only the first call has an effect. A suicide kill does not credit the damage sources of
		/// this frame. Despawn is scheduled one second later, or at the current battle time if
		/// despawnImmediately is set.
		/// </summary>
		public void Kill(bool despawnImmediately = false, bool suicide = false)
		{
			if (Alive)
			{
				Alive = false;
				if (!suicide)
				{
					foreach (var item in currentDamages)
					{
						item.source.OnKill(this);
					}
				}
				OnDie();
				DespawnTime = Main.Game.Battle.Time + (despawnImmediately ? 0f : despawnDelay);
			}
		}
		/// <summary>
		/// Ticks acid from the per-second battle event, but only in a mode above 0 and only while
		/// the unit is alive and still on its path.
		/// </summary>
		public void TryActivateAcid_OnSecond()
		{
			if (Alive && PathPos.IsDone == false)
			{
				if (AcidActivateMode > 0)
				{
					TryActivateAcid();
				}
			}
		}
		/// <summary>
		/// If a status setting with this name exists, every other living monster that carries such
		/// a status receives this monster's last actual damage, with events off so that it neither
		/// triggers events nor gives kill credit. The receivers' own absorption rates are applied
		/// on top.
		/// </summary>
		public void RaiseChainDamage(string stateSettingName_ToRaise)
		{
			if (SettingCenter.GetSetting<StatusSetting>(stateSettingName_ToRaise) != null)
			{
				foreach (var monster in Main.Game.Battle.Monsters_Living)
				{
					if (monster.Component != this)
					{
						bool Exist = monster.Component.StatusStorage.Statuses.Any(s => s.Setting.SettingName == stateSettingName_ToRaise);
						if (Exist)
						{
							monster.Component.RecieveDamage(actualDamage, false);
						}
					}
				}
			}
		}
		/// <summary>
		/// Clears the set and then adds each other living monster whose tile, taken relative to
		/// this monster's tile with no rotation, is in the range table.
		/// </summary>
		private void FindMonstersInRange(Game game, HashSet<Monster> targetsInRangeHashSet, RangeTable rangeTable)
		{
			targetsInRangeHashSet.Clear();
			foreach (var item in game.Battle.Monsters_Living)
			{
				Monster monster = item.Component;
				if (monster && monster != this)
				{
					Vector2Int translateCoord = TileGroup.WorldToLocalCoord(Coord, Rotation4.Identity, monster.Coord);
					if (rangeTable.Contains(translateCoord))
					{
						targetsInRangeHashSet.Add(monster);
					}
				}
			}
		}

		private UnityPoolItem poolItem;
		public UPRef<Monster> UPRef { get; private set; }
		/// <summary>
		/// Runs on every reuse. The field context and status storage built in Awake are cleared
		/// instead of being rebuilt.
		/// </summary>
		void IPoolCallback.OnSpawn()
		{
			UPRef = poolItem.PooledRef.GetComponent<Monster>();
			//运行时区域
			Context.Clear();
			Time = 0f;
			DespawnTime = -1f;
			Alive = true;
			//初始化属性
			if (!HP_UseMaster)
			{
				decimal MaXHP = Context.GetValue(F_Monster.Monster_MaxHP, FieldComponents.All, true).AsNumber();
				// The configured maximum is floored before listeners see it: 150.7 becomes 150.
				// Listeners of PreSetMaXHP can then change it through EventParam, and HP starts
				// full at the result.
				MaXHP = System.Math.Floor(MaXHP);
				Context.EventParam = MaXHP;
				Context.InvokeEvent(Events_Monster.Monster_PreSetMaXHP);
				HP_Max = Context.EventParam;
				Context.EventParam = 0;
				HP = HP_Max;
			}
			AcidBurn = 0;
			StatusStorage.Clear();
			currentDamages.Clear();
			currentAcidDamages.Clear();
			OnSpawn();
		}
		private void OnSpawn()
		{
			// Undoes what death and earlier lives changed: normal animation speed, the panel that
			// OnDie_Graphic hid, the first image page, and head-bar visibility taken from the
			// setting.
			GraphicTimeScale = 1;
			uiPanel.gameObject.SetActive(true);
			SwitchImage(0);
			{
				UI_Label_HP.visible = Setting.HeadHPBar_visible;
			}
		}
		void IPoolCallback.OnDespawn() => OnDespawn();
		/// <summary>
		/// Child pool items, such as effects parented by Monster_SpawnEffect, are returned to their
		/// own pools so they do not stay on this object. GetComponentsInChildren also returns the
		/// root, so the root is skipped.
		/// </summary>
		private void OnDespawn()
		{
			UI_Label_HP.visible = false;
			var unityPools = GetComponentsInChildren<UnityPoolItem>();
			foreach (UnityPoolItem child in unityPools)
			{
				if (child.gameObject != gameObject)
				{
					child.Despawn();
				}
			}
		}
		/// <summary>
		/// Runs once per instance. It caches the pool item used for despawning, looks up the move
		/// and die clips by name, and creates the head bar that Update_Graphic refreshes.
		/// </summary>
		void IPoolCallbackFull.OnCreate()
		{
			poolItem = GetComponent<UnityPoolItem>();
			OnCreate();
		}
		private void OnCreate()
		{
			// Every child of the panel's component is stored and later treated as a movie clip by
			// GraphicTimeScale.
			movieClips = Graphic.GetChildren();
			clip_move = Graphic.GetChild(S_Move).asMovieClip;
			clip_die = Graphic.GetChild(S_Die).asMovieClip;
			UI_Label_HP = UIPackage_Main.UI_Label_HP.CreateInstance();//血条
		}
		void IPoolCallbackFull.OnDestroy()
		{

		}
		/// <summary>
		/// Returns true when the coordinate is on the path and a neighbouring platform tile is not
		/// on the path.
		/// </summary>
		public bool IsCoordPathFork(Vector2Int coord)
		{
			bool IsPlatformButNotInPath(Vector2Int _coord) => Main.Game.Terrain.IsPlatform(_coord) && !Path.Contains(_coord);
			if (Path.Contains(coord))
			{
				if (IsPlatformButNotInPath(coord + Vector2Int.up))
				{
					return true;
				}
				if (IsPlatformButNotInPath(coord + Vector2Int.down))
				{
					return true;
				}
				if (IsPlatformButNotInPath(coord + Vector2Int.left))
				{
					return true;
				}
				if (IsPlatformButNotInPath(coord + Vector2Int.right))
				{
					return true;
				}
				return false;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// PathPos is read into a local, moved and assigned back. For a minion that follows its
		/// master the assignment is dropped, so it does not move along the path. A NaN position
		/// leaves the transform where it was.
		/// </summary>
		private void MoveAlongPath(float d_path)
		{
			Path.Position pos = PathPos;
			pos.Move(d_path);
			PathPos = pos;
			if (!float.IsNaN(pos.Pos.x))
			{
				transform.localPosition = pos.Pos + (Setting.PathAltitude + GlobalPathAltitude) * Vector3.up;
			}
		}
		/// <summary>
		/// Runs once per object, before any pool callback, so Context and StatusStorage exist for
		/// all later lives.
		/// </summary>
		private void Awake()
		{
			Context = new Monster.FieldContext(this);
			StatusStorage = new StatusSystem.StatusStorage(this);
		}
		/// <summary>
		/// Updates the save statistics and fires the death events. If the master is alive, the
		/// master and each of its living minions receive this minion's index. Kill sets Alive to
		/// false before calling this, so the dying minion is not notified about itself.
		/// </summary>
		private void OnDie()
		{
			Statistics.Statistics_Game currentStatisticsGame = SaveCenter.Data.PlayerData.currentStatisticsGame;
			if (currentStatisticsGame != null)
			{
				currentStatisticsGame.MonsterKillTotalCountInOneGame++;
			}
			Statistics.Statistics_PerMonster stat_monster = SaveCenter.Data.PlayerData.statistics_perMonster.GetOrNew(Setting.SettingName);
			{
				stat_monster.count_kill++;
			}
			// The per-monster entry is written back under the setting name after its kill count is
			// increased.
			SaveCenter.Data.PlayerData.statistics_perMonster[Setting.SettingName] = stat_monster;
			SaveCenter.Data.PlayerData.MonsterKillTotalCount++;
			OnDie_Graphic();
			Context.InvokeEvent(Fields.Events_Monster.Monster_OnDie);
			UIManager.Inst.InvokeInstantEvent(Fields.Events_UI.UI_OnMonsterBeingKilled);
			Monster master = Master.Component;
			{
				if (master != null && master.Alive)
				{
					master.Context.EventParam = MinionIndex;
					master.Context.InvokeEvent(Fields.Events_Monster.Monster_OnMinionDie);
					master.Context.EventParam = 0;
					foreach (UPRef<Monster> item in master.MinionList)
					{
						Monster minion = item.Component;
						if (minion != null && minion.Alive)
						{
							minion.Context.EventParam = MinionIndex;
							minion.Context.InvokeEvent(Fields.Events_Monster.Monster_OnSiblingMinionDie);
							minion.Context.EventParam = 0;
						}
					}
				}
			}
		}
		private void OnDie_Graphic()
		{
			UI_Label_HP.visible = false;
			uiPanel.gameObject.SetActive(false);
		}

		/// <summary>
		/// Fires Monster_OnCreate. In unlocker levels that are not yet passed, HP starts reduced by
		/// the last progress: with a maximum of 1000 and progress 0.4 the unit enters with 600. It
		/// then records the entry HP and marks this monster type as met.
		/// </summary>
		public virtual void OnEnterBattle()
		{
			Context.InvokeEvent(Fields.Events_Monster.Monster_OnCreate);
			//原始关卡
			if (Main.Game.Data.LevelSetting.Category == LevelSetting.Categorys.UnLocker)
			{
				if (StatisticsManager.Get_StatisticsPerDifficulty(Main.Game.DifficultyLevel, out var Stat_PerDifficulty))
				{
					if (Stat_PerDifficulty.passUnlockLevel == false)
					{
						HP = HP_Max * (1 - Stat_PerDifficulty.unlockProgress_Last);//当前血量为总血量*（1-重复进度）
					}
					Stat_PerDifficulty.testHP_Enter = HP;
					StatisticsManager.Set_StatisticsPerDifficulty(Main.Game.DifficultyLevel, Stat_PerDifficulty);
				}
			}
			//设置遇见
			StatisticsManager.Set_Monster_hasMet(Setting.SettingName, true);
		}
		/// <summary>
		/// The progress saved is the share of HP removed: ending at 300 of 1000 stores 0.7.
		/// Update_CheckDespawn calls this just before the unit returns to the pool.
		/// </summary>
		public virtual void OnExitBattle()
		{
			if (Main.Game.Data.LevelSetting.Category == LevelSetting.Categorys.UnLocker)
			{
				if (StatisticsManager.Get_StatisticsPerDifficulty(Main.Game.DifficultyLevel, out var Stat_PerDifficulty))
				{
					if (Stat_PerDifficulty.passUnlockLevel == false)
					{
						Stat_PerDifficulty.unlockProgress_Current = 1 - HP_Proportion;//当前进度是1-HP比例
					}
					Stat_PerDifficulty.testHP_Exit = HP;
					StatisticsManager.Set_StatisticsPerDifficulty(Main.Game.DifficultyLevel, Stat_PerDifficulty);
				}
			}
		}
		public virtual void OnBeingHit(BuildingSystem.Building_Turret attacker)
		{
			Context.InvokeEvent(Fields.Events_Monster.Monster_OnBeingHit);
		}
		/// <summary>
		/// Clears the cached field values so that Speed and the other stats are recomputed. It also
		/// empties this frame's kill-credit list and advances statuses and Time by the battle
		/// delta.
		/// </summary>
		public void OnFrameStart(Game game)
		{
			Context.ClearCache_Values();
			currentDamages.Clear();
			StatusStorage.Update(game.Battle.Time_Delta);
			Time += game.Battle.Time_Delta;
		}
		/// <summary>
		/// A minion that follows its master's position gets its tile-pass effects here, when the
		/// master crosses a path node. It copies the master's IsTurning only for the duration of
		/// the event.
		/// </summary>
		public void OnMasterPassCenter()
		{
			if (Position_UseMaster)
			{
				if (AcidActivateMode == 0)
				{
					TryActivateAcid();
				}
				TryRegainHP();
				IsTurning = Master.Component.IsTurning;
				Context.InvokeEvent(Fields.Events_Monster.Monster_OnPassTile);
				IsTurning = false;
			}
		}
		/// <summary>
		/// Dead units and units that reached the end of the path do not move. A following minion
		/// takes the master's position plus the offset's horizontal part, and the offset's height
		/// raises only the UI panel. Other units move speed × delta along the path: 2 × 0.1 gives
		/// 0.2 units.
		/// </summary>
		public void Update_Move(Game game)
		{
			if (Alive)
			{
				//防止尸体在路径上拖拉
				if (PathPos.IsDone == true)
				{
					return;
				}

				//赋予主从关系
				if (Position_UseMaster)
				{
					Vector3 master_pos = Master.Component.transform.position;
					Vector3 offset = MasterPositionOffset.Value;
					transform.position = master_pos + offset.SetY(0);
					{
						uiPanel.transform.localPosition = new Vector3(0, offset.y, 0);
					}
				}
				//正常移动逻辑
				else
				{
					//沿着路径移动
					float moveDistance = game.Battle.Time_Delta * Speed;
					Vector2 dir = MoveDirection;
					Vector2Int lastCoordInPath1 = PathPos.CoordOfLastNode;
					MoveAlongPath(moveDistance);//更新路径沿线位置;
					Vector2Int lastCoordInPath2 = PathPos.CoordOfLastNode;
					//路过时造成特殊效果
					if (lastCoordInPath2 != lastCoordInPath1)
					{
						if (AcidActivateMode == 0)
						{
							TryActivateAcid();
						}
						TryRegainHP();
						// The unit is turning when its direction differs from the one before the
						// move. The flag is true only while OnPassTile runs.
						IsTurning = MoveDirection != dir;
						Context.InvokeEvent(Fields.Events_Monster.Monster_OnPassTile);
						// All live minions are notified, but OnMasterPassCenter does nothing for
						// minions that walk their own path.
						foreach (UPRef<Monster> minion in MinionList)
						{
							if (minion)
							{
								minion.Component.OnMasterPassCenter();
							}
						}
						IsTurning = false;
					}
				}
			}
		}
		/// <summary>
		/// Returns true while the unit is alive. When HP has dropped to zero or below, it kills
		/// with kill credit, sets justKilled on that call only and returns false.
		/// </summary>
		public bool Update_CheckAlive(Game game, out bool justKilled)
		{
			justKilled = false;
			if (Alive)
			{
				if (HP <= 0)
				{
					Kill();
					justKilled = true;
					return false;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Reaching the end of the path marks the unit dead without Kill, so there is no death
		/// event, no statistics update and no kill credit. Despawn happens at the current time and
		/// the arrive event fires. Returns true only on that frame.
		/// </summary>
		public bool Update_CheckPathEnd(Game game)
		{
			if (Alive)
			{
				if (PathPos.IsDone)
				{
					Alive = false;
					DespawnTime = game.Battle.Time;
					Context.InvokeEvent(Fields.Events_Monster.Monster_OnArriveCore);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Once the scheduled time is reached it saves the unlock progress and despawns through the
		/// pool, which calls OnDespawn.
		/// </summary>
		public bool Update_CheckDespawn(Game game)
		{
			if (DespawnTime >= 0 && game.Battle.Time >= DespawnTime)
			{
				OnExitBattle();
				poolItem.Despawn();
				return true;
			}
			return false;
		}
		private const string S_Move = "move";
		private const string S_Die = "die";
		private FairyGUI.GObject[] movieClips;
		private FairyGUI.GMovieClip clip_move;
		private FairyGUI.GMovieClip clip_die;
		private FairyGUI.GMovieClip clip_curr;
		private UIPackage_Main.UI_Label_HP UI_Label_HP { get; set; }
		public FairyGUI.GComponent Graphic => uiPanel.ui;
		/// <summary>
		/// The getter reads the first clip, and the setter applies the value to every cached clip.
		/// </summary>
		public float GraphicTimeScale
		{
			get => movieClips[0].asMovieClip.timeScale;
			set
			{
				foreach (var movie in movieClips)
				{
					movie.asMovieClip.timeScale = value;
				}
			}
		}

		public float lookAtEaseStep = 0.2f;
		/// <summary>
		/// Eases the rotation toward a camera-facing rotation by 20% per call. It then projects one
		/// unit along MoveDirection to the screen and mirrors the graphic when that point lands to
		/// the left of the unit.
		/// </summary>
		public void Update_Graphic(Game game)
		{
			GameCamera gameCamera = game.GameCamera;
			Quaternion lookRotation = Quaternion.LookRotation(-gameCamera.transform.forward, Vector3.up);
			transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, lookAtEaseStep);//更新朝向，从摄像机正上方计算
			Vector3 currentPoint = gameCamera.WorldToScreen(transform.position);
			Vector3 offsetWorldPos = new Vector3(MoveDirection.x, 0, MoveDirection.y);
			Vector3 nextPoint = gameCamera.WorldToScreen(transform.position + offsetWorldPos);//获取下一个屏幕点
			SetFacing(nextPoint.x < currentPoint.x);//获取屏幕水平翻转左右向量并应用渲染;
			{
				UI_Label_HP.Update(this);
			}
			CheckShowingOutline(game);
			{
				ChangeLayerByDepressionAngle();
			}
		}
		void SetFacing(bool left)
		{
			// Mirroring is done by negating the x scale of the panel's parent, so the panel keeps
			// its own scale.
			uiPanel.transform.parent.localScale = new Vector3(left ? -1 : 1, 1, 1);
		}
		private void EnterState(FairyGUI.GMovieClip clip, bool looping)
		{
		}
		private void EnterState_Move()
		{
			EnterState(clip_move, true);
		}
		private void EnterState_Die()
		{
			EnterState(clip_die, false);
		}

		private void CheckShowingOutline(Game game)
		{
		}
		/// <summary>
		/// The layer is changed, with children included, only when it differs from the layer the
		/// game currently uses for monsters.
		/// </summary>
		private void ChangeLayerByDepressionAngle()
		{
			if (gameObject.layer != Main.Game.CurrentLayerForMonster)//如果不是当前应处的层级
			{
				gameObject.SetLayer(Main.Game.CurrentLayerForMonster, true);//设置对应图层
			}
		}
		/// <summary>
		/// The page index is clamped to the controller "c1": 5 with three pages gives 2, and -1
		/// gives 0. A panel without that controller ignores the call.
		/// </summary>
		private void SwitchImage(int index)
		{
			FairyGUI.Controller control = uiPanel?.ui?.GetController("c1");
			if (control != null)
			{
				control.selectedIndex = Mathf.Clamp(index, 0, control.pageCount - 1);
			}
		}

		/// <summary>
		/// Connects one monster to the data-field system. Its queries see this monster, the game
		/// context and the monster's statuses, and its actions change the monster.
		/// </summary>
		public class FieldContext : DataFieldContext
		{
			private Game game;
			private Monster monster;
			public override string Name => $"Monster: {monster.Setting.SettingName}";
			public FieldContext(Monster monster)
			{
				this.monster = monster;
				game = Main.Game;
			}
			/// <summary>
			/// After the base contexts and the game are collected, every other monster's
			/// FieldContext is removed, so a query resolves only against this monster and shared
			/// contexts.
			/// </summary>
			protected override void CollectContexts(int contextFlag, FieldContexts contexts)
			{
				base.CollectContexts(contextFlag, contexts);
				contexts.Add(game);
				// 只保留与自己相关的 FieldContext
				contexts.Remove(dataFieldContext => dataFieldContext is FieldContext && dataFieldContext != this);
			}
			protected override void GetSubContexts(FieldContexts contexts)
			{
				contexts.Add(monster.StatusStorage.Statuses);
			}
			/// <summary>
			/// Built-in keys are answered from live state. Master keys give false or 0 when there
			/// is no master. Any other key is passed to the base class.
			/// </summary>
			protected override DataValue GetData(FieldQuery fieldQuery, out bool isInterested)
			{
				isInterested = true;
				switch (fieldQuery.Setting.ResultKey)
				{
					//---内置属性---
					case "Monster_HPProportion": return monster.HP_Proportion;
					case "Monster_HP": return monster.HP;
					case "Monster_AcidLevel": return monster.AcidBurn;
					case "Monster_BattleTime": return monster.Time;
					case "Monster_MovedDistance": return monster.PathPos.DistanceFromStart;
					case "Monster_RemainingDistance": return monster.PathPos.DistanceRemain;
					case "Monster_Master_Exist": return monster.Master.Component != null;
					case "Monster_Master_HP": return monster.Master.Component?.HP ?? 0;
					case "Monster_Master_Acid": return monster.Master.Component?.AcidBurn ?? 0;
					case "Monster_Master_Speed": return monster.Master.Component?.Speed ?? 0;
					// Counts the master's living minions with a lower index. If this minion has
					// index 3 and 0, 1 and 2 are alive, the result is 3, and it drops to 2 if
					// minion 1 dies.
					case "Monster_Master_MinionCount_IndexLessThenSelf": return monster.Master.Component?.GetMinionCount(m => m.MinionIndex < monster.MinionIndex) ?? 0;
					case "Monster_MinionCount": return monster.GetMinionCount();
					case "Monster_Tile_IsEdge": return game.Terrain.IsEdge(monster.Coord);
					case "Monster_Tile_IsPathFork": return monster.IsCoordPathFork(monster.Coord);
					case "Monster_FromLastSpawner": return monster.FromLastSpawner;
					case "Monster_IsTurning": return monster.IsTurning;
					//---除此之外的属性---
					case "Monster_EventParam": return EventParam;
				}
				return base.GetData(fieldQuery, out isInterested);
			}
			/// <summary>
			/// The setting and its effectors supply this monster's field values on top of the base
			/// sources.
			/// </summary>
			protected override void CollectFieldSources(FieldSources sources)
			{
				base.CollectFieldSources(sources);
				sources.Add(monster.Setting);
				sources.Add(monster.Setting.Effectors);
			}
			protected override void CollectEventListeners(FieldEventListeners listeners)
			{
				base.CollectEventListeners(listeners);
				listeners.Add(monster.Setting.EventActions);
			}
			/// <summary>
			/// The battle's per-second event is turned into an acid tick. All other events go to
			/// the base handler.
			/// </summary>
			protected override void OnEvent(FieldEvent e, out bool isInterested)
			{
				isInterested = true;
				switch (e.Setting.Key)
				{
					//---内置字段事件---
					case "Game_Battle_OnSecond":
						monster.TryActivateAcid_OnSecond();
						break;
					default:
						base.OnEvent(e, out isInterested);
						break;
				}
			}
			/// <summary>
			/// The single decimal channel through which events get their input and return results.
			/// </summary>
			public decimal EventParam { get; set; }
			/// <summary>
			/// Runs scripted actions by key. Parameters are read by position, so each action
			/// expects its arguments in a fixed order.
			/// </summary>
			protected override void PerformAction(FieldAction fieldAction, out bool isInterested)
			{
				isInterested = true;
				IList<DataValue> parameters = fieldAction.Parameters;
				switch (fieldAction.Setting.Key)
				{
					//---内置数据行为---
					case "Monster_SetMasterPositionHeightOffset":
						{
							// Only the height of an existing offset is changed. A unit that does
							// not follow its master's position is left as it is.
							if(monster.MasterPositionOffset != null)
							{
								monster.MasterPositionOffset = monster.MasterPositionOffset.Value.SetY(parameters[0].AsFloat());
							}
						}
						break;
					case "Monster_SetHP":
						{
							monster.HP = parameters[0].AsNumber();
						}
						break;
					case "Monster_InvokeAcid":
						{
							monster.TryActivateAcid();
						}
						break;
					case "Monster_ApplyAcid":
						{
							monster.AcidBurn += parameters[0].AsNumber();
						}
						break;
					case "Monster_AddStatus":
						{
							string statusName = parameters[0].AsString();
							StatusSetting status = SettingCenter.GetSetting<StatusSetting>(statusName);
							monster.StatusStorage.Add(status, parameters[1].AsFloat(), parameters[2].AsNumber());
						}
						break;
					case "Monster_RemoveStatus":
						{
							string statusName = parameters[0].AsString();
							StatusSetting status = SettingCenter.GetSetting<StatusSetting>(statusName);
							monster.StatusStorage.Remove(status);
						}
						break;
					case "Monster_Suicide":
						{
							monster.Kill(false, true);
						}
						break;
					case "Monster_Move":
						{
							monster.MoveAlongPath(parameters[0].AsFloat());
						}
						break;
					// Spawns two minions on this tile with this monster as their master, moves
					// each along the path by its own offset, and then removes this monster as a
					// suicide, so no kill credit is given.
					case "Monster_SpawnMonster_Split":
						{
							string monsterName = parameters[0].AsString();
							MonsterSetting setting = SettingCenter.GetSetting<MonsterSetting>(monsterName);
							if (setting != null)
							{
								var spawnParam = new SpawnParam() { masterRef = monster.UPRef };
								{
									float offset1 = parameters[1].AsFloat();
									// 生成带路径偏移的怪物
									var monster1 = game.Battle.SpawnMonster(setting, monster.Coord, spawnParam);
									monster1.Component.MoveAlongPath(offset1);
									float offset2 = parameters[2].AsFloat();
									// 生成带路径偏移的怪物
									var monster2 = game.Battle.SpawnMonster(setting, monster.Coord, spawnParam);
									monster2.Component.MoveAlongPath(offset2);
									monster.Kill(false, true);
								}
							}
						}
						break;
					// The body spawns at the path's start tile. It shares HP when the second
					// parameter is above zero and, without an offset, walks its own path.
					case "Monster_SpawnMonster_Body":
						{
							string monsterName = parameters[0].AsString();
							MonsterSetting setting = SettingCenter.GetSetting<MonsterSetting>(monsterName);
							bool useMasterHP = parameters[1].AsNumber() > 0;
							if (setting != null)
							{
								var spawnParam = new SpawnParam()
								{
									masterRef = monster.UPRef,
									useMasterHP = useMasterHP,
								};
								game.Battle.SpawnMonster(setting, monster.Path.StartCoord, spawnParam);
							}
						}
						break;
					case "Monster_SpawnMonster_Body_2":
						{
							string monsterName = parameters[0].AsString();
							MonsterSetting setting = SettingCenter.GetSetting<MonsterSetting>(monsterName);
							// The parameters are read as x, z, y, and the resulting offset makes
							// the body follow this monster's position.
							float x = parameters[1].AsFloat();
							float z = parameters[2].AsFloat();
							float y = parameters[3].AsFloat();
							if (setting != null)
							{
								var spawnParam = new SpawnParam()
								{
									masterRef = monster.UPRef,
									masterPosOffset = new Vector3(x, y, z),
								};
								game.Battle.SpawnMonster(setting, monster.Path.StartCoord, spawnParam);
							}
						}
						break;
					// One minion spawns on this tile and is moved ahead or back along the path by
					// the given offset.
					case "Monster_SpawnMonster_Minion":
						{
							string monsterName = parameters[0].AsString();
							MonsterSetting setting = SettingCenter.GetSetting<MonsterSetting>(monsterName);
							if (setting != null)
							{
								var spawnParam = new SpawnParam() { masterRef = monster.UPRef };
								float offset = parameters[1].AsFloat();
								// 生成带路径偏移的怪物
								var item = game.Battle.SpawnMonster(setting, monster.Coord, spawnParam);
								item.Component.MoveAlongPath(offset);
							}
						}
						break;
					case "Monster_ApplyStatusToNearbyTurrets":
						{
							int range = parameters[0].AsInt();
							string statusName = parameters[1].AsString();
							StatusSetting status = SettingCenter.GetSetting<StatusSetting>(statusName);
							float time = parameters[2].AsFloat();
							decimal level = parameters[3].AsNumber();
							// Every turret within the tile range gets the status, with this
							// monster recorded as its source.
							IEnumerable<BuildingSystem.Building_Turret> turrets = game.Terrain.Data.GetTurretsInRange(monster.Coord, range);
							foreach (var turret in turrets)
							{
								turret.StatusStorage.Add(status, time, level, monster);
							}
						}
						break;
					// Every other living monster on the same tile is killed as a suicide, and the
					// merge event fires once for each one absorbed.
					case "Monster_TryMergeOtherMonster":
						{
							foreach (UPRef<Monster> item in game.Battle.Monsters_Living)
							{
								Monster mons = item.Component;
								if (mons != monster)
								{
									if (mons.Coord == monster.Coord)
									{
										mons.Kill(false, true);
										this.InvokeEvent(Events_Monster.Monster_OnMergeOtherMonster);
									}
								}
							}
						}
						break;
					case "Monster_SetEventParam":
						{
							EventParam = parameters[0].AsNumber();
						}
						break;
					case "Monster_RaiseChainDamage":
						{
							string statusName = parameters[0].AsString();
							monster.RaiseChainDamage(statusName);
						}
						break;
					case "Monster_KillAllMinions":
						{
							foreach (var item in monster.MinionList)
							{
								Monster mons = item.Component;
								if (mons != null && mons.Alive)
								{
									mons.Kill(false, true);
								}
							}
						}
						break;
					case "Monster_KillMinion_ByIndex":
						{
							int index = parameters[0].AsInt();
							// The index refers to the MinionIndex given at spawn, which equals the
							// position in MinionList.
							UPRef<Monster> UPmons = monster.MinionList.TryGet(index);
							Monster mons = UPmons.Component;
							if (mons != null && mons.Alive)
							{
								mons.Kill(false, true);
							}
						}
						break;
					case "Monster_SwitchImage":
						{
							monster.SwitchImage(parameters[0].AsInt());
						}
						break;
					case "Monster_SpawnEffect":
						{
							// Uses the hit effect of the first VFX setting of the named turret
							// effect. The effect is placed at a random body point or at the
							// centre, optionally parented to this monster, turned toward the
							// camera, and despawned by the timer after keepSeconds.
							string turretGeneralVFXSetting = parameters[0].AsString();
							TurretGeneralVFXSetting effectSetting = SettingCenter.GetSetting<TurretGeneralVFXSetting>(turretGeneralVFXSetting);
							float keepSeconds = parameters[1].AsFloat();
							BuildingVFXSetting VFXSetting = effectSetting?.VFXSettings.FirstOrDefault();
							if (VFXSetting != null)
							{
								bool Is_HitEffect_SpawnPoint_IsRandom = VFXSetting?.Is_HitEffect_SpawnPoint_IsRandom ?? true;
								bool Is_HitEffect_SetMonsterAsParent = VFXSetting?.Is_HitEffect_SetMonsterAsParent ?? true;
								UPRef unit = PoolManager.Spawn(VFXSetting.Hit_Effect, a =>
								{
									Vector3 spawn_vect = Is_HitEffect_SpawnPoint_IsRandom ? monster.HitPos : monster.transform.position;//判断粒子要不要生成在身体
									if (Is_HitEffect_SetMonsterAsParent)//如果子弹粒子设成怪物的子物体
									{
										GameObject trg = a.gameObject;
										trg.transform.SetParent(monster.transform);
										trg.transform.position = spawn_vect;
									}
									else//如果子弹粒子不是设成怪物的子物体
									{
										a.gameObject.transform.position = spawn_vect;
									}
									//canvas和gmovie都要根据摄像机方向即时刷新，否则特效就是假的
									Quaternion lookRotation = Quaternion.LookRotation(-Main.Game.GameCamera.transform.forward, Vector3.up);//根据最新偏离角度来更新自身朝向
									a.gameObject.transform.rotation = lookRotation;
								});
								SingletonBehaviour<TimedObjectsManager>.Inst.TimedDespawn(unit, keepSeconds);
							}
						}
						break;
					case "Monster_ApplyStatusToMonstersInRange":
						{
							int range = parameters[0].AsInt();
							string statusName = parameters[1].AsString();
							StatusSetting status = SettingCenter.GetSetting<StatusSetting>(statusName);
							float time = parameters[2].AsFloat();
							decimal level = parameters[3].AsNumber();
							// Uses a circular range table of the given radius. The pooled buffer
							// set is returned when the using block ends.
							RangeTable rangeTable = RangeTableData.GetRangeSet(DataSystem.Building_TurretSetting.RangeTypes.Circle, range, -1);
							using (BufferSet<Monster> targetsInRange = BufferSet<Monster>.Spawn())
							{
								monster.FindMonstersInRange(game, targetsInRange, rangeTable);
								foreach (Monster item in targetsInRange)
								{
									item.StatusStorage.Add(status, time, level, monster);
								}
							}
						}
						break;
					default:
						base.PerformAction(fieldAction, out isInterested);
						break;
				}
			}
		}
		/// <summary>
		/// A default value means no master, own HP, no position offset and not from the last
		/// spawner.
		/// </summary>
		public struct SpawnParam
		{
			public UPRef<Monster> masterRef;
			public bool useMasterHP;
			public Vector3? masterPosOffset;
			public bool fromLastSpawner;
		}
	}
}
