namespace Warship.Rest.Contracts.Responses.Shipyards
{
    /// <summary>
    /// The price of one more queue or production slot.
    /// </summary>
    public class ShipyardSlotConfigResponse
    {
        public ShipyardPriceResponse Price { get; set; }
    }
}
