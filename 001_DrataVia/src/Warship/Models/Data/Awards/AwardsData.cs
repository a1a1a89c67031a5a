/*
 * Groups the award configurations, including two corsair entries that share one type but are set
 * up separately.
 */
using Newtonsoft.Json.Linq;
using Common.Models.Data;
using Common.Models.Condition;

namespace Warship.Models.Data.Awards
{
    public class AwardsData
    {
        public FreeGoldRewardData FreeGold { get; set; }
        public CommercialRewardData Commercial { get; set; }
        public DailyGiftData Daily { get; set; }
        public CorsairData Corsair7 { get; set; }
        public CorsairData Corsair21 { get; set; }
    }
}
