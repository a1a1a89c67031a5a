/*
 * Holds damage dealt to a ship part and heals it linearly over a time window. TakeDamage adds the
 * harm's value and asks the subclass for health. Each subclass's GetHealth calls CalcDamage, which
 * updates the stored state on every read.
 */
using MessagePack;
using System;
using System.Linq;

namespace Warship.PhotonPlugin.Common
{
    [MessagePackObject]
    [Union(0, typeof(HullEntity))]
    [Union(1, typeof(SailEntity))]
    public abstract class DamagedEntity
    {
        int _damage;
        int _startHeal;
        int _endHeal;
        int _heal;
        public abstract int GetHealth(int now);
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
        protected DamagedEntity()
        {
            _damage = 0;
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
            else
            {
                // With a heal of 100 over 0..10, a read at time 4 removes floor(100*4/10)=40
                // damage. The start then moves to 4, so the remaining 60 heals over 4..10.
                var realHeal = (int)Math.Floor(_heal * (double)(now - _startHeal) / (_endHeal - _startHeal));
                _startHeal = now;
                _heal -= realHeal;
                _damage -= realHeal;
                _damage = Math.Max(0, _damage);
                return _damage;
            }
        }
    }
}
