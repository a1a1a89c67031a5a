namespace Common.Models.Data
{
    /// <summary>
    /// Random numbers kept per player and key, so the server and the client draw the same ones.
    /// </summary>
    public interface IRandom
    {
        /// <summary>
        /// A number from start to end - 1.
        /// </summary>
        int Range(IPlayerData player, int start, int end, string randomKey);

        bool Chance(IPlayerData player, int chance, string randomKey = "");
    }
}
