namespace Warship.Rest.Contracts.Responses.Shipyards
{
    /// <summary>
    /// A shipyard level: the experience it needs and its queue size.
    /// </summary>
    public class ShipyardLevelResponse
    {
        public int Level { get; set; }
        public int Experience { get; set; }
        public int WaitQueueSize { get; set; }
    }
}
