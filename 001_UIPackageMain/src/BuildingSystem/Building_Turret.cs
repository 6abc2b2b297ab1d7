/*
 * Runs a turret building through a battle: it finds living monsters inside its range table or
 * inside the range of beacons it covers, picks targets, queues volleys of timed sub-attacks, and
 * turns each sub-attack into a projectile or an immediate hit with optional splash. Each battle
 * tick should call Update_TryAttack, which checks the cooldown, then runs TryAttack
 * (FindMonstersInRange, then UpdateTargets, then one queued Attack per target), then aims the
 * model and fires due sub-attacks. Damage, range, targeting and slot counts are all read through
 * the nested FieldContext, whose target field is set only while a damage value or a hit, kill or
 * damage event is being worked out. Equipment and statuses are hooked into the same flow: each
 * attack, hit, damage and kill is passed to every equipped item, and a matching turret event is
 * raised on the context.
 */
using System.Linq;
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TerrainSystem;
using DataSystem;
using Fields;
using Utility;
using Utility.DataSystem;
using Utility.Math;
using Utility.PoolSystem;
using Utility.Random;
using Utility.Serializable;
using Utility.TaskSystem;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace BuildingSystem
{
    /// <summary>
    /// A turret building that is its own data-field context owner. Context is created in Awake, and
    /// nearly every gameplay number below is read through it, so no member that reads fields may
    /// run before Awake.
    /// </summary>
    public class Building_Turret : Building, IDataFieldContextOwner
    {
        /// <summary>
        /// Answers turret-specific data-field queries and performs turret actions. Any key that is
        /// not matched here is handed to the base class, which then sets isInterested itself.
        /// </summary>
        public class FieldContext : DataFieldContext
        {
            Game game;
            Building_Turret turret;
            /// <summary>
            /// The monster that the current query concerns. GetDamage, OnHit, OnKill and
            /// OnDealDamage set it and then reset it to null, so target-dependent keys return 0 or
            /// false outside those windows.
            /// </summary>
            public MonsterSystem.Monster target;

            public FieldContext(Building_Turret turret)
            {
                game = Main.Game;
                this.turret = turret;
            }

            /// <summary>
            /// When this is on, cached values last only one frame, because Building_Turret.Update
            /// calls ClearCache_Values at the start of each frame.
            /// </summary>
            public override bool EnableValueCaching
            {
                get { return turret.Setting.TurretSetting.EnableCache; }
            }

            public override string Name
            {
                get { return $"Turret: {turret.Setting.SettingName}"; }
            }

            /// <summary>
            /// Adds the game and the current target as contexts. The target is null between events,
            /// so target-based lookups only resolve during damage or event handling.
            /// </summary>
            protected override void CollectContexts(int contextFlag, FieldContexts contexts)
            {
                base.CollectContexts(contextFlag, contexts);
                contexts.Add(game, true);
                contexts.Add(target, true);
            }

            /// <summary>
            /// Equipments and statuses act as sub-contexts, so their fields can take part in this
            /// turret's values. StatusStorage is null until OnSpawn or LoadData sets it, which is
            /// why the null-conditional access is used.
            /// </summary>
            protected override void GetSubContexts(FieldContexts contexts)
            {
                contexts.Add(turret?.equipments, true);
                contexts.Add(turret?.StatusStorage?.Statuses, true);
            }

            /// <summary>
            /// isInterested is set to true first, so every matched key reports interest, even when
            /// it returns 0 or false.
            /// </summary>
            protected override DataValue GetData(FieldQuery fieldQuery, out bool isInterested)
            {
                var parameters = fieldQuery.Parameters;
                isInterested = true;
                switch (fieldQuery.Setting.ResultKey)
                {
                    case "Turret_TargetsCountInRange":
                        return turret.TargetsCountInRange;
                    case "Turret_SurroundingPassageCount_1":
                        return turret.GetSurroundingPassageCount(1);
                    case "Turret_SurroundingPassageCount_2":
                        return turret.GetSurroundingPassageCount(2);
                    case "Turret_SurroundingTurretCount_1":
                        return turret.GetSurroundingTurretCount(1);
                    case "Turret_SurroundingTurretCount_2":
                        return turret.GetSurroundingTurretCount(2);
                    case "Turret_TargetRange":
                        return turret.GetTargetRange(target);
                    case "Turret_EquipmentCount":
                        return turret.Equipments.Count;
                    case "Turret_IsBaseTurret":
                        return turret.Setting.TurretSetting.TurretType == Building_TurretSetting.TurretTypes.BaseTurret;
                    case "Turret_IsSyntheticTurret":
                        return turret.Setting.TurretSetting.TurretType == Building_TurretSetting.TurretTypes.SynthesisTurret;
                    // True only during a battle, and only when the first entry of the damage rank
                    // list refers to this turret.
                    case "Turret_IsDPSRankOne":
                        return game.Battle.InBattle && turret == game.Data.BattleData.TurretDamageRankList?.FirstOrDefault().Item1.Component;
                    case "Turret_HasUpgrade":
                        return turret.HasUpgrade;
                    case "Turret_IsCooling":
                        return turret.IsCooling;
                    // Returns 1, -1 or 0 as worked out by GetTargetLocationAgainstMoveDirState,
                    // and 0 when there is no target.
                    case "Turret_Target_TargetLocationAgainstTargetMoveDir":
                        return turret.GetTargetLocationAgainstMoveDirState(target);
                    case "Turret_Target_BuildingOrientationAgainstTargetMoveDir":
                        return turret.GetOrientationAgainstTargetMoveDirState(target);
                    case "Turret_Target_HitCount":
                        // Gives the number of hits this turret has landed on the current target in
                        // this battle. A monster it has not yet hit, or a null target, gives 0.
                        if (target != null)
                        {
                            return turret.PerTargetDataDict.TryGetValue(target.UPRef, out var perTargetData)
                                ? perTargetData.hitCount
                                : 0;
                        }
                        return 0;
                    // Because target is set only inside GetDamage and the hit, kill and damage
                    // handlers, this reads true exactly while one of those is running.
                    case "Turret_IsCalculatingDamage":
                        return target != null;
                    case "Turret_HasStatus":
                        {
                            // parameters[0] holds a status setting name. If no setting has that
                            // name, the result is false rather than a lookup on null.
                            var setting = SettingCenter.GetSetting<StatusSetting>(parameters[0].AsString());
                            if (setting != null)
                                return turret.StatusStorage.Contains(setting);
                            else
                                return false;
                        }
                }
                return base.GetData(fieldQuery, out isInterested);
            }

            /// <summary>
            /// DS_Battle is offered as a source so that the per-battle counters written in
            /// OnAttack, OnKill and OnDealDamage can be read as fields.
            /// </summary>
            protected override void CollectFieldSources(FieldSources sources)
            {
                base.CollectFieldSources(sources);
                sources.Add(turret.TurretSetting);
                sources.Add(turret.Effectors);
                sources.Add(turret.DS_Battle);
            }

            /// <summary>
            /// Clamps the attack interval from below by its minimum field. For example, an interval
            /// of 0.2 with a minimum of 0.5 returns 0.5, while an interval of 0.8 with the same
            /// minimum returns 0.8.
            /// </summary>
            public DataValue GetAttackInterval()
            {
                var res = DataFieldContextEX_Field.GetValue(this, F_Turret.AttackInterval);
                var min = DataFieldContextEX_Field.GetValue(this, F_Turret.AttackInterval_Min);
                return res < min ? min : res;
            }

            protected override void CollectEventListeners(FieldEventListeners listeners)
            {
                base.CollectEventListeners(listeners);
                listeners.Add(turret.TurretSetting.EventActions);
            }

            protected override void PerformAction(FieldAction fieldAction, out bool isInterested)
            {
                isInterested = true;
                var parameters = fieldAction.Parameters;
                switch (fieldAction.Setting.Key)
                {
                    case "Turret_Upgrade":
                        game.Construction.TryUpgradeBuilding(turret.UPRef);
                        break;
                    case "Turret_ResetAttackInterval":
                        // Sets when the next volley may start to the current battle time plus the
                        // parameter. For example, at time 10 with parameter 0, Update_TryAttack
                        // may attack again on its next call.
                        turret.t_coolingDone = game.Battle.Time + parameters[0].AsFloat();
                        break;
                    case "Turret_AddStatus":
                        {
                            var setting = SettingCenter.GetSetting<StatusSetting>(parameters[0].AsString());
                            var durationTime = parameters[1].AsFloat();
                            var abilityPower = parameters[2].AsNumber();
                            turret.StatusStorage.Add(setting, durationTime, abilityPower, turret);
                        }
                        break;
                    case "Turret_RemoveStatus":
                        {
                            var setting = SettingCenter.GetSetting<StatusSetting>(parameters[0].AsString());
                            turret.StatusStorage.Remove(setting);
                        }
                        break;
                    // Uses a plain circle of the given radius around the turret, not the turret's
                    // own range table, and it does not check beacons. The aerial and ground
                    // targeting flags still filter which monsters are found.
                    case "Turret_ApplyStatusToMonsterInRange":
                        {
                            var range = parameters[0].AsInt();
                            var setting = SettingCenter.GetSetting<StatusSetting>(parameters[1].AsString());
                            var durationTime = parameters[2].AsFloat();
                            var abilityPower = parameters[3].AsNumber();

                            var rangeTable = RangeTableData.GetRangeSet(Building_TurretSetting.RangeTypes.Circle, range);
                            // The pooled set is disposed at the end of the using block, so it must
                            // not be kept beyond the loop.
                            using (var set = BufferSet<MonsterSystem.Monster>.Spawn()) 
                            {
                                turret.FindMonstersInRange(game, set, rangeTable);
                                foreach (var monster in set)
                                {
                                    monster.StatusStorage.Add(setting, durationTime, abilityPower, turret);
                                }
                            }
                        }
                        break;
                    case "Turret_ApplyStatusToTurretsInRange":
                        {
                            var range = parameters[0].AsInt();
                            var setting = SettingCenter.GetSetting<StatusSetting>(parameters[1].AsString());
                            var durationTime = parameters[2].AsFloat();
                            var abilityPower = parameters[3].AsNumber();

                            foreach (var building in game.Terrain.Data.GetTurretsInRange(turret.Coord, range))
                            {
                                // The source turret is skipped, so it never receives the status it
                                // spreads.
                                if (building != turret)
                                    building.StatusStorage.Add(setting, durationTime, abilityPower, turret);
                            }
                        }
                        break;
                    default:
                        base.PerformAction(fieldAction, out isInterested);
                        break;
                }
            }

            protected override void CollectActionPerformers(FieldActionPerformers performers)
            {
                base.CollectActionPerformers(performers);
            }
        }

        /// <summary>
        /// One shared random source, used for crit rolls in GetDamage and for the Random targeting
        /// type.
        /// </summary>
        static SystemRandom Random => SystemRandom.Inst;
        Building_TurretSetting _turretSetting;

        /// <summary>
        /// Cached after the first read, so this keeps whatever Setting.TurretSetting held at that
        /// moment.
        /// </summary>
        public Building_TurretSetting TurretSetting => _turretSetting ?? (_turretSetting = Setting.TurretSetting);
        public IEnumerable<EffectorSetting> Effectors => TurretSetting.Effectors;
        public StatusSystem.StatusStorage StatusStorage { get; private set; }

        /// <summary>
        /// Appends the saved equipments to the current list, points every equipment in the list
        /// back at this turret, and replaces StatusStorage with the saved instance.
        /// </summary>
        public void LoadData(SaveData data)
        {
            equipments.AddRange(data.equipments);
            foreach (var equipment in equipments) 
            {
                equipment.Turret = this;
            }

            StatusStorage = data.statusStorage;
        }

        public Transform Root_FireTransform => GetTransform(TurretSetting.RootFireTransformPath);
        /// <summary>
        /// If there is no fire transform, this falls back to the turret's position plus the
        /// setting's offset. The offset is added in world space and does not rotate with the
        /// turret.
        /// </summary>
        public Vector3 AttackSpawnPoint => Root_FireTransform?.position ?? (transform.position + TurretSetting.AttackSpawnPoint);
        public bool LookAtTarget => TurretSetting.LookAtTarget;
        public float LookAtEaseStep => TurretSetting.LookAtEaseStep;

        /// <summary>
        /// The range is shown at all times while the turret is under construction. Otherwise it is
        /// shown only when the turret is selected or hovered and its tile is visible.
        /// </summary>
        public bool ShowRange
        {
            get
            {
                if (IsUnderConstruction)
                    return true;

                return (Selected || IsMouseHovered) && Terrain?.Data?.IsVisible(UPRef) == true;
            }
        }

        /// <summary>
        /// This is evaluated again each time it is enumerated. A beacon counts when its coordinate,
        /// turned into this turret's local frame, falls in this turret's RangeTable, and RangeTable
        /// is rebuilt from fields for each beacon checked.
        /// </summary>
        IEnumerable<UPRef<Building>> _beaconsInRange => Game.Battle.Buildings_Beacon.Where(
            upRefBeacon => upRefBeacon.IsValid && this.RangeTable.Contains(
                TerrainSystem.TileGroup.WorldToLocalCoord(Coord, Orientation, upRefBeacon.Component.Coord)));
        /// <summary>
        /// Built from field values on every access, with defaults of a Circle shape, range 0 and
        /// inner no-attack range 0. Buffs or statuses that change these fields therefore take
        /// effect at once.
        /// </summary>
        public RangeTable RangeTable
        {
            get
            {
                var attackRangeType = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackRangeType)
                    .AsEnum(Building_TurretSetting.RangeTypes.Circle);
                var attackRange = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackRange).AsInt(0);
                var cannotAttackRange = DataFieldContextEX_Field.GetValue(Context, F_Turret.CannotAttackRange).AsInt(0);

                return RangeTableData.GetRangeSet(attackRangeType, attackRange, cannotAttackRange);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Context has to exist before Start, Update or any field read, because every field
            // lookup goes through it.
            Context = new FieldContext(this);
        }
        protected override void Start()
        {
            base.Start();
        }

        public FieldContext Context { get; private set; }
        IDataFieldContext IDataFieldContextOwner.Context => Context;
        /// <summary>
        /// Compares the monster's move direction with the vector from turret to monster. For
        /// example, a turret at (0,0) and a monster at (3,0) moving along (1,0) give an angle of 0,
        /// so the result is 1 (moving away). Moving along (-1,0) gives 180, so the result is -1.
        /// Exactly 90 degrees gives 0.
        /// </summary>
        public int GetTargetLocationAgainstMoveDirState(MonsterSystem.Monster target)
        {
            if (target == null) return 0;

            var turretToMonsterVector = (Vector2)(target.Coord - Coord);
            var angle = Vector2.Angle(target.MoveDirection, turretToMonsterVector);
            if (angle < 90f)
                return 1;
            if (angle > 90f)
                return -1;
            return 0;
        }
        /// <summary>
        /// Returns 1 when the turret faces the same way the monster is moving, and -1 when the
        /// turret's orientation plus Rotation4.Backward matches that direction. Any other
        /// orientation returns 0.
        /// </summary>
        public int GetOrientationAgainstTargetMoveDirState(MonsterSystem.Monster target)
        {
            if (target == null) return 0;

            var monsterDirection = new Rotation4(target.MoveDirection);
            if (this.Orientation == monsterDirection)
                return 1;
            if (this.Orientation + Rotation4.Backward == monsterDirection)
                return -1;
            return 0;
        }

        /// <summary>
        /// Counts ground tiles in a circle of the given radius around the turret. The turret's own
        /// tile (offset zero) is skipped, so only neighbours count.
        /// </summary>
        public int GetSurroundingPassageCount(int radius)
        {
            var count = 0;
            var terrain = Terrain;
            foreach (var offset in RangeTableData.GetRangeSet(
                Building_TurretSetting.RangeTypes.Circle,
                radius))
            {
                if (offset == Vector2Int.zero) continue;
                count += terrain.IsGround(offset + Coord) ? 1 : 0;
            }
            return count;
        }

        /// <summary>
        /// Counts neighbouring tiles in a circle of the given radius whose building is a base or
        /// synthesis turret, leaving out the turret's own tile.
        /// </summary>
        public int GetSurroundingTurretCount(int radius)
        {
            var count = 0;
            var terrain = Terrain;
            foreach (var offset in RangeTableData.GetRangeSet(
                Building_TurretSetting.RangeTypes.Circle,
                radius))
            {
                if (offset == Vector2Int.zero) continue;
                var coord = offset + Coord;
                // An empty tile, or a building without turret settings, counts as Others.
                // Only base and synthesis turrets are counted.
                var turretType = terrain.Data.GetBuilding(coord).Component?.Setting?.TurretSetting?.TurretType ?? Building_TurretSetting.TurretTypes.Others;
                if (turretType == Building_TurretSetting.TurretTypes.BaseTurret || turretType == Building_TurretSetting.TurretTypes.SynthesisTurret)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Gives the range-table distance from the turret to the target, or 0 when there is no
        /// target.
        /// </summary>
        public int GetTargetRange(MonsterSystem.Monster target)
        {
            if (target == null)
                return 0;
            return RangeTableData.GetRangeDistance(target.Coord - Coord);
        }

        /// <summary>
        /// A read-only view over the equipments list, created once. Because it wraps that list,
        /// later adds and removals show through it.
        /// </summary>
        public ReadOnlyCollection<EquipmentSystem.Equipment> Equipments => ro_equipments ?? (ro_equipments = new ReadOnlyCollection<EquipmentSystem.Equipment>(equipments));


        /// <summary>
        /// Acts only when the equipment is attached to this turret. It removes the item, calls
        /// OnUnequip, can return the item to the inventory, and raises the equipment-change event.
        /// It returns whether anything was removed.
        /// </summary>
        bool _RemoveEquipment(EquipmentSystem.Equipment equipment, bool returnToInv, bool ignoreEvent = false)
        {
            if (equipment != null && equipment.Turret == this)
            {
                equipments.Remove(equipment);
                equipment.OnUnequip(this, ignoreEvent);
                if (returnToInv)
                    Main.Game.Inventory.Add(equipment, false);
                Context.InvokeEvent(Events_Turret.Turret_OnChange_Equipment);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Refuses equipment that is already on any turret, equipment with no free slot left,
        /// equipment whose limited uses are spent, and equipment flagged as not equippable.
        /// AddEquipment does none of these checks, so callers must call this first.
        /// </summary>
        public bool CanAddEduipment(EquipmentSystem.Equipment equipment)
        {
            if (equipment.Turret != null) return false;
            var equipmentSlots = DataFieldContextEX_Field.GetValue(Context, F_Turret.EquimentSlot).AsInt(0);
            if (equipments.Count >= equipmentSlots)
                return false;

            if (!equipment.IsUnlimitedUse && equipment.UseTimes <= 0)
                return false;

            if (equipment.Setting.CannotEquip)
                return false;

            return true;
        }
        public void AddEquipment(EquipmentSystem.Equipment equipment, bool ignoreEvent = false)
        {
            equipments.Add(equipment);
            equipment.OnEquip(this, ignoreEvent);
            Context.InvokeEvent(Events_Turret.Turret_OnChange_Equipment);
        }
        public void RemoveEquipment(EquipmentSystem.Equipment equipment, bool returnToInv = true, bool removeExtraEquipment = true, bool ignoreEvent = false)
        {
            // After a successful removal with removeExtraEquipment set, the list is trimmed down
            // to the current slot count.
            if (_RemoveEquipment(equipment, returnToInv, ignoreEvent) & removeExtraEquipment)
                RemoveExtraEquipment();
        }

        /// <summary>
        /// If GetEquipment returns null for the index, _RemoveEquipment's null check makes this do
        /// nothing.
        /// </summary>
        public void RemoveEquipment(int index, bool returnToInv = true)
        {
            var equipment = GetEquipment(index);
            RemoveEquipment(equipment, returnToInv);
        }
        /// <summary>
        /// Removes the last item when the list holds more items than there are slots. That removal
        /// goes through RemoveEquipment, which calls this method again, so it repeats until the
        /// list fits. For example, with 2 slots and 4 items, indices 3 and then 2 are removed.
        /// </summary>
        public void RemoveExtraEquipment(bool returnToInv = true)
        {
            var equipmentSlots = DataFieldContextEX_Field.GetValue(Context, F_Turret.EquimentSlot).AsInt(0);
            if (equipments.Count > equipmentSlots)
                RemoveEquipment(equipments.Count - 1, returnToInv);
        }
        /// <summary>
        /// Walks backwards so that removals do not shift entries that have not been visited yet. It
        /// does not trim for extra equipment.
        /// </summary>
        public void RemoveAllEquipments(bool returnToInv = true)
        {
            for (var i = equipments.Count - 1; i >= 0; --i)
                _RemoveEquipment(equipments[i], returnToInv, false);
        }

        public EquipmentSystem.Equipment GetEquipment(int index)
        {
            return equipments.TryGet(index);
        }


        /// <summary>
        /// Starts each battle with no cooldown, no queued attacks or targets, empty per-battle
        /// counters and empty per-target hit counts, then tells each equipment that the battle has
        /// begun.
        /// </summary>
        public override void OnEnterBattle(Game game)
        {
            base.OnEnterBattle(game);
            Reset_Attack();
            DS_Battle.Clear();
            PerTargetDataDict.Clear();
            foreach (var equipment in equipments)
            {
                equipment.OnBattleStart();
            }
        }

        /// <summary>
        /// Also clears statuses, so statuses do not carry over between battles. Per-target hit
        /// counts are cleared when the next battle is entered.
        /// </summary>
        public override void OnExitBattle(Game game)
        {
            base.OnExitBattle(game);
            Reset_Attack();
            DS_Battle.Clear();
            StatusStorage.Clear();
            foreach (var equipment in equipments)
            {
                equipment.OnBattleEnd();
            }
        }

        public override void Update()
        {
            base.Update();

            // Cached field values are dropped first, so everything read later in the frame sees
            // current statuses and equipment.
            Context.ClearCache_Values();
            DrawRange();
            foreach (var equipment in Equipments) 
            {
                equipment.Update();
            }
            // The slot count is a field that can change while the game runs, so surplus equipment
            // is trimmed every frame.
            RemoveExtraEquipment();

            if (this.Game.Battle.InBattle)
                StatusStorage.Update(Game.Battle.Time_Delta);
        }

        protected override void OnSpawn()
        {
            base.OnSpawn();
            // Spawning resets the context. StatusStorage is created on the first spawn and then
            // reused and cleared on later pool spawns.
            Context.Clear();
            (StatusStorage ?? (StatusStorage = new StatusSystem.StatusStorage(this))).Clear();
        }

        protected override void OnDespawn()
        {
            base.OnDespawn();
            // Drops equipment references and statuses, so a pooled instance starts its next spawn
            // empty.
            equipments.Clear();
            StatusStorage.Clear();
        }

        public override void OnFrameStart(Game game)
        {
            base.OnFrameStart(game);
            // Advances each equipment by the battle's frame delta, on top of the per-frame Update
            // call made in Update.
            foreach (var equipment in equipments) 
            {
                equipment.Update(game.Battle.Time_Delta);
            }
        }

        public override void OnConstructionStart(Game game)
        {
            base.OnConstructionStart(game);
        }


        /// <summary>
        /// Runs once for each volley that TryAttack queues, not once per sub-attack. It adds 1 to
        /// the battle's attack counter before notifying equipment and raising the attack event.
        /// </summary>
        void OnAttack()
        {
            DS_Battle[DataFieldContextEX_Field.GetBaseKey(F_Turret.Turret_AttackCount_Battle)] += 1;
            foreach (var equipment in Equipments)
            {
                equipment.OnAttack();
            }
            Context.InvokeEvent(Events_Turret.Turret_OnAttack);
            PlayAnimClip(Setting.AnimClip_Attack);
            Audio_PlayOnAttack();
        }
        /// <summary>
        /// Sets target for the length of the kill notifications, so equipment and event actions can
        /// query the victim, then clears it again.
        /// </summary>
        public void OnKill(MonsterSystem.Monster victim)
        {
            DS_Battle[DataFieldContextEX_Field.GetBaseKey(F_Turret.Turret_KillCount_Battle)] += 1;
            Context.target = victim;
            foreach (var equipment in Equipments)
            {
                equipment.OnKill(victim);
            }
            Context.InvokeEvent(Events_Turret.Turret_OnKill);
            Context.target = null;
        }
        /// <summary>
        /// PerTargetData is a struct, so the increased copy has to be written back into the
        /// dictionary. Without that write-back, the hit count would never change.
        /// </summary>
        void OnHit(MonsterSystem.Monster victim)
        {
            Context.target = victim;
            if (!PerTargetDataDict.TryGetValue(victim.UPRef, out var perTargetData))
                perTargetData = new PerTargetData();
            perTargetData.hitCount++;
            PerTargetDataDict[victim.UPRef] = perTargetData;
            foreach (var equipment in equipments)
            {
                equipment.OnHit(victim);
            }
            Context.InvokeEvent(Events_Turret.Turret_OnHit);
            Context.target = null;
        }
        /// <summary>
        /// Adds 1 to the damage counter and adds the damage to the damage sum, both for the current
        /// battle. DealDamage calls this only when the received damage is positive.
        /// </summary>
        void OnDealDamage(MonsterSystem.Monster victim, decimal damage)
        {
            DS_Battle[DataFieldContextEX_Field.GetBaseKey(F_Turret.Turret_DamageCount_Battle)] += 1;
            DS_Battle[DataFieldContextEX_Field.GetBaseKey(F_Turret.Turret_DamageSum_Battle)] += damage;
            Context.target = victim;
            foreach (var equipment in Equipments)
            {
                equipment.OnDealDamage(victim, damage);
            }
            Context.InvokeEvent(Events_Turret.Turret_OnDamage);
            Context.target = null;
        }


        public int TargetsCountInRange => targetsInRange.Count;
        public bool IsAttacking => attacks.Count > 0;
        /// <summary>
        /// True once the battle clock reaches t_coolingDone, which is the same condition
        /// Update_TryAttack uses to allow a new volley.
        /// </summary>
        public bool IsCooling => this.Game.Battle.Time >= t_coolingDone;


        /// <summary>
        /// Hit counts for each monster in the current battle, read through the
        /// Turret_Target_HitCount key and cleared when a battle starts.
        /// </summary>
        public Dictionary<UPRef<MonsterSystem.Monster>, PerTargetData> PerTargetDataDict { get; private set; } = new Dictionary<UPRef<MonsterSystem.Monster>, Building_Turret.PerTargetData>();

        /// <summary>
        /// The battle time at which the next volley may start. Reset_Attack sets it to 0, so the
        /// first volley after a reset can fire at once.
        /// </summary>
        float t_coolingDone;
        void Reset_Attack()
        {
            t_coolingDone = 0;
            attacks.Clear();
            targetsInRange.Clear();
            targets.Clear();
        }

        /// <summary>
        /// Sets target while reading fields, so target-dependent modifiers apply, and clears it
        /// before returning. Crit adds damage times the multiplier. For example, damage 100 with
        /// multiplier 0.5 gives 150 on a crit and 100 otherwise. Acid damage gets the same crit
        /// bonus only when the game-wide acid-can-crit flag is on.
        /// </summary>
        CombatSystem.Damage GetDamage(MonsterSystem.Monster target)
        {
            Context.target = target;

            var damageValue = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackDamage);
            var damage = damageValue.AsNumber();
            var critValue = DataFieldContextEX_Field.GetValue(Context, F_Turret.CritChance);
            var critChance = critValue.AsFloat();
            var critMultiValue = DataFieldContextEX_Field.GetValue(Context, F_Turret.CritDamageMulti);
            var critMulti = critMultiValue.AsNumber();
            var acidDamageValue = DataFieldContextEX_Field.GetValue(Context, F_Turret.AcidDamage);
            var acidDamage = acidDamageValue.AsNumber();
            var dmg = new CombatSystem.Damage()
            {
                source = this,
                isCrit = Random.GetBool(critChance),
            };
            dmg.damage = damage + damage * (dmg.isCrit ? critMulti : 0);
            var acidCanCritValue = DataFieldContextEX_Field.GetValue(Game.Context, F_Game.Game_AcidCanCrit);
            dmg.acidDamage = acidCanCritValue.AsBool() ? (acidDamage + acidDamage * (dmg.isCrit ? critMulti : 0)) : acidDamage;

            var hitVFXScaleMultiplierValue = DataFieldContextEX_Field.GetValue(Context, F_Turret.Turret_HitVFXScaleMultiplier);
            var hitVFXScaleMultiplier = hitVFXScaleMultiplierValue.AsNumber();

            dmg.hitVFXScaleMultiplier = hitVFXScaleMultiplier;

            Context.target = null;
            return dmg;
        }

        public void Update_TryAttack(Game game)
        {
            var time = game.Battle.Time;
            // The cooldown restarts only when a volley was actually queued. With no targets, the
            // turret tries again on the next call. For example, a volley at time 12 with an
            // interval of 0.8 allows the next one at 12.8.
            if (time >= t_coolingDone && TryAttack(game))
            {
                var interval = Context.GetAttackInterval().AsFloat();
                t_coolingDone = time + interval;
            }

            // Aiming and firing queued sub-attacks happen on every call, even while the turret is
            // cooling down.
            LookAtTargets();
            UpdateAttacks(game);
        }
        /// <summary>
        /// Walks the queue backwards so RemoveAt is safe. Attack is a struct, so each fired entry
        /// is replaced by a new one with one fewer shot. For example, 3 shots with a sub-interval
        /// of 0.1 queued at time 5 fire at 5, 5.1 and 5.2, and the entry is removed on a later pass
        /// once its count reaches 0.
        /// </summary>
        void UpdateAttacks(Game game)
        {
            var interval = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackSubInterval);
            var intervalSec = interval.AsFloat();
            for (var i = attacks.Count - 1; i >= 0; --i)
            {
                var attack = attacks[i];
                if (attack.IsDone)
                {
                    attacks.RemoveAt(i);
                    continue;
                }
                var time = game.Battle.Time;
                if (time >= attack.nextAttackTime)
                {
                    DoSubAttack(game, attack);
                    attacks[i] = new Attack()
                    {
                        attackCount = attack.attackCount - 1,
                        nextAttackTime = time + intervalSec,
                        target = attack.target,
                    };
                }
            }
        }
        /// <summary>
        /// Each sub-attack computes fresh damage, so crit is rolled again every time. A projectile
        /// carries the damage to be applied later, while the instant types apply it now. If the
        /// target monster is gone, GetDamage still runs and DealDamage ignores the null victim.
        /// </summary>
        void DoSubAttack(Game game, Attack attack)
        {
            Spawn_Fire_Effect();
            var dmg = GetDamage(attack.target.TargetMonster);
            var attackType = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackType).AsNEnum<Building_TurretSetting.AttackTypes>();
            switch (attackType)
            {
                case Building_TurretSetting.AttackTypes.Projectile:
                    Spawn_Projectile_Effect(game, attack, dmg);
                    break;
                case Building_TurretSetting.AttackTypes.InstantAOE:
                    DealDamage(dmg, attack.target.TargetMonster, true);
                    break;
                case Building_TurretSetting.AttackTypes.InstantDamage:
                    DealDamage(dmg, attack.target.TargetMonster, true);
                    break;
            }
            Spawn_AOE_Effect(attack);
            Spawn_Directional_Effect(game, attack);
        }

        /// <summary>
        /// Rebuilds the in-range set and the target list, then queues one Attack for each target
        /// that still exists, all due now. The three attack types queue the same data, except that
        /// InstantAOE flags only the first target for the AOE visual, so one volley shows a single
        /// AOE effect.
        /// </summary>
        bool TryAttack(Game game)
        {
            FindMonstersInRange(game);
            UpdateTargets();

            var attackCountValue = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackCount);
            var attackCount = attackCountValue.AsInt();
            var time = game.Battle.Time;

            var anyAttacks = false;

            var _attackType = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackType).AsNEnum<Building_TurretSetting.AttackTypes>();
            if (_attackType.HasValue)
            {
                switch (_attackType.Value)
                {
                    case Building_TurretSetting.AttackTypes.InstantDamage:
                        foreach (var _target in targets)
                        {
                            var target = _target.Component;
                            if (target != null)
                            {
                                Refresh_Hit_DamageNumber_PosOffset(target);
                                anyAttacks = true;
                                var attack = new Attack()
                                {
                                    target = new CombatSystem.AttackTarget(target.UPRef),
                                    attackCount = attackCount,
                                    nextAttackTime = time,
                                };
                                attacks.Add(attack);
                            }
                        }
                        break;
                    case Building_TurretSetting.AttackTypes.InstantAOE:
                        foreach (var _target in targets)
                        {
                            var target = _target.Component;
                            if (target != null)
                            {
                                Refresh_Hit_DamageNumber_PosOffset(target);
                                anyAttacks = true;
                                var attack = new Attack()
                                {
                                    target = new CombatSystem.AttackTarget(target.UPRef),
                                    attackCount = attackCount,
                                    nextAttackTime = time,
                                    spawn_AOE_Effect = targets.IndexOf(_target) == 0
                                };
                                attacks.Add(attack);
                            }
                        }
                        break;
                    case Building_TurretSetting.AttackTypes.Projectile:
                        foreach (var _target in targets)
                        {
                            var target = _target.Component;
                            if (target != null)
                            {
                                Refresh_Hit_DamageNumber_PosOffset(target);
                                anyAttacks = true;
                                var attack = new Attack()
                                {
                                    target = new CombatSystem.AttackTarget(target.UPRef),
                                    attackCount = attackCount,
                                    nextAttackTime = time,
                                };
                                attacks.Add(attack);
                            }
                        }
                        break;
                }
            }

            if (anyAttacks)
            {
                OnAttack();
            }
            return anyAttacks;
        }

        /// <summary>
        /// Processes one hit on one victim: the crit event and equipment crit hooks, the hit effect
        /// and hit bookkeeping, then the damage itself. The damage event runs only when the victim
        /// reports positive damage received.
        /// </summary>
        public void DealDamage(CombatSystem.Damage dmg, MonsterSystem.Monster victim, bool firstHand = true)
        {
            if (victim != null)
            { 
                if (dmg.isCrit)
                {
                    Context.InvokeEvent(Events_Turret.Turret_OnCrit);
                    Equipments.ForEach((equipment) => {
                        equipment.OnTurretCrit();
                    });
                }
                Spawn_Hit_Effect(victim, dmg.hitVFXScaleMultiplier);
                OnHit(victim);
                victim.OnBeingHit(this);
                var realDamage = victim.RecieveDamage(dmg);
                if (realDamage.damage > 0) 
                {
                    OnDealDamage(victim, realDamage.damage);
                }

                // Splash is applied only for a direct hit. Splash hits pass firstHand as false, so
                // they cannot splash again. Offsets are measured from the victim in unrotated tile
                // coordinates. For example, damage 100 with a splash multiplier of 0.5 deals 50 to
                // every other living monster inside the circle. A crit hit keeps isCrit, so each
                // splash hit raises the crit event again.
                if (firstHand)
                {
                    var splashRadius = DataFieldContextEX_Field.GetValue(Context, F_Turret.Turret_SplashRadius).AsInt(0);
                    if (splashRadius > 0)
                    {
                        var splashDamageMulti = DataFieldContextEX_Field.GetValue(Context, F_Turret.Turret_SplashDamageMulti).AsNumber();
                        var rangeTable = RangeTableData.GetRangeSet(Building_TurretSetting.RangeTypes.Circle, splashRadius);
                        var splashDmg = dmg;
                        splashDmg.damage *= splashDamageMulti;
                        splashDmg.acidDamage *= splashDamageMulti;

                        foreach (var _monster in Game.Battle.Monsters_Living)
                        {
                            var monster = _monster.Component;
                            if (monster != victim)
                            {
                                var offset = monster.Coord - victim.Coord;
                                if (rangeTable.Contains(offset))
                                {
                                    DealDamage(splashDmg, monster, false);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the turret's own in-range set, using its attack range table and the beacons it
        /// covers.
        /// </summary>
        void FindMonstersInRange(Game game)
        {
            FindMonstersInRange(game, this.targetsInRange, this.RangeTable, this._beaconsInRange);
        }
        void FindMonstersInRange(Game game, HashSet<MonsterSystem.Monster> targetsInRangeHashSet)
        {
            FindMonstersInRange(game, targetsInRangeHashSet, this.RangeTable, this._beaconsInRange);
        }
        /// <summary>
        /// Clears the set, then tests each living monster in this turret's local frame, so range
        /// shapes rotate with the turret's orientation. Inside the table, only monsters of a layer
        /// the turret can target (aerial or ground) are added. A monster outside the table is added
        /// if it lies inside the range table of any covered beacon, and that check does not test
        /// the aerial and ground flags.
        /// </summary>
        void FindMonstersInRange(Game game, HashSet<MonsterSystem.Monster> targetsInRangeHashSet, RangeTable rangeTable, IEnumerable<UPRef<Building>> _beaconsInRange = null)
        {
            targetsInRangeHashSet.Clear();
            var targetAerial = DataFieldContextEX_Field.GetValue(Context, F_Turret.CanTargetAerialUnit).AsBool();
            var targetGround = DataFieldContextEX_Field.GetValue(Context, F_Turret.CanTargetGroundUnit).AsBool();

            foreach (var _monster in game.Battle.Monsters_Living)
            {
                var monster = _monster.Component;
                if (monster)
                {
                    var offset = TileGroup.WorldToLocalCoord(this.Coord, this.Orientation, monster.Coord);
                    if (rangeTable.Contains(offset))
                    {
                        if ((monster.IsAerialUnit && targetAerial) || (monster.IsGroundUnit && targetGround))
                        {
                            targetsInRangeHashSet.Add(monster);
                        }
                    }
                    else if (_beaconsInRange != null)
                    {
                        foreach (var upRefBeacon in _beaconsInRange)
                        {
                            if (upRefBeacon.IsValid &&
                                upRefBeacon.Component is Building_Turret beaconBuilding)
                            {
                                var _offset = TileGroup.WorldToLocalCoord(beaconBuilding.Coord, beaconBuilding.Orientation, monster.Coord);
                                if (beaconBuilding.RangeTable.Contains(_offset))
                                {
                                    targetsInRangeHashSet.Add(monster);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// World-space straight-line distance, used by the Closest and Furthest targeting types.
        /// </summary>
        float DistanceToMonster(MonsterSystem.Monster monster)
        {
            return (transform.position - monster.transform.position).magnitude;
        }

        /// <summary>
        /// Walks backwards while removing. A locked-on target is dropped when its monster is gone,
        /// dead, or no longer in the in-range set just rebuilt.
        /// </summary>
        void ClearInvalidTargets()
        {
            for (var i = targets.Count - 1; i >= 0; --i)
            {
                var targetUPRef = targets[i];
                var target = targetUPRef.Component;
                if (target == null || !target.Alive || !targetsInRange.Contains(target))
                    targets.RemoveAt(i);
            }
        }

        /// <summary>
        /// UpdateTargets sorts ascending, so a lower value is preferred. The opposite orders are
        /// made by negating the value. For example, HighestHP turns HP 30 and HP 80 into -30 and
        /// -80, so the 80 HP monster comes first. An unknown type gives 0 for all monsters.
        /// </summary>
        decimal GetTargetingValue(MonsterSystem.Monster monster, Building_TurretSetting.TargetingTypes targetingType)
        {
            switch (targetingType)
            {
                case Building_TurretSetting.TargetingTypes.First:
                    return (decimal)monster.PathPos.DistanceRemain;
                case Building_TurretSetting.TargetingTypes.Last:
                    return -(decimal)monster.PathPos.DistanceRemain;
                case Building_TurretSetting.TargetingTypes.LowestHP:
                    return monster.HP;
                case Building_TurretSetting.TargetingTypes.HighestHP:
                    return -monster.HP;
                case Building_TurretSetting.TargetingTypes.Cloest:
                    return (decimal)DistanceToMonster(monster);
                case Building_TurretSetting.TargetingTypes.Furthest:
                    return -(decimal)DistanceToMonster(monster);
                case Building_TurretSetting.TargetingTypes.LowestAcidBurn:
                    return monster.AcidBurn;
                case Building_TurretSetting.TargetingTypes.HighestAcidBurn:
                    return -monster.AcidBurn;
                case Building_TurretSetting.TargetingTypes.Slowest:
                    return (decimal)monster.Speed;
                case Building_TurretSetting.TargetingTypes.Fastest:
                    return -(decimal)monster.Speed;
                case Building_TurretSetting.TargetingTypes.Random:
                    return (decimal)Random.GetFloat();
                default:
                    return 0;
            }
        }
        (decimal primary, decimal secondary) GetTargetingValue(MonsterSystem.Monster monster, Building_TurretSetting.TargetingTypes targetingType, Building_TurretSetting.TargetingTypes secondaryTargetingType)
        {
            // The tuple is compared on the primary value first, and the secondary value breaks
            // ties.
            return (GetTargetingValue(monster, targetingType), GetTargetingValue(monster, secondaryTargetingType));
        }

        /// <summary>
        /// Picks targets from the in-range set. With lock-on, valid earlier targets are kept and
        /// the list is topped up; without it, the list is rebuilt. A negative maximum means no
        /// limit, and a maximum of 0 adds nothing.
        /// </summary>
        void UpdateTargets()
        {
            if (targetsInRange.Count <= 0)
            {
                targets.Clear();
                return;
            }

            var lockOnTarget = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackLockOnTarget).AsBool(false);
            var maxTargetsData = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackMaxTargets).AsInt(0);
            var targetingType = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackTargetingType).AsEnum(Building_TurretSetting.TargetingTypes.First);
            var secTargetingType = DataFieldContextEX_Field.GetValue(Context, F_Turret.SecondaryAttackTargetingType).AsEnum(Building_TurretSetting.TargetingTypes.First);
            
            if (lockOnTarget)
            {
                ClearInvalidTargets();
            }
            else
            {
                targets.Clear();
            }

            // For example, with a maximum of 3 and one locked target, up to 2 new targets are
            // added. When there is room for every monster in range, all of them are added in set
            // order and no sorting is done.
            var numberOfTargetsToAdd = maxTargetsData < 0 ? int.MaxValue : maxTargetsData - targets.Count;
            if (numberOfTargetsToAdd > 0) 
            {
                if (numberOfTargetsToAdd >= targetsInRange.Count)
                {
                    foreach (var _target in targetsInRange) 
                    {
                        if (!targets.Contains(_target.UPRef))
                            targets.Add(_target.UPRef);
                    }
                }
                else
                    targets.AddRange(targetsInRange.Where(monster => !targets.Contains(monster.UPRef)).OrderBy(monster => GetTargetingValue(monster, targetingType, secTargetingType)).Select(monster => monster.UPRef).Take(numberOfTargetsToAdd));
            }
        }

        /// <summary>
        /// Turns the model on the horizontal plane toward the first target, eased by
        /// LookAtEaseStep, and keeps the directional and fire effects aimed at it. It returns true
        /// when facing within 10 degrees or when not aiming. Update_TryAttack discards the result.
        /// </summary>
        bool LookAtTargets()
        {
            if (!ModelTransform)
                return false;

            // With no targets, target keeps its default value, and the IsValid check below skips
            // the aiming.
            targets.TryGet(0, out var target);
            if (target.IsValid)
            {
                if (LookAtTarget)
                {
                    var vector = Vector3.ProjectOnPlane((target.GameObject.transform.position - ModelTransform.position), Vector3.up).normalized;
                    if (vector != Vector3.zero)
                    {
                        var toRot = Quaternion.LookRotation(vector, Vector3.up);
                        ModelTransform.rotation = Quaternion.Slerp(ModelTransform.rotation, toRot, LookAtEaseStep);
                    }
                    if (Directional_Effect_UPRef != null)
                    {
                        if (Directional_Effect_UPRef.IsValid)
                        {
                            Directional_Effect_UPRef.GameObject.transform.localScale = GetScaleFactor(Vector3.Distance(AttackSpawnPoint, target.GameObject.transform.position));
                            Directional_Effect_UPRef.GameObject.transform.position = AttackSpawnPoint;
                            Directional_Effect_UPRef.GameObject.transform.LookAt(target.Component.HitPos, Vector3.up);
                        }
                    }
                    if (Fire_Effect_UPRef != null)
                    {
                        if (Fire_Effect_UPRef.IsValid)
                        {
                            if (!Is_FireEffect_SetSpawnPointAsParent)
                            {
                                Fire_Effect_UPRef.GameObject.transform.position = AttackSpawnPoint;
                                Fire_Effect_UPRef.GameObject.transform.LookAt(target.Component.HitPos, Vector3.up);
                            }
                        }
                    }
                    if (Vector3.Angle(ModelTransform.forward, vector) <= 10)
                        return true;

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Draws this turret's range and, for a normal draw, the range of each covered beacon.
        /// Beacons are drawn with forceShow set, which stops them from drawing beacons of their
        /// own.
        /// </summary>
        void DrawRange(bool forceShow = false)
        {
            if (ShowRange || forceShow)
            {
                RangeIndicatorManager.DrawRange(this.RangeTable, transform.position, this.Orientation);

                foreach (var upRefBeacon in _beaconsInRange)
                {
                    if (!forceShow && upRefBeacon.IsValid &&
                        upRefBeacon.Component is Building_Turret beaconBuilding &&
                        beaconBuilding != this)
                    {
                        beaconBuilding.DrawRange(true);
                    }
                }
            }
        }

        /// <summary>
        /// Effect level is a field value, so statuses and equipment can change it.
        /// </summary>
        protected override int EffectLevel => DataFieldContextEX_Field.GetValue(Context, F_Turret.EffectLevel).AsInt(0);
        GameObject Fire_Effect => VfxSetting?.Fire_Effect;
        GameObject Projectile_Effect => VfxSetting?.Projectile_Effect;
        GameObject Hit_Effect => VfxSetting?.Hit_Effect;
        GameObject AOE_Effect => VfxSetting?.AOE_Effect;
        GameObject Directional_Effect => VfxSetting?.Directional_Effect;
        NullableFloat standardLengthX => VfxSetting.StandardLengthX;
        NullableFloat standardLengthY => VfxSetting.StandardLengthY;
        NullableFloat standardLengthZ => VfxSetting.StandardLengthZ;
        /// <summary>
        /// Without a VfxSetting these spawn delays are 0, so delayed effects are scheduled with no
        /// wait.
        /// </summary>
        float projectile_SpawnDelay => VfxSetting?.Projectile_SpawnDelay ?? 0f;
        float FireEffect_SpawnDelay => VfxSetting?.FireEffect_SpawnDelay ?? 0f;
        float DirectionalEffect_SpawnDelay => VfxSetting?.DirectionalEffect_SpawnDelay ?? 0f;
        float AoeEffect_SpawnDelay => VfxSetting?.AoeEffect_SpawnDelay ?? 0f;

        void Audio_PlayOnAttack()
        {
            PlayAudio(Setting.AudioSetting?.ClipSetting_Fire);
        }

        UPRef Fire_Effect_UPRef { get; set; }
        /// <summary>
        /// Both fire-effect placement flags default to true when no VfxSetting is assigned.
        /// </summary>
        bool Is_FireEffect_SpawnPoint_IsRootFire => VfxSetting?.Is_FireEffect_SpawnPoint_IsRootFire ?? true;
        bool Is_FireEffect_SetSpawnPointAsParent => VfxSetting?.Is_FireEffect_SetSpawnPointAsParent ?? true;

        /// <summary>
        /// After the configured delay, spawns a pooled fire effect at the fire root or at the model
        /// root, either parented with its local transform reset or just moved there, and schedules
        /// its despawn. Fire_Effect_UPRef keeps only the newest effect, which LookAtTargets aims.
        /// </summary>
        void Spawn_Fire_Effect()
        {
            if (Fire_Effect != null)
            {
                TaskManager.Add(UnityTasks.WaitSeconds(FireEffect_SpawnDelay)).E_OnDone.AddListener((taskContext) =>
                {
                    Fire_Effect_UPRef = PoolManager.Spawn(Fire_Effect, (item) =>
                    {
                        var parent = Is_FireEffect_SpawnPoint_IsRootFire ? Root_FireTransform : RootTransform;
                        if (Is_FireEffect_SetSpawnPointAsParent)
                        {
                            item.gameObject.transform.SetParent(parent, false);
                            item.gameObject.transform.Reset();
                        }
                        else
                            item.gameObject.transform.position = parent.position;
                    });

                    TimedObjectsManager.Inst.TimedDespawn(Fire_Effect_UPRef, EffectDespawnDelay);
                });
            }
        }

        /// <summary>
        /// The attack and damage are captured when this is called, so the projectile carries the
        /// crit result rolled for this sub-attack even though it spawns after the delay.
        /// </summary>
        void Spawn_Projectile_Effect(Game game, Attack attack, CombatSystem.Damage dmg)
        {
            if (Projectile_Effect != null)
            {
                TaskManager.Add(UnityTasks.WaitSeconds(this.projectile_SpawnDelay)).E_OnDone.AddListener((_) =>
                {
                    game.Battle.SpawnProjectile(Projectile_Effect, this, attack.target, dmg, VfxSetting);
                });
            }
        }

        /// <summary>
        /// Without a VfxSetting, hit effects use the victim's hit position, are parented to the
        /// victim, and are not turned along the attack direction.
        /// </summary>
        bool Is_HitEffect_SpawnPoint_IsRandom => VfxSetting?.Is_HitEffect_SpawnPoint_IsRandom ?? true;
        bool Is_HitEffect_AlongAttackDirection => VfxSetting?.Is_HitEffect_AlongAttackDirection ?? false;
        bool Is_HitEffect_SetMonsterAsParent => VfxSetting?.Is_HitEffect_SetMonsterAsParent ?? true;

        /// <summary>
        /// Unlike the other effects, this one spawns immediately and has no delay. Its uniform
        /// scale equals the damage's hit-VFX multiplier. For example, 1.5 makes it 1.5 times as
        /// large on every axis.
        /// </summary>
        void Spawn_Hit_Effect(MonsterSystem.Monster victim, decimal hitVFXScaleMultiplier)
        {
            if (Hit_Effect != null)
            {
                var effectUPRef = PoolManager.Spawn(Hit_Effect, (item) =>
                {
                    var g = item.gameObject;
                    var trans = g.transform;

                    var spawnPoint = Is_HitEffect_SpawnPoint_IsRandom ? victim.HitPos : victim.transform.position;
                    if (Is_HitEffect_SetMonsterAsParent)
                    {
                        trans.SetParent(victim.transform);
                        trans.position = spawnPoint;
                    }
                    else
                    {
                        g.transform.position = spawnPoint;
                    }
                    if (Is_HitEffect_AlongAttackDirection)
                    {
                        var vector = Vector3.ProjectOnPlane((victim.transform.position - ModelTransform.position), Vector3.up).normalized;
                        if (vector != Vector3.zero)
                        {
                            var toRot = Quaternion.LookRotation(vector, Vector3.up);
                            trans.rotation = toRot;
                        }
                    }
                    trans.localScale = (float)hitVFXScaleMultiplier * Vector3.one;
                });
                TimedObjectsManager.Inst.TimedDespawn(effectUPRef, EffectDespawnDelay);
            }
        }

        /// <summary>
        /// Only attacks flagged by TryAttack show this effect. The attack range is read when the
        /// delay ends, and the effect is scaled by range divided by each standard length.
        /// </summary>
        void Spawn_AOE_Effect(Attack attack)
        {
            if (AOE_Effect != null && attack.spawn_AOE_Effect)
            {
                TaskManager.Add(UnityTasks.WaitSeconds(this.AoeEffect_SpawnDelay)).E_OnDone.AddListener((taskContext) =>
                {
                    var range = DataFieldContextEX_Field.GetValue(Context, F_Turret.AttackRange).AsInt(0);
                    var effectUPRef = PoolManager.Spawn(AOE_Effect, (item) =>
                    {
                        item.gameObject.transform.position = RootTransform.position;
                        item.gameObject.transform.localScale = GetScaleFactor(range);
                    });
                    TimedObjectsManager.Inst.TimedDespawn(effectUPRef, EffectDespawnDelay);
                });
            }
        }

        UPRef Directional_Effect_UPRef { get; set; }
        /// <summary>
        /// The target is checked again when the delay ends, so no effect appears for a target that
        /// has become invalid. Scaling and facing are applied only while the target monster still
        /// exists.
        /// </summary>
        void Spawn_Directional_Effect(Game game, Attack attack)
        {
            if (Directional_Effect != null)
            {
                TaskManager.Add(UnityTasks.WaitSeconds(this.DirectionalEffect_SpawnDelay)).E_OnDone.AddListener((_) =>
                {
                    if (attack.target.IsValid)
                    {
                        Directional_Effect_UPRef = PoolManager.Spawn(Directional_Effect, (poolItem_Effect) =>
                        {
                            var effect = poolItem_Effect.gameObject;
                            effect.transform.position = AttackSpawnPoint;
                            if (attack.target.TargetMonster != null)
                            {
                                effect.transform.localScale = GetScaleFactor(Vector3.Distance(AttackSpawnPoint, attack.target.Position));

                                effect.transform.LookAt(attack.target.Position, Vector3.up);
                            }
                        });
                        TimedObjectsManager.Inst.TimedDespawn(Directional_Effect_UPRef, EffectDespawnDelay);
                    }
                });
            }
        }

        /// <summary>
        /// Stretches each axis by distance divided by its standard length. An axis with no length,
        /// or a length of magnitude 0.01 or less, keeps a scale of 1. For example, distance 6 with
        /// lengthX 2 and no lengthY gives X 3 and Y 1.
        /// </summary>
        Vector3 GetScaleFactor(float distance)
        {
            var scaleX = standardLengthX.HasValue && Math.Abs(standardLengthX.Value) > 0.01f ? (distance / standardLengthX.Value) : 1;
            var scaleY = standardLengthY.HasValue && Math.Abs(standardLengthY.Value) > 0.01f ? (distance / standardLengthY.Value) : 1;
            var scaleZ = standardLengthZ.HasValue && Math.Abs(standardLengthZ.Value) > 0.01f ? (distance / standardLengthZ.Value) : 1;
            return new Vector3(scaleX, scaleY, scaleZ);
        }

        void Refresh_Hit_DamageNumber_PosOffset(MonsterSystem.Monster monster)
        {
            monster?.Refresh_HitPosOffset();
        }

        readonly RangeTable _rangeTable_Beacon = new RangeTable();


        /// <summary>
        /// Per-battle counters (attacks, kills, damage count and sum), cleared when a battle is
        /// entered and when it is exited.
        /// </summary>
        public DataStorage DS_Battle { get; } = new DataStorage();
        List<EquipmentSystem.Equipment> equipments = new List<EquipmentSystem.Equipment>();
        /// <summary>
        /// The chosen targets in order. The first one is the target the model aims at.
        /// </summary>
        List<UPRef<MonsterSystem.Monster>> targets = new List<UPRef<MonsterSystem.Monster>>();
        /// <summary>
        /// Rebuilt by FindMonstersInRange on every TryAttack, and used by ClearInvalidTargets to
        /// decide whether a locked target is still in range.
        /// </summary>
        HashSet<MonsterSystem.Monster> targetsInRange = new HashSet<MonsterSystem.Monster>();
        /// <summary>
        /// Queued volleys that are still firing sub-attacks. IsAttacking reports whether any are
        /// left.
        /// </summary>
        List<Attack> attacks = new List<Attack>();
        ReadOnlyCollection<EquipmentSystem.Equipment> ro_equipments;

        /// <summary>
        /// One volley against one target. As a struct it is copied out of the list, so
        /// UpdateAttacks has to store a new value to record each shot fired.
        /// </summary>
        struct Attack
        {
            public int attackCount;
            public float nextAttackTime;
            public CombatSystem.AttackTarget target;
            public bool spawn_AOE_Effect;

            public bool IsDone => attackCount <= 0;
        }
        public struct PerTargetData
        {
            public int hitCount;
        }
    }
}
