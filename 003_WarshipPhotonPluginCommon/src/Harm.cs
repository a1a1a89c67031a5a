/*
 * Carries one hit's time and damage amount for DamagedEntity.TakeDamage. Private setters fix both
 * values at construction.
 */
using MessagePack;

namespace Warship.PhotonPlugin.Common
{
    [MessagePackObject]
    public class Harm
    {
        [Key(0)]
        public int Now { get; private set; }
        [Key(1)]
        public int Value { get; private set; }
        public Harm(int now, int damage)
        {
            Now = now;
            Value = damage;
        }
    }
}
