/*
 * Base for ship parts that accumulate damage and heal it linearly over a time window. TakeDamage
 * adds damage. Restore sets a heal amount spread from start to start plus time, replacing any
 * pending heal. CalcDamage, run by each subclass's GetHealth, applies the share of healing earned
 * so far and moves the window start forward.
 */
using System;

namespace Warship.Runtime.Entity.Ship
{
    public abstract class DamagedEntity
    {
        #region damage

        private int _damage;

        private int _startHeal;

        private int _endHeal;

        private int _heal;

        public abstract int GetHealth(int now);

        protected DamagedEntity()
        {
            _damage = 0;
        }

        public void Restore(int restore, int start, int time)
        {
            _startHeal = start;
            _endHeal = _startHeal + time;
            _heal = restore;
            _damage = Math.Max(_damage, 0);
        }

        public bool TakeDamage(Harm harm)
        {
            _damage += harm.Value;
            return GetHealth(harm.Now) > 0;
        }

        protected int CalcDamage(int now)
        {
            if (now >= _endHeal)
            {
                _damage -= _heal;
                _heal = 0;
                _damage = Math.Max(0, _damage);
                return _damage;
            }

            // Earned share, e.g. heal 100 over ticks 0 to 10 read at 4 gives 40, leaving heal 60
            // and start 4.
            var res = (int)Math.Floor((_heal * (double)(now - _startHeal)) / (_endHeal - _startHeal));
            _startHeal = now;
            _heal -= res;
            _damage -= res;
            _damage = Math.Max(0, _damage);
            return _damage;
        }
        #endregion
    }
}
