using System;
using System.Collections.Generic;

namespace Warship.Rest.Contracts.Responses.Queue
{
    /// <summary>
    /// The player's shipyard: its operations, the spare parts gathered for each config, the queue sizes, the
    /// money and shipyard level after the call, and the ship bought when the parts were complete.
    /// </summary>
    public class QueueResponse
    {
        public List<OperationState> Operations { get; set; }
        public Dictionary<Guid, int> Progress { get; set; }
        public int Gold { get; set; }
        public int Silver { get; set; }
        public int Points { get; set; }
        public int Woods { get; set; }
        public int Experience { get; set; }
        public int Level { get; set; }
        public int ProcessQueueSize { get; set; }
        public int ProcessQueueLimit { get; set; }
        public int WaitQueueSize { get; set; }
        public int WaitQueueLimit { get; set; }
        public bool ShipPurchased { get; set; }
        public int? ShipId { get; set; }
    }
}
