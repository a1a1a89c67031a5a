using System.Collections.Generic;

namespace Warship.Rest.Contracts.Responses.Shipyards
{
    /// <summary>
    /// The shipyard's static data: what it builds, its levels, the skip and slot prices, the menu's ships.
    /// </summary>
    public class ShipyardResponse
    {
        public List<WoodResponse> Woods { get; set; }
        public List<ShipyardLevelResponse> Levels { get; set; }
        public ShipyardSkipConfigResponse SkipConfig { get; set; }
        public ShipyardSlotConfigResponse BuySlotConfig { get; set; }
        public ShipyardSlotConfigResponse RentSlotConfig { get; set; }
        public List<LobbyShipResponse> LobbyShips { get; set; }
    }
}
