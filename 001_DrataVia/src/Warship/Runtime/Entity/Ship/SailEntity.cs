/*
 * Sail part whose durability loss slows the ship, and reading its health advances healing through
 * CalcDamage.
 */
using System;
using Warship.Runtime.Data.Ship;

namespace Warship.Runtime.Entity.Ship
{
    /// <summary>
    /// Ship speed config
    /// </summary>
    public class SailEntity : DamagedEntity
    {
        #region Props

        public SailEntity() { }

        public int Durability { get; set; }

        public double MaxSpeed { get; set; }

        #endregion

        public override int GetHealth(int now)
        {
            var damage = CalcDamage(now);
            return Math.Max(0, Durability - damage);
        }

        public double GetSpeed(int now)
        {
            // Speed runs from 10% of MaxSpeed at zero health up to full MaxSpeed, e.g. MaxSpeed 20
            // at half health gives 2 + 9 = 11.
            return MaxSpeed * 0.1 + (0.9 * MaxSpeed * (GetHealth(now) / (double)Durability));
        }

        public SailEntity Copy()
        {
            return (SailEntity)MemberwiseClone();
        }
    }
}
