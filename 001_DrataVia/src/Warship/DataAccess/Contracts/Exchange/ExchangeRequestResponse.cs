/*
 * JSON reply telling whether a requested exchange was applied.
 */
using Newtonsoft.Json;

namespace Warship.DataAccess.Contracts.Exchange
{
    public class ExchangeRequestResponse
    {
        [JsonProperty("exchangeApplied")]
        public bool ExchangeApplied { get; set; }
    }
}
