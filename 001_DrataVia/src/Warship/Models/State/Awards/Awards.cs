/*
 * Groups a player's award counters: commercial, free gold, daily, and two corsair patent entries
 * that share one state type.
 */
using Common.Models.Counter;

namespace Warship.Models.State.Awards
{
    public class AwardsState
    {
        public CommercialState Commercial { get; set; }
        public FreeGoldState FreeGold { get; set; }
        public DailyState Daily { get; set; }
        public CorsairPatentState Corsair21 { get; set; }
        public CorsairPatentState Corsair7 { get; set; }
    }

    public class CommercialState
    {
        public TimeCounterValue PerPeriod { get; set; }
    }

    public class CorsairPatentState
    {
        public int Amount { get; set; }
        public PeriodCounterValue PerDay { get; set; }
    }

    public class DailyState
    {
        /// <summary>
        /// Only DailyState builds its own counters, so Day starts at 0 and PerDay at value 0 and
        /// period 0; counters in the other award states stay null until assigned.
        /// </summary>
        public DailyState()
        {
            Day = new MaxCounterValue(0);
            PerDay = new PeriodCounterValue { Value = 0, Period = 0 };
        }
        public MaxCounterValue Day { get; set; }
        public PeriodCounterValue PerDay { get; set; }
    }

    public class FreeGoldState
    {
        public PeriodCounterValue Views { get; set; }
        public PeriodCounterValue PerDay { get; set; }
    }
}
