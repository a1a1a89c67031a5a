using System;
using System.Collections.Generic;

namespace Warship.Rest.Contracts.Responses.Shipyards
{
    /// <summary>
    /// What the shipyard builds: its price to start, build time, the shipyard level it needs, its place and
    /// what it gives.
    /// </summary>
    public class WoodResponse
    {
        public Guid Id { get; set; }
        public ShipyardPriceResponse StartPrice { get; set; }
        public TimeSpan DelayTime { get; set; }
        public int Level { get; set; }
        public int Position { get; set; }
        public List<ShipyardPriceResponse> Rewards { get; set; }
    }
}
