/*
 * Immutable damage event carrying an amount and the time it happened, consumed by
 * DamagedEntity.TakeDamage.
 */
namespace Warship.Runtime.Entity.Ship
{
    public class Harm
    {
        public Harm(int now, int damage)
        {
            Now = now;
            Value = damage;
        }

        public int Now { get; private set; }

        public int Value { get; private set; }
    }
}
