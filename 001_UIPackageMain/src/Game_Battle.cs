/*
 * Runs one tower-defence battle as a fixed-step simulation driven by Update, and keeps its
 * statistics in the nested SaveData. Start clears state, picks the loot and notifies buildings.
 * Each Update then advances battle time, fires tick events and runs the steps in a fixed order:
 * merge new spawns, check for level end, spawn, move, attack, move and resolve projectiles, sort
 * monsters into living, dead and gone, refresh graphics and damage ranks. Monsters pass through
 * monsters_newSpawned into monsters, and the death check rebuilds monsters_living and
 * monsters_died from that set every frame. End despawns everything and restores normal time scale.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using BuildingSystem;
using TerrainSystem;
using DataSystem;
using Utility.DataSystem;
using Utility.PoolSystem;
using PoolSystem = Utility.PoolSystem;
using Utility.Random;
using MonsterSystem;
using CombatSystem;
using Newtonsoft.Json;
using Utility;
using Fields;

public class Game_Battle
{
    public SystemRandom Rnd => SystemRandom.Inst;

    /// <summary>
    /// 游戏中枢对象
    /// </summary>
    public Game Game => Main.Game;

    /// <summary>
    /// 地形对象
    /// </summary>
    public TerrainObject Terrain => Game.Terrain;

    /// <summary>
    /// 存档数据
    /// </summary>
    public SaveData RecordData => Game.Data.BattleData;

    /// <summary>
    /// 正在战斗中
    /// </summary>
    public bool InBattle
    {
        get;
        private set;
    }

    /// <summary>
    /// 每帧时间
    /// </summary>
    public float Time_Delta => UnityEngine.Time.timeScale / 60f;

    /// <summary>
    /// 当关卡开始经过的时间
    /// </summary>
    public float Time
    {
        get;
        private set;
    }

    /// <summary>
    /// 防御核心引用
    /// </summary>
    public PoolSystem.UPRef<Building> Building_Core => Terrain.Data.BuildingRefs_Core?.FirstOrDefault() ?? default;

    /// <summary>
    /// 建筑引用
    /// </summary>
    public IEnumerable<PoolSystem.UPRef<Building>> Buildings => Terrain.Data.BuildingRefs;

    /// <summary>
    /// 生成点引用
    /// </summary>
    public IEnumerable<PoolSystem.UPRef<Building>> Buildings_Spawner => Terrain.Data.BuildingRefs_Spawner;

    /// <summary>
    /// 炮台建筑引用
    /// </summary>
    public IEnumerable<PoolSystem.UPRef<Building>> Buildings_Turret => Terrain.Data.BuildingRefs_Turret;

    /// <summary>
    /// 信标引用
    /// </summary>
    public IEnumerable<PoolSystem.UPRef<Building>> Buildings_Beacon => Terrain.Data.TurretRefs_Beacon;

    /// <summary>
    /// 怪物引用
    /// </summary>
    public IEnumerable<PoolSystem.UPRef<Monster>> Monsters => monsters;

    /// <summary>
    /// 正在存活的怪物
    /// </summary>
    public IEnumerable<PoolSystem.UPRef<Monster>> Monsters_Living => monsters_living;

    /// <summary>
    /// 已经死亡的怪物
    /// </summary>
    public IEnumerable<PoolSystem.UPRef<Monster>> Monsters_died => monsters_died;

    /// <summary>
    /// 投射物实体
    /// </summary>
    public IEnumerable<PoolSystem.UPRef<Projectile>> Projectiles => projectiles;

    /// <summary>
    /// 是否获得战利品
    /// </summary>
    public bool LootObtained
    {
        get;
        private set;
    }
    /// <summary>
    /// 所有怪物
    /// </summary>
    HashSet<PoolSystem.UPRef<Monster>> monsters = new HashSet<PoolSystem.UPRef<Monster>>();
    /// <summary>
    /// 活着的怪物
    /// </summary>
    HashSet<PoolSystem.UPRef<Monster>> monsters_living = new HashSet<PoolSystem.UPRef<Monster>>();
    /// <summary>
    /// 死亡的怪物
    /// </summary>
    HashSet<PoolSystem.UPRef<Monster>> monsters_died = new HashSet<PoolSystem.UPRef<Monster>>();
    /// <summary>
    /// 失效的怪物
    /// </summary>
    HashSet<PoolSystem.UPRef<Monster>> monsters_invalid = new HashSet<PoolSystem.UPRef<Monster>>();
    /// <summary>
    /// 这一帧生产的怪物
    /// </summary>
    List<PoolSystem.UPRef<Monster>> monsters_newSpawned = new List<PoolSystem.UPRef<Monster>>();
    /// <summary>
    /// 飞行中的弹头
    /// </summary>
    List<PoolSystem.UPRef<Projectile>> projectiles = new List<PoolSystem.UPRef<Projectile>>();

    /// <summary>
    /// 是否受到过怪物伤害
    /// </summary>
    public bool Damaged
    {
        get;
        private set;
    }

    /// <summary>
    /// 下一秒的时间
    /// </summary>
    float time_next_second;

    /// <summary>
    /// 下一个十分之一秒的时间
    /// </summary>
    float time_next_oneTenthSecond;

    /// <summary>
    /// 清除关卡数据
    /// </summary>
    public void ClearData()
    {
        // Also resets the loot kill counter, but not lootItemSetting or lootDropperIndex, which
        // only Start sets.
        Time = 0;
        time_next_second = 0;
        time_next_oneTenthSecond = 0;
        monstersKilled = 0;
        monsters_newSpawned.Clear();
        monsters.Clear();
        monsters_living.Clear();
        monsters_died.Clear();
        monsters_invalid.Clear();
        projectiles.Clear();
    }

    /// <summary>
    /// 游戏开始
    /// </summary>
    public void OnGameStart()
    {
        ClearData();
        if (!Game.IsLoaded)
        {
            // A loaded game keeps its battle record so restored statistics survive; only a fresh
            // game wipes it.
            RecordData.Clear();
        }
    }

    /// <summary>
    /// 生成怪物
    /// </summary>
    /// <param name="setting"></param>
    /// <param name="coord"></param>
    /// <param name="spawnParam"></param>
    /// <returns></returns>
    public PoolSystem.UPRef<Monster> SpawnMonster(MonsterSetting setting, Vector2Int coord, Monster.SpawnParam spawnParam = new Monster.SpawnParam())
    {
        var mosnter = Monster.Spawn(this, setting, coord, spawnParam);
        // The monster is queued rather than added to monsters directly, so a spawn made while a
        // loop over monsters is running does not change that set mid-enumeration. It joins
        // monsters and monsters_living at the next OnFrameStart.
        monsters_newSpawned.Add(mosnter);
        mosnter.Component.OnEnterBattle();
        return mosnter;
    }

    /// <summary>
    /// 生成投射物
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="attacker"></param>
    /// <param name="target"></param>
    /// <param name="damage"></param>
    /// <param name="vfxSetting"></param>
    public void SpawnProjectile(GameObject prefab, Building_Turret attacker, AttackTarget target, Damage damage, BuildingVFXSetting vfxSetting)
    {
        // An invalid target spawns nothing, so no projectile is created that would have nothing to
        // hit.
        if (target.IsValid == false)
        {
            return;
        }

        var projectile = Projectile.Spawn(
            prefab: prefab,
            attacker: attacker,
            target: target,
            position: attacker.AttackSpawnPoint,
            damage: damage,
            vfxSetting: vfxSetting
            );
        projectiles.Add(projectile);
    }

    /// <summary>
    /// 怪物被击杀
    /// </summary>
    /// <param name="monsterRef"></param>
    /// <returns></returns>
    public void OnMonsterKilled(PoolSystem.UPRef<Monster> monsterRef)
    {
        // The counter is compared before it is incremented, so lootDropperIndex is zero-based.
        // With index 2, the third kill drops the loot. After that the counter is past the index,
        // so loot drops at most once per battle. An index of -1 never matches.
        if (monstersKilled == lootDropperIndex && lootItemSetting != null)
        {
            // 击杀特定怪物后产生战利品
            var equipment = new EquipmentSystem.Equipment(lootItemSetting);
            Game.Inventory.Add(equipment, true);
            Game.Data.RemoveEquipmentFromDropPool(lootItemSetting);
            LootObtained = true;
            Main.GameLog.RecordGainLoot(lootItemSetting);
        }
        monstersKilled++;
    }

    /// <summary>
    /// 战斗开始
    /// </summary>
    public void Start()
    {
        ClearData();
        RecordData.Clear();

        InBattle = true;
        Time = 0;
        foreach (var building in Buildings)
        {
            building.Component?.OnEnterBattle(Game);
        }
        Damaged = false;

        LootObtained = false;
        // Chooses this battle's loot and the kill index that drops it. OnMonsterKilled reads both.
        lootItemSetting = Game.PrepareLoot(out lootDropperIndex);

        // Assigns the property its own value so that any work done in its setter runs again at
        // battle start.
        Game.TimeScaleLevel = Game.TimeScaleLevel;

        Main.GameLog.BattleStart();
        Game.Context.InvokeEvent(Events_Game.Game_OnBattleStart);
    }

    /// <summary>
    /// 战斗结束
    /// </summary>
    public void End()
    {
        Main.GameLog.BattleEnd();
        // The end event fires before buildings leave the battle and before monsters and
        // projectiles are despawned, so listeners still see the final battle state.
        Game.Context.InvokeEvent(Events_Game.Game_OnBattleEnd);

        foreach (var building in Buildings)
        {
            building.Component?.OnExitBattle(Game);
        }
        // Monsters spawned since the last OnFrameStart are not yet in monsters, so they need their
        // own despawn pass.
        foreach (var monster in monsters_newSpawned)
        {
            monster.Component?.OnExitBattle();
            monster.Despawn();
        }
        foreach (var monster in Monsters)
        {
            monster.Component?.OnExitBattle();
            monster.Despawn();
        }
        foreach (var projectile in Projectiles)
        {
            projectile.Despawn();
        }

        InBattle = false;
        // ClearData runs after the despawns so the collections are emptied only once every entity
        // has been released.
        ClearData();

        // Restores normal speed, which Start may have changed through TimeScaleLevel.
        UnityEngine.Time.timeScale = 1;
    }

    public void Update()
    {
        if (InBattle == false)
        {
            return;
        }

        // Both timers start at 0, so the first frame with a positive delta fires both events at
        // once. Each timer advances by one interval per frame at most, so if a frame's delta
        // exceeds 0.1 (timeScale above 6) the tenth-second events fall behind battle time instead
        // of firing several times.
        Time += Time_Delta;
        if (Time > time_next_oneTenthSecond)
        {
            time_next_oneTenthSecond += 0.1f;
            Game.Context.InvokeEvent(Events_Game.Game_Battle_OnOneTenthSecond);
        }
        if (Time > time_next_second)
        {
            time_next_second++;
            Game.Context.InvokeEvent(Events_Game.Game_Battle_OnSecond);
        }
        RecordData.BattleTimeRecord = Time;

        OnFrameStart();
        // The end decision is made early in the frame but acted on only after every step has run,
        // so the frame completes before Game.EndLevel is called.
        Step_CheckLevelDone(out var end, out var success);
        Step_Building_Spawn();
        Step_Monster_Move();
        Step_Building_Attack();
        Step_Projectile_Move();
        Step_Projectile_DealDamage();
        Step_Monster_DeathCheck();
        Step_Monster_Graphic();
        Step_RefreshTurretDamage();

        if (end)
        {
            Game.EndLevel(success);
        }
    }

    /// <summary>
    /// 这一帧开始时
    /// </summary>
    void OnFrameStart()
    {
        // Moves queued spawns into the main sets before any monster updates, so monsters spawned
        // last frame take part in this frame's movement and checks.
        foreach (var monster in monsters_newSpawned)
        {
            monsters.Add(monster);
            monsters_living.Add(monster);
        }
        monsters_newSpawned.Clear();

        foreach (var monster in Monsters)
        {
            monster.Component?.OnFrameStart(Game);
        }
        foreach (var building in Buildings)
        {
            building.Component?.OnFrameStart(Game);
        }
    }

    /// <summary>
    /// 生成怪物
    /// </summary>
    void Step_Building_Spawn()
    {
        foreach (var spawnerReference in Buildings_Spawner)
        {
            (spawnerReference.Component as Building_Spawner)?.UpdateSpawn(Game);
        }
    }

    /// <summary>
    /// 怪物更新移动
    /// </summary>
    void Step_Monster_Move()
    {
        foreach (var monsterReference in Monsters_Living)
        {
            // No null check is made here. Monsters_Living was rebuilt by the previous death check
            // from references that were valid then, plus new spawns.
            monsterReference.Component.Update_Move(Game);
        }
    }

    /// <summary>
    /// 炮台攻击
    /// </summary>
    void Step_Building_Attack()
    {
        foreach (var turretReference in Buildings_Turret)
        {
            (turretReference.Component as Building_Turret)?.Update_TryAttack(Game);
        }
    }

    /// <summary>
    /// 投射物更新移动
    /// </summary>
    void Step_Projectile_Move()
    {
        foreach (var bulletReference in Projectiles)
        {
            bulletReference.Component?.Update_Move(Game);
        }
    }

    /// <summary>
    /// 投射物到达目标则造成伤害
    /// </summary>
    void Step_Projectile_DealDamage()
    {
        foreach (var bulletReference in Projectiles)
        {
            bulletReference.Component?.Update_DealDamage(Game);
        }
        // Projectiles that despawned while dealing damage become invalid references and are pruned
        // here, after the loop, so the list is never changed during enumeration.
        projectiles.RemoveAll(upref => upref.IsValid == false);
    }

    /// <summary>
    /// 怪物死亡检查
    /// </summary>
    void Step_Monster_DeathCheck()
    {
        // The living and died sets are rebuilt from scratch each frame from monsters. Each valid
        // monster ends up in exactly one of monsters_living or monsters_died, or in
        // monsters_invalid and is dropped.
        monsters_living.Clear();
        monsters_died.Clear();
        monsters_invalid.Clear();

        foreach (var monsterReference in Monsters)
        {
            if (monsterReference.IsValid == false)
            {
                monsters_invalid.Add(monsterReference);       // 已经失效
                continue;
            }
            var monster = monsterReference.Component;
            if (monster.Alive == true)
            {
                // A monster that fails the alive check goes to monsters_died this frame.
                // isKillingMove separately decides whether the death counts as a kill for loot.
                if (monster.Update_CheckAlive(Game, out var isKillingMove))
                {
                    monsters_living.Add(monsterReference);
                }
                else
                {
                    monsters_died.Add(monsterReference);       // 刚刚死亡
                }
                if (isKillingMove == true)
                {
                    OnMonsterKilled(monsterReference);
                }
            }
            else
            {
                // An already dead monster stays in monsters, listed as died, until its despawn
                // check reports it finished. It is then removed from monsters.
                if (monster.Update_CheckDespawn(Game))
                {
                    monsters_invalid.Add(monsterReference);       // 已经失效
                }
                else
                {
                    monsters_died.Add(monsterReference);
                }
            }
        }

        foreach (var reference in monsters_invalid)
        {
            monsters.Remove(reference);
        }
        monsters_invalid.Clear();
    }

    /// <summary>
    /// 怪物更新动画
    /// </summary>
    void Step_Monster_Graphic()
    {
        foreach (var monsterReference in Monsters)
        {
            monsterReference.Component?.Update_Graphic(Game);
        }
    }

    /// <summary>
    /// 战斗关卡完成检查
    /// </summary>
    void Step_CheckLevelDone(out bool levelEnd, out bool levelSuccess)
    {
        levelSuccess = false;
        levelEnd = false;
        // Success needs no living monsters, no queued spawns and every spawner reporting done. If
        // any spawner is still active, the level continues with no end decision.
        if (monsters_living.Count == 0 && monsters_newSpawned.Count == 0)
        {
            bool spawnerAllDone = true;
            foreach (var spawnerReference in Buildings_Spawner)
            {
                if ((spawnerReference.Component as Building_Spawner).SpawnIsDone == false)
                {
                    spawnerAllDone = false;
                    break;
                }
            }
            if (spawnerAllDone == true)
            {
                levelSuccess = true;
                levelEnd = true;
                return;
            }
        }
        else
        {
            bool reachEnd = false;
            // Only the first living monster found at its path end is handled each frame, because
            // of the break. With shields left, one shield is spent and the level goes on. With
            // none, the core takes that monster's damage and the level ends in failure.
            foreach (var monsterReference in Monsters_Living)
            {
                if (monsterReference.Component.Update_CheckPathEnd(Game))
                {
                    if (Game.Data.ShieldCount > 0)
                    {
                        Game.Data.ShieldCount--;
                    }
                    else
                    {
                        Game.RecieveDamage(monsterReference.Component.Damage);
                        reachEnd = true;
                        Main.GameLog.RecordTakeDamage(monsterReference.Component.Damage, monsterReference.Component);
                    }
                    break;
                }
            }
            if (reachEnd == true)
            {
                Damaged = true;
                levelSuccess = false;
                levelEnd = true;
            }
        }
    }

    /// <summary>
    /// 更新炮台伤害排行
    /// </summary>
    void Step_RefreshTurretDamage()
    {
        RecordData.UpdateTurretDamageRank();
    }

    /// <summary>
    /// Battle statistics meant for saving. The live turret references in TurretDamageRankList are
    /// not serialized. Instead they are stored as grid coordinates in TurretDamageRankList_Record
    /// and resolved back after loading.
    /// </summary>
    public class SaveData
    {
        public float BattleTimeRecord { get; set; }
        [JsonIgnore]
        public List<(PoolSystem.UPRef<Building>, decimal total)> TurretDamageRankList { get; private set; } = new List<(PoolSystem.UPRef<Building>, decimal)>();

        public decimal TotalAcidDamage { get; set; } = 0;
        public decimal TotalDamage { get; set; } = 0;
        public List<(Vector2Int coord, decimal total)> TurretDamageRankList_Record = new List<(Vector2Int, decimal)>();

        public void Clear()
        {
            BattleTimeRecord = 0;
            TotalAcidDamage = decimal.Zero;
            TotalDamage = decimal.Zero;
            TurretDamageRankList.Clear();
        }

        [OnSerializing]
        void OnSerializingMethod(StreamingContext context)
        {
            // Runs just before serialization and converts each live turret reference to its
            // coordinate. Entries whose component is no longer a Building_Turret are dropped.
            TurretDamageRankList_Record.Clear();
            foreach (var pair in TurretDamageRankList)
            {
                var turret = pair.Item1.Component as BuildingSystem.Building_Turret;
                if (turret != null)
                {
                    TurretDamageRankList_Record.Add((turret.Coord, pair.total));
                }
            }
        }

        /// <summary>
        /// Must run once the terrain's buildings exist, because coordinates are looked up on
        /// terrainData. Coordinates with no building there are skipped. Entries are appended, so
        /// the live list should be empty beforehand.
        /// </summary>
        public void LoadRecord(TerrainData terrainData)
        {
            foreach (var pair in TurretDamageRankList_Record)
            {
                var turret = terrainData.GetBuilding(pair.coord);
                if (turret)
                {
                    TurretDamageRankList.Add((turret, pair.total));
                }
            }
            SortTurretDamageRank();
        }

        /// <summary>
        /// Rebuilt every frame from each turret's per-battle damage sum, so TotalDamage always
        /// equals the sum of the listed entries. Entries whose setting is not a turret, and turrets
        /// with zero damage, are left out. For sums 30, 0 and 50, the list becomes [50, 30] and
        /// TotalDamage is 80.
        /// </summary>
        public void UpdateTurretDamageRank()
        {
            TurretDamageRankList.Clear();
            TotalDamage = decimal.Zero;
            foreach (var building in Main.Game.Terrain.Data.BuildingRefs_Turret)
            {
                var turret = building.Component as BuildingSystem.Building_Turret;
                if (turret != null)
                {
                    if (turret.TurretSetting.IsTurret == false)
                    {
                        continue; // 虚拟建筑
                    }
                    var sumDamage = turret.Context.GetValue(F_Turret.Turret_DamageSum_Battle).AsNumber(decimal.Zero);
                    if (sumDamage > decimal.Zero)
                    {
                        TotalDamage += sumDamage;
                        TurretDamageRankList.Add((building, sumDamage));
                    }
                }
            }
            SortTurretDamageRank();
        }

        void SortTurretDamageRank()
        {
            TurretDamageRankList.Sort((a, b) =>
            {
                // Compares b to a, so the list is ordered by total damage from highest to lowest.
                return b.Item2.CompareTo(a.Item2);
            });
        }
    }

    #region -- 战利品 --
    /// <summary>
    /// 当前战斗奖励的战利品
    /// </summary>
    DataSystem.EquipmentSetting lootItemSetting = null;

    /// <summary>
    /// 掉落装备的怪物的索引
    /// </summary>
    int lootDropperIndex = -1;
    int monstersKilled = 0;

    #endregion
}
