namespace DrataVia
{
    /// <summary>
    /// How the player signs in: as a guest by the device, or with Google Play Games.
    /// </summary>
    public enum AuthType
    {
        Guest,
        Google
    }
}
