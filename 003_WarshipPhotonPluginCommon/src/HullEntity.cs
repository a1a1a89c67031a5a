/*
 * Models a hull whose health is Health minus current damage, floored at zero. Reading health also
 * advances any pending heal.
 */
using MessagePack;
using System;

namespace Warship.PhotonPlugin.Common
{
    [MessagePackObject]
    public class HullEntity : DamagedEntity
    {
        [Key(0)]
        public int Health { get; set; }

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
