namespace Warship.Rest.Contracts.Responses.Shipyards
{
    /// <summary>
    /// A ship of the main menu's list and its place in it.
    /// </summary>
    public class LobbyShipResponse
    {
        public int? ShipId { get; set; }
        public int Position { get; set; }
    }
}
