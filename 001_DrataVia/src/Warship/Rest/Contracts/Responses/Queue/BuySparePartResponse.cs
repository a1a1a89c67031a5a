using System;
using System.Collections.Generic;

namespace Warship.Rest.Contracts.Responses.Queue
{
    /// <summary>
    /// The answer to buying spare parts for gold: the gold left, the parts gathered and the ship bought.
    /// </summary>
    public class BuySparePartResponse
    {
        public int Gold { get; set; }
        public Dictionary<Guid, int> Progress { get; set; }
        public bool ShipPurchased { get; set; }
        public int? ShipId { get; set; }
    }
}
