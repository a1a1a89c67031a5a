/*
 * Hull part whose health is the configured Health minus current damage, floored at zero. Reading
 * health also advances the healing state through CalcDamage.
 */
using System;

namespace Warship.Runtime.Entity.Ship
{
    /// <summary>
    /// Information about hull
    /// </summary>
    public class HullEntity : DamagedEntity
    {
        #region Props

        public HullEntity() { }

        public int Health { get; set; }

        #endregion

        public override int GetHealth(int now)
        {
            return Math.Max(0, Health - CalcDamage(now));
        }

        public HullEntity Copy()
        {
            return (HullEntity)MemberwiseClone();
        }
    }
}
