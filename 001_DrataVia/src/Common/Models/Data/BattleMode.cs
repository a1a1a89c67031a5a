namespace Common.Models.Data
{
    /// <summary>
    /// Mode numbers the battle code stores without a room's mode: Training, a battle the player had no ship in, is
    /// kept under the tutorial's number.
    /// </summary>
    public static class BattleMode
    {
        public const int Training = (int)GameMode.Tutor;
    }
}
