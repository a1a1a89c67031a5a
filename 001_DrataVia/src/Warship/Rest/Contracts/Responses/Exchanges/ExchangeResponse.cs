using System.Collections.Generic;
using Warship.Rest.Contracts.Common;

namespace Warship.Rest.Contracts.Responses.Exchanges
{
    /// <summary>
    /// An exchange the server offers: its price tiers, lowest first, give what a Value of the target costs
    /// in the source.
    /// </summary>
    public class ExchangeResponse
    {
        public int Id { get; set; }
        public ExchangePriceType SourcePrice { get; set; }
        public ExchangePriceType TargetPrice { get; set; }
        public List<ExchangePriceResponse> Prices { get; set; }
    }
}
