using System.Collections.Generic;

namespace Warship.Rest.Contracts.Responses.SparePartPrices
{
    /// <summary>
    /// How a ship's spare parts are sold: for gold (Key the price, Value the share of the parts needed) and
    /// for real money (Key the product, Value the share).
    /// </summary>
    public class SparePartPriceResponse
    {
        public int ShipId { get; set; }
        public KeyValuePair<int, double> SizeByGold { get; set; }
        public KeyValuePair<string, double> SizeByPartIapKey { get; set; }
        public KeyValuePair<string, double> SizeByFullIapKey { get; set; }
    }
}
