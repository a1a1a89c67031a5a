namespace Warship.Rest.Contracts.Common
{
    /// <summary>
    /// A currency of the server's exchanges and awards; its lower-cased name is the purse under "money/".
    /// </summary>
    public enum ExchangePriceType
    {
        Gold,
        Silver,
        Point
    }
}
