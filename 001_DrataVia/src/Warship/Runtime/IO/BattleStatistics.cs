/*
 * BattleStoreResult records a finished battle and sorts by FinishTime, with null sorting before
 * any instance. BattleStatistics holds win, kills and damage, which start at false and zero;
 * PlayerEntity.GetDamage adds to Damage.
 */
using System;

namespace Warship.Runtime.IO
{
  
    public class BattleStoreResult : IComparable<BattleStoreResult>
    {
        public DateTime FinishTime { get; set; }
        public int Ship { get; set; }
        public int Mode { get; set; }
        public BattleStatistics Stats { get; set; }

        public int CompareTo(BattleStoreResult other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;
            return FinishTime.CompareTo(other.FinishTime);
        }
    }


    public class BattleStatistics
    {
        public bool Win { get; set; }
        public int Kills { get; set; }
        public int Damage { get; set; }

        public BattleStatistics()
        {
            Kills = 0;
            Damage = 0;
            Win = false;
        }
    }
}
