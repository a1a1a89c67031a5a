/*
 * Counter configuration for the commercial award: one timer counter, PerPeriod.
 */
using Common.Models.Counter;

namespace Warship.Models.Data.Awards
{
    public class CommercialCounters
    {
        public TimerCounter PerPeriod { get; set; }
    }
}
