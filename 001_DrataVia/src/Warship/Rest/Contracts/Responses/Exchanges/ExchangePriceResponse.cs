namespace Warship.Rest.Contracts.Responses.Exchanges
{
    /// <summary>
    /// One tier of an exchange: Value of the target for Price of the source.
    /// </summary>
    public class ExchangePriceResponse
    {
        public int Value { get; set; }
        public int Price { get; set; }
    }
}
