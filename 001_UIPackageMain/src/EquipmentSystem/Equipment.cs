/*
 * Represents an equipment item built from an EquipmentSetting, carried by a turret or held in the
 * game inventory. Its changing numbers live in a DataStorage under field base keys. They are read
 * back through the nested FieldContext, which resolves queries from the setting, that storage, the
 * setting's effectors, the game, the carrying turret and that turret's target. Callers report
 * equip, unequip, combat and battle moments, which bump counters and raise equipment events.
 * Actions dispatched to the context can change the stored value, life time or use count, or move
 * the item between turrets and the inventory. Newtonsoft serializes only members marked
 * JsonProperty, with IsReference keeping shared instances shared.
 */
using System.Collections.Generic;
using System.Linq;
using BuildingSystem;
using DataSystem;
using Fields;
using MonsterSystem;
using Newtonsoft.Json;
using UnityEngine;
using Utility;
using Utility.DataSystem;
using Utility.PoolSystem;
using Utility.Random;

namespace EquipmentSystem
{
    [JsonObject(MemberSerialization.OptIn, IsReference = true)]
    public class Equipment : IDataFieldContextOwner
    {
        [JsonProperty] public EquipmentSetting Setting { get; private set; }

        /// <summary>
        /// Parses the setting name as an integer id. A non-numeric name such as "abc" yields -1
        /// instead of throwing.
        /// </summary>
        public int SettingId
        {
            get
            {
                if (!int.TryParse(Setting.SettingName, out int id))
                {
                    return -1;
                }

                return id;
            }
        }

        /// <summary>
        /// Turret is null while the item is not equipped. Destory and the context both branch on
        /// that.
        /// </summary>
        public Building_Turret Turret { get; set; }

        /// <summary>
        /// Holds the base values of the item's mutable fields. The context lists it as a field
        /// source, so writes here show up in queries once cached values are cleared.
        /// </summary>
        [JsonProperty]
        public DataStorage DS { get; } = new DataStorage();

        [JsonProperty] public bool IsTimeout { get; private set; }

        /// <summary>
        /// Context is not marked JsonProperty, so it is not among the serialized members.
        /// </summary>
        public FieldContext Context { get; private set; }

        IDataFieldContext IDataFieldContextOwner.Context => Context;

        /// <summary>
        /// Both are read through the context, so they may return cached values until Update or
        /// OnUnequip clears the cache.
        /// </summary>
        public bool IsUnlimitedUse =>
            Context.GetValue(F_Equipment.Equipment_IsUnlimitedUse).AsBool();

        public int UseTimes =>
            Context.GetValue(F_Equipment.Equipment_UseTimes).AsInt();

        [JsonProperty]
        public decimal StoredValue { get; private set; }

        /// <summary>
        /// The context is created before the storage writes because the initial life time and use
        /// count are read through it. They can come from the setting or other sources instead of
        /// being fixed here.
        /// </summary>
        public Equipment(EquipmentSetting setting)
        {
            Setting = setting;
            Context = new FieldContext(this);

            DS[F_Equipment.Equipment_LifeTime.GetBaseKey()] =
                Context.GetValue(F_Equipment.Equipment_InitLifeTime);
            DS[F_Equipment.Equipment_UseTimes.GetBaseKey()] =
                Context.GetValue(F_Equipment.Equipment_InitUseTimes);
        }

        /// <summary>
        /// Clears the context's cached values so the next reads recompute. The context caches only
        /// when the setting's EnableCache is on.
        /// </summary>
        public void Update()
        {
            Context.ClearCache_Values();
        }

        /// <summary>
        /// Unless ignoreEvent is set, one use is consumed, the OnEquip event fires and the item is
        /// destroyed when uses run out. For example, an initial use count of 1 drops to 0 here, so
        /// a limited item is removed again from the turret just assigned. The event fires before
        /// the check, so listeners still see the item equipped.
        /// </summary>
        public void OnEquip(Building_Turret turret, bool ignoreEvent = false)
        {
            Turret = turret;

            if (!ignoreEvent)
            {
                DS[F_Equipment.Equipment_UseTimes.GetKey(FieldComponents.Base)] -= 1;

                Context.InvokeEvent(Events_Equipment.Equipment_OnEquip);

                if (!IsUnlimitedUse &&
                    UseTimes <= 0)
                {
                    Destory();
                }
            }
        }

        /// <summary>
        /// Cached values may have come through the turret's context, so they are dropped before the
        /// turret reference goes.
        /// </summary>
        public void OnUnequip(Building_Turret turret, bool ignoreEvent = false)
        {
            Context.ClearCache_Values();
            Turret = null;

            if (!ignoreEvent)
            {
                Context.InvokeEvent(Events_Equipment.Equipment_OnUnEquip);
            }
        }

        public void OnKill(Monster victim)
        {
            DS[F_Equipment.Equipment_KillCount_Total.GetBaseKey()] += 1;
        }

        /// <summary>
        /// Counts each damage report and sums its amount. For example, hits of 3.5 and 2 leave a
        /// count of 2 and a sum of 5.5.
        /// </summary>
        public void OnDealDamage(Monster victim, decimal damage)
        {
            DS[F_Equipment.Equipment_DamageCount_Total.GetBaseKey()] += 1;
            DS[F_Equipment.Equipment_DamageSum_Total.GetBaseKey()] += damage;
        }

        public void OnAttack()
        {
            DS[F_Equipment.Equipment_AttackCount_Total.GetBaseKey()] += 1;
        }

        public void OnHit(Monster victim)
        {
        }

        /// <summary>
        /// IsTimeout is recomputed only at battle start and battle end, not on every life time
        /// change.
        /// </summary>
        public void OnBattleStart()
        {
            UpdateTimeoutState();
        }

        public void OnBattleEnd()
        {
            UpdateTimeoutState();
        }

        public void OnGain()
        {
            Context.InvokeEvent(Events_Equipment.Equipment_OnGain);
        }

        public void OnTurretCrit()
        {
        }

        /// <summary>
        /// Subtracts elapsed time from the stored base life time. For example, 10 with dt 0.5
        /// becomes 9.5.
        /// </summary>
        public void Update(float dt)
        {
            DS[F_Equipment.Equipment_LifeTime.GetBaseKey()] -= dt;
        }

        /// <summary>
        /// Removes the item from whichever holder it is in: the turret if equipped, otherwise the
        /// game inventory.
        /// </summary>
        public void Destory()
        {
            if (Turret != null)
            {
                Turret.RemoveEquipment(this);
            }
            else
            {
                Main.Game.Inventory.Remove(this);
            }
        }

        /// <summary>
        /// Permanent items never time out. Others time out once life time, read through the context
        /// rather than straight from storage, is 0 or less.
        /// </summary>
        void UpdateTimeoutState()
        {
            var isPermanent = Context.GetValue(F_Equipment.Equipment_IsPermanent).AsBool();
            var lifeTime    = Context.GetValue(F_Equipment.Equipment_LifeTime).AsFloat();
            IsTimeout = !isPermanent && (lifeTime <= 0);
        }

        /// <summary>
        /// Field context for one equipment item. It answers queries, events and actions for that
        /// item and chains to the game, turret and target contexts.
        /// </summary>
        public class FieldContext : DataFieldContext
        {
            Game                   game;
            Equipment              equipment;

            public FieldContext(Equipment equipment)
            {
                this.equipment = equipment;
                // The game is captured once, when the context is created.
                this.game      = Main.Game;
            }

            public override bool EnableValueCaching => equipment.Setting.EnableCache;

            public override string Name => $"Equipment: {equipment.Setting.SettingName}";

            protected override void CollectContexts(int contextFlag, FieldContexts contexts)
            {
                base.CollectContexts(contextFlag, contexts);

                // The turret and its target are passed as they are, so they are null while the
                // item is unequipped.
                contexts.Add(game);
                contexts.Add(equipment.Turret);
                contexts.Add(equipment.Turret?.Context.target);
            }

            protected override void CollectContexts(FieldEvent e, FieldContexts contexts)
            {
                // Events flagged Others are resolved only in this context. All other flags use the
                // base collection.
                if (e.Setting.ContextFlags == FieldContextFlags.Others)
                {
                    contexts.Add(this);
                }
                else
                {
                    base.CollectContexts(e, contexts);
                }
            }

            protected override void CollectContexts(FieldAction a, FieldContexts contexts)
            {
                if (a.Setting.ContextFlags == FieldContextFlags.Others)
                {
                    contexts.Add(this);
                }
                else
                {
                    base.CollectContexts(a, contexts);
                }
            }

            protected override DataValue GetData(FieldQuery fieldQuery, out bool isInterested)
            {
                // Two keys are answered straight from the item's properties. Every other key goes
                // to the base, which sets isInterested itself.
                isInterested = true;

                switch (fieldQuery.Setting.ResultKey)
                {
                    case nameof(F_Equipment.Equipment_IsTimeout):
                        return equipment.IsTimeout;
                    case nameof(F_Equipment.Equipment_StoredValue):
                        return equipment.StoredValue;
                }

                return base.GetData(fieldQuery, out isInterested);
            }

            protected override void CollectFieldSources(FieldSources sources)
            {
                base.CollectFieldSources(sources);

                // Sources are added after the base ones, in order: setting, storage, effectors.
                sources.Add(equipment?.Setting);
                sources.Add(equipment?.DS);
                sources.Add(equipment?.Setting?.Effectors);
            }

            protected override void CollectEventListeners(FieldEventListeners listeners)
            {
                base.CollectEventListeners(listeners);

                listeners.Add(equipment?.Setting?.EventActions);
            }

            protected override void PerformAction(FieldAction fieldAction, out bool isInterested)
            {
                isInterested = true;

                // Every action here reads only parameters[0]. Set replaces the stored value and
                // Gain adds to it; for example, 5 with Gain 3 becomes 8.
                var parameters = fieldAction.Parameters;
                var key        = fieldAction.Setting.Key;

                switch (key)
                {
                    case nameof(Actions_Equipment.Equipment_SetStoredValue):
                    {
                        equipment.StoredValue = parameters[0].AsNumber();
                        break;
                    }
                    case nameof(Actions_Equipment.Equipment_GainStoredValue):
                    {
                        equipment.StoredValue += parameters[0].AsNumber();
                        break;
                    }
                    case nameof(Actions_Equipment.Equipment_GainLifeTime):
                    {
                        // Life time and use-count gains write the base keys, so they add on top of
                        // the values seeded in the constructor.
                        equipment.DS[F_Equipment.Equipment_LifeTime.GetBaseKey()] +=
                            parameters[0];
                        break;
                    }
                    case nameof(Actions_Equipment.Equipment_GainUseTimes):
                    {
                        equipment.DS[F_Equipment.Equipment_UseTimes.GetBaseKey()] +=
                            parameters[0];
                        break;
                    }
                    case nameof(Actions_Equipment.Equipment_RandomlyEquippedOnABaseTurret):
                    {
                        // The item is detached first, with the flag the turret's RemoveEquipment
                        // takes set to true.
                        if (equipment.Turret != null)
                        {
                            equipment.Turret.RemoveEquipment(equipment, true);
                        }

                        // Candidates are terrain turrets of type BaseTurret that have an upgrade
                        // and are not in the construction's craftBuffer_OnTerrain. One is chosen
                        // at random.
                        var turrets  = game.Terrain.Data.BuildingRefs_Turret.Select(bRef =>
                                        new
                                        { bRef, turret = bRef.Component as Building_Turret })
                                       .Where(a =>
                                                  a.turret != null &&
                                                  a.turret.TurretSetting.TurretType ==
                                                  Building_TurretSetting.TurretTypes.BaseTurret &&
                                                  a.turret.HasUpgrade &&
                                                  !game.Construction.craftBuffer_OnTerrain
                                                       .Contains(a.turret))
                                       .Select(a => a.turret);
                        // The buffer list is disposed at the end of the block by the using
                        // declaration.
                        using var turretList = BufferList<Building_Turret>.Spawn();
                        turretList.Clear();
                        turretList.AddRange(turrets);

                        // With no candidate, no turret or inventory call is made after the detach
                        // above.
                        if (turretList.Count > 0)
                        {
                            var turret = SystemRandom.Inst.GetElement(turretList);

                            if (equipment != null)
                            {
                                game.Inventory.Remove(equipment);
                                turret.AddEquipment(equipment);
                            }
                            else
                            {
                                Debug.LogWarning($"equipment: {equipment}");
                            }
                        }

                        break;
                    }
                    case nameof(Actions_Equipment.Equipment_UnEquip):
                    {
                        // Detaches with the same flag as above. Nothing happens when the item has
                        // no turret.
                        equipment?.Turret?.RemoveEquipment(equipment, true);
                        break;
                    }
                    case nameof(Actions_Equipment.Equipment_DestroyEquip):
                    {
                        equipment.Destory();
                        break;
                    }
                    default:
                    {
                        base.PerformAction(fieldAction, out isInterested);
                        break;
                    }
                }
            }

            protected override void CollectActionPerformers(FieldActionPerformers performers)
            {
                base.CollectActionPerformers(performers);
            }
        }
    }
}
