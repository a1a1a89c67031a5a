/*
 * Cannonball settings for the four kinds. In CannonballHelper, a type's Hull or Sail entry is
 * chosen by the part that was hit, and that entry's Hull and Sail values are damage percentages
 * for each part, divided by 100 there.
 */
namespace Warship.Runtime.Data
{
    public class CannonballDamageMultiplier
    {
        public double Hull { get; set; }
        public double Sail { get; set; }
    }

    public class CannonballAttribute
    {
        public string Name { get; set; }
        public double Dispersion { get; set; }
        public int Speed { get; set; }
        public int MinDamage { get; set; }
        public int EffectiveDamage { get; set; }
        public CannonballDamageMultiplier Hull { get; set; }
        public CannonballDamageMultiplier Sail { get; set; }
    }

    public class CannonballTypes
    {
        public CannonballAttribute Bomb { get; set; }
        public CannonballAttribute Normal { get; set; }
        public CannonballAttribute Chain { get; set; }
        public CannonballAttribute Support { get; set; }
    }
}
