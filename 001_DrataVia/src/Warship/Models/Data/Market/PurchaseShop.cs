/*
 * Real-money purchase items keyed by string.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Warship.Models.Data.Market
{
    public class PurchaseShop : Dictionary<string, PurchaseItem>
    {
        
    }
}
