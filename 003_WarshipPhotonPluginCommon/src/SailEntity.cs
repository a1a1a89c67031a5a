/*
 * Models a sail whose durability is worn down by damage and which sets the ship's speed from what
 * remains.
 */
using MessagePack;
using System;

namespace Warship.PhotonPlugin.Common
{
    [MessagePackObject]
    public class SailEntity : DamagedEntity
    {
        [Key(0)]
        public int Durability { get; set; }
        /// <summary>
        /// 艦艇の機動力の上限値
        /// </summary>
        [Key(1)]
        public double MaxSpeed { get; set; }
        public override int GetHealth(int now)
        {
            var damage =  CalcDamage(now);
            return Math.Max(0, Durability - damage);
        }

        public double GetSpeed(int now)
        {
            // Speed keeps a 10% floor and scales the other 90% with remaining durability. For
            // example, MaxSpeed 20, Durability 100 and health 50 give 2 + 9 = 11.
            return MaxSpeed * 0.1 + 0.9 * MaxSpeed * ((double)GetHealth(now) / Durability);
        }

        /// <summary>
        /// 艦艇帆データコピー
        /// </summary>
        public SailEntity Copy()
        {
            return (SailEntity)MemberwiseClone();
        }
    }
}
