/*
 * Describes where an attack is aimed: either a fixed world point or a monster held through a
 * pooled reference. A default value has type None, is invalid and reports a zero position. Update
 * rebuilds the value so that the cached position follows the monster's HitPos while its Component
 * is non-null, and keeps the last cached point once it is gone.
 */
using UnityEngine;
using Utility;
using Utility.PoolSystem;
using UObject = UnityEngine.Object;
namespace CombatSystem {

    public struct AttackTarget {
        public enum TargetTypes {
            None,
            Position,
            Target
        }

        private TargetTypes targetType;
        private Vector3 position;
        private UPRef<MonsterSystem.Monster> target;

        public AttackTarget(Vector3 position) {
            this.targetType = TargetTypes.Position;
            this.position = position;
            this.target = default;
        }

        public AttackTarget(UPRef<MonsterSystem.Monster> target) {
            this.targetType = TargetTypes.Target;
            this.target = target;
            // Caches the monster's hit point now so that Position can fall back to it after the
            // component disappears.
            this.position = target.Component?.HitPos ?? default;
        }

        public AttackTarget Update() {
            switch (targetType) {
                case TargetTypes.Position: return new AttackTarget(position);
                // With no component, the struct is returned unchanged, so the projectile keeps
                // heading to where the monster last was.
                case TargetTypes.Target: return target.Component != null ? new AttackTarget(target) : this;
                default: return default;
            }
        }

        public bool IsValid {
            get {
                switch (targetType) {
                    case TargetTypes.Position: return true;
                    // A Target-type value can become invalid while Position still returns the
                    // cached point.
                    case TargetTypes.Target: return target.IsValid;
                    default: return false;
                }
            }
        }

        public Vector3 Position {
            get {
                switch (targetType) {
                    case TargetTypes.Position: return position;
                    case TargetTypes.Target: return target.Component?.HitPos ?? position;
                    default: return default;
                }
            }
        }

        public MonsterSystem.Monster TargetMonster => target.Component;
    }
}
