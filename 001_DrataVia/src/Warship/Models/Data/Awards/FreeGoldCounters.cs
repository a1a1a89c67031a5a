/*
 * Counter configuration for free gold: two reset counters, PerDay and UserViews.
 */
using Common.Models.Counter;

namespace Warship.Models.Data.Awards
{
    public class FreeGoldCounters
    {
        public ResetCounter PerDay { get; set; }
        public ResetCounter UserViews { get; set; }
    }
}
