/*
 * Counter configuration for corsair awards: one reset counter and one max counter.
 */
using Common.Models.Counter;

namespace Warship.Models.Data.Awards
{
    public class CorsairCounters
    {
        public ResetCounter PerDay { get; set; }
        public MaxCounter Amount { get; set; }
    }
}
