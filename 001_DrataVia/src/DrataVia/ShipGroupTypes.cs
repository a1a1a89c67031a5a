namespace DrataVia
{
    /// <summary>
    /// The main menu's ship lists by their tab's number: MyShips is the first tab, the player's pinned ships.
    /// </summary>
    public enum ShipGroupTypes
    {
        MyShips
    }
}
