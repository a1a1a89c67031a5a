namespace Warship.PhotonPlugin.Client.Contracts.Enums
{
    /// <summary>
    /// MaxSide comes after the real sides and can act as their count, which is 4. None (after it) is no side: a
    /// weapon aimed outside every sector, a pooled sector or edge view.
    /// </summary>
    public enum Broadside : byte
    {
        Front,
        Back,
        Left,
        Right,
        MaxSide,
        None
    }
}
