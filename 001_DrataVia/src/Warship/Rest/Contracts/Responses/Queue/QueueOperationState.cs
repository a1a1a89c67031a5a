namespace Warship.Rest.Contracts.Responses.Queue
{
    /// <summary>
    /// Where a shipyard operation stands: waiting in the queue, building, built, taken.
    /// </summary>
    public enum QueueOperationState
    {
        Planned,
        Paid,
        Idle,
        Processing,
        InProgress,
        Complete,
        Collected
    }
}
