/*
 * Sale configuration: named counters and a starter shop item.
 */
using System.Collections.Generic;
using Common.Models.Counter;

namespace Warship.Models.Data.Market
{
    public class Sales
    {
        public Dictionary<string, Counter> Counters { get; set; }
        public ShopItem Starter { get; set; }

    }
}
