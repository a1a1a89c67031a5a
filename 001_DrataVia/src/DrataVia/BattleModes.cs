namespace DrataVia
{
    /// <summary>
    /// Battle modes by their number in the static data's modes.
    /// </summary>
    public enum BattleModes
    {
        Tutorial
    }
}
