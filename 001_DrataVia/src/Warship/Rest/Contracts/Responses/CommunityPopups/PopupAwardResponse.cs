using Warship.Rest.Contracts.Common;

namespace Warship.Rest.Contracts.Responses.CommunityPopups
{
    /// <summary>
    /// The money a community popup awards.
    /// </summary>
    public class PopupAwardResponse
    {
        public int Value { get; set; }
        public ExchangePriceType TypeResponse { get; set; }
    }
}
