namespace Warship.Rest.Contracts.Responses.Shipyards
{
    /// <summary>
    /// An amount of one kind: a price or a reward of the shipyard.
    /// </summary>
    public class ShipyardPriceResponse
    {
        public ShipyardPriceTypeResponse Type { get; set; }
        public int Value { get; set; }
    }
}
