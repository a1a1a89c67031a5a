using Warship.Rest.Contracts.Common;

namespace Warship.Rest.Contracts.Requests.Commands
{
    /// <summary>
    /// Asks the server to run an exchange: Value of Target bought with Source.
    /// </summary>
    public class ExchangeRequest
    {
        public int ExchangeId { get; set; }
        public ExchangePriceType Source { get; set; }
        public ExchangePriceType Target { get; set; }
        public int Value { get; set; }
    }
}
