using BuildingSystem;

namespace CombatSystem
{
    /// <summary>
    /// One hit dealt by a turret; a value, so a copy can be changed without touching the original.
    /// </summary>
    public struct Damage
    {
        public Building_Turret source;
        public decimal damage;
        public decimal acidDamage;
        public bool isCrit;
        public decimal hitVFXScaleMultiplier;
    }

    /// <summary>
    /// How a damage number is shown.
    /// </summary>
    public enum DamageNumberType
    {
        Normal,
        Crit,
        Sputter,
        Acid,
        Combat,
        Combat_Crit,
    }
}
