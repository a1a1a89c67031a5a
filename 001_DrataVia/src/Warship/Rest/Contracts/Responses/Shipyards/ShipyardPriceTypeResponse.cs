namespace Warship.Rest.Contracts.Responses.Shipyards
{
    /// <summary>
    /// What a shipyard price or reward is counted in; money's lower-cased name is its purse.
    /// </summary>
    public enum ShipyardPriceTypeResponse
    {
        Gold,
        Silver,
        SparePart
    }
}
