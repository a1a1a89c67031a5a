namespace Common.Models.Data
{
    /// <summary>
    /// Game modes by their number in the static data's modes (the room's "mode").
    /// </summary>
    public enum GameMode
    {
        Tutor
    }
}
