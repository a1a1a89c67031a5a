namespace Warship.Rest.Contracts.Responses.Shipyards
{
    /// <summary>
    /// A spare part of a ship: enough of them (TotalPrice) buy the ship.
    /// </summary>
    public class SparePartResponse : WoodResponse
    {
        public int ShipId { get; set; }
        public ShipyardPriceResponse TotalPrice { get; set; }
    }
}
