using System;

namespace Warship.Rest.Contracts.Responses.Queue
{
    /// <summary>
    /// One shipyard operation: the wood or spare part it builds (ConfigId), its state and the time left.
    /// </summary>
    public class OperationState
    {
        public Guid OperationId { get; set; }
        public Guid ConfigId { get; set; }
        public QueueOperationState State { get; set; }
        public TimeSpan? Estimated { get; set; }
    }
}
