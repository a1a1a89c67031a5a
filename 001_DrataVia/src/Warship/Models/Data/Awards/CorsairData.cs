/*
 * A paid corsair award taken through BaseAwardData.Take, plus its counter configuration.
 */
namespace Warship.Models.Data.Awards
{
    public class CorsairData : BaseAwardData
    {
        public CorsairCounters Counters { get; set; }
    }
}
