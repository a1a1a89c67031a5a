using System;

namespace Warship.Rest.Contracts.Responses.Shipyards
{
    /// <summary>
    /// What skipping a build costs and how much time it takes off.
    /// </summary>
    public class ShipyardSkipConfigResponse
    {
        public int GoldForBuySkip { get; set; }
        public TimeSpan? SkipTimeByGold { get; set; }
        public TimeSpan? SkipTimeByAdv { get; set; }
    }
}
