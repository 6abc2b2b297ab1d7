/*
 * Spawn takes a pooled instance, places it at the start point, assigns target, attacker, damage
 * and VFX setting, and turns it toward its departure direction. It then stores its own pool
 * reference so it can despawn itself. Update_Move advances it each call by Battle.Time_Delta times
 * Speed, either turning straight at the target or turning toward it with a capped yaw. When the
 * remaining distance is within one step it snaps exactly onto the target point. Update_DealDamage
 * treats a distance of 0.05 or less as arrival, damages the monster if it still exists, and
 * despawns.
 */
using MonsterSystem;
using UnityEngine;
using Utility;
using Utility.PoolSystem;
using BuildingSystem;
using DataSystem;
using Utility.Random;

namespace CombatSystem {
    public class Projectile : MonoBehaviour, IPoolCallback {
        public static UPRef<Projectile> Spawn(GameObject prefab, Building_Turret attacker, AttackTarget target, Vector3 position, Damage damage, BuildingVFXSetting vfxSetting) {
            var poolItem = PoolManager.Spawn(prefab, null);
            var obj = poolItem.GameObject;
            obj.transform.position = position;
            // The prefab does not need to carry a Projectile component beforehand.
            var component = obj.GetOrAddComponent<Projectile>();
            component.Target = target;
            component.Attacker = attacker;
            component.Damage = damage;
            component.VfxSetting = vfxSetting;
            // Must run after Attacker and VfxSetting are assigned, because it reads both, and
            // Attacker's ModelTransform is dereferenced.
            component.InitDepartureDirection();
            var itemRef = poolItem.GetComponent<Projectile>();
            // Kept so that Update_DealDamage can return this instance to the pool.
            component.UPRef = itemRef;
            return itemRef;
        }

        public Damage Damage { get; private set; }
        public Building_Turret Attacker { get; private set; }
        /// <summary>
        /// Recomputed on every read from the current distance, so speed can change during flight;
        /// with no VFX setting it is 10.
        /// </summary>
        public float Speed => VfxSetting?.GetProjectile_Speed(DistanceToTarget) ?? 10f;
        /// <summary>
        /// Size depends on Speed, and so also on the current distance; with no VFX setting it is 1.
        /// </summary>
        public float Size => VfxSetting?.GetProjectile_Size(Speed) ?? 1f;
        public BuildingVFXSetting VfxSetting { get; private set; }
        public AttackTarget Target { get; private set; }
        public float DistanceToTarget => (transform.position - Target.Position).magnitude;

        private float DistanceToProjecter {
            // With no attacker, both points are the projectile's own position, so the result is 0.
            get { return Vector3.Distance(Attacker == null ? transform.position : Attacker.transform.position, transform.position); }
        }

        public UPRef<Projectile> UPRef { get; private set; }

        void IPoolCallback.OnSpawn() {
        }

        void IPoolCallback.OnDespawn() {
        }

        private void InitDepartureDirection() {

            if (VfxSetting != null) {
                // Constant mode uses one fixed Euler offset; otherwise a random Euler offset is
                // drawn between the From and To values.
                var degreeOffset = VfxSetting.ProjectileDepartureAngleType == BuildingVFXSetting.ProjectileDepartureAngleTypes.Constant ? VfxSetting.ProjectileDepartureAngle
                    : Main.Game.Rnd.GetVector3(VfxSetting.ProjectileDepartureAngle_From, VfxSetting.ProjectileDepartureAngle_To);

                var initialDirection = Attacker.ModelTransform.forward;
                // The offset is applied as a rotation to the attacker model's forward, so the
                // spread is relative to where the turret faces.
                initialDirection = Quaternion.Euler(degreeOffset) * initialDirection;
                transform.forward = initialDirection.normalized;

            }
            else {
                transform.forward = Attacker.ModelTransform.forward;
            }
        }

        public void Update_Move(Game game) {
            if (VfxSetting == null) {
                Update_Move_DirectAiming(game);
                return;
            }
            switch (VfxSetting.ProjectMode) {
                case BuildingVFXSetting.ProjectModes.DirectAiming:
                // The default label shares the DirectAiming branch, so any other mode aims
                // straight at the target.
                default:
                    Update_Move_DirectAiming(game);
                    break;
                case BuildingVFXSetting.ProjectModes.Tracking:
                    Update_Move_Tracking(game);
                    break;
            }
        }

        void Update_Move_DirectAiming(Game game) {
            // The target is refreshed first so that LookAt uses the monster's latest hit point.
            Target = Target.Update();
            var position = Target.Position;
            var t = transform;
            t.LookAt(position);
            t.localScale = Size * Vector3.one;

            var deltaDistance = game.Battle.Time_Delta * Speed;

            // Prevents overshoot: at speed 10 and a delta of 0.016 the step is 0.16, so within
            // 0.16 the projectile lands exactly on the point and IsOnTarget becomes true.
            if (DistanceToTarget <= deltaDistance) {
                transform.position = position;
                return;
            }

            // Translating in the projectile's own space moves it along its facing direction.
            transform.Translate(Vector3.forward * deltaDistance, transform);
        }

        void Update_Move_Tracking(Game game) {
            Target = Target.Update();
            var t = transform;
            var currentPos = t.position;
            var targetPos = Target.Position;
            var prevDirection = t.forward;
            var targetRelativePos = targetPos - currentPos;

            // This is the full rotation from the current facing to the target direction; only its
            // yaw is limited below.
            var dirRotationDelta = Quaternion.FromToRotation(prevDirection.normalized, targetRelativePos.normalized);
            var dirRotationDeltaInEuler = dirRotationDelta.eulerAngles;
            // eulerAngles gives yaw in 0..360; mapping it to a signed angle lets the sign pick the
            // shorter turn, for example 270 becomes -90.
            var degreeAngle = Degree360ToDegree180(dirRotationDeltaInEuler.y);
            var sign = degreeAngle >= 0 ? 1 : -1;
            // Clamps the yaw to ProjectileMaxRotateAngleY scaled by Time.timeScale: a wanted turn
            // of 90 with a max of 15 at time scale 1 turns 15.
            var y = sign * Mathf.Min(Mathf.Abs(degreeAngle), Mathf.Abs(VfxSetting.ProjectileMaxRotateAngleY) * Time.timeScale);

            var rot = new Vector3(dirRotationDeltaInEuler.x, y, dirRotationDeltaInEuler.z);
            // Pre-multiplying applies the delta in world space on top of the current rotation.
            t.rotation = Quaternion.Euler(rot) * t.rotation;
            t.localScale = Size * Vector3.one;

            var deltaDistance = game.Battle.Time_Delta * Speed;


            // The snap happens on distance alone, even when the projectile is not yet facing the
            // target.
            if (DistanceToTarget <= deltaDistance) {
                transform.position = targetPos;
                return;
            }

            transform.Translate(Vector3.forward * deltaDistance, transform);
        }


        public bool IsOnTarget {
            get {
                if (DistanceToTarget <= 0.05f) {
                    return true;
                }
                return false;
            }
        }

        public void Update_DealDamage(Game game) {
            if (IsOnTarget) {
                var target = Target.TargetMonster;
                // If the monster is gone, no damage is dealt, but the projectile is still
                // despawned.
                if (target != null) {
                    Damage.source.DealDamage(Damage, target, true);
                }
                UPRef.Despawn();
            }
        }

        static float Degree360ToDegree180(float input) {
            input = input % 360;
            // Example: 350 gives -10, while 90 and 180 stay as they are.
            return input >= 0 && input <= 180 ? input : input - 360;
        }
    }
}
