/*
 * Holds two market sales counters: PerDay and StarterCounter.
 */
using Common.Models.Counter;

namespace Warship.Models.State.Market
{
    public class SalesState
    {
        public PeriodCounterValue PerDay { get; set; }
        public MaxCounterValue StarterCounter { get; set; }
    }
}
