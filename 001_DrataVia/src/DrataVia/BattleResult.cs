namespace DrataVia
{
    /// <summary>
    /// The local player's outcome of a match (Match.Result): Unknown until a finish or the own ship's death.
    /// </summary>
    public enum BattleResult
    {
        Unknown,
        Victory,
        Defeat
    }
}
