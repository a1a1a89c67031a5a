namespace Warship.PhotonPlugin.Client.Contracts.Enums
{
    /// <summary>
    /// MaxSide comes after the real sides and can act as their count, which is 4.
    /// </summary>
    public enum Broadside : byte
    {
        Front,
        Back,
        Left,
        Right,
        MaxSide
    }
}
