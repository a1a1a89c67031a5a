/*
 * A paid free-gold award taken through BaseAwardData.Take, plus its counters.
 */
namespace Warship.Models.Data.Awards
{
    public class FreeGoldRewardData : BaseAwardData
    {
        public FreeGoldCounters Counters { get; set; }
    }
}
