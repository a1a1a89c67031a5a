/*
 * A paid award taken through BaseAwardData.Take that also carries commercial counters.
 */
namespace Warship.Models.Data.Awards
{
    public class CommercialRewardData : BaseAwardData
    {
        public CommercialCounters Counters { get; set; }
    }
}
