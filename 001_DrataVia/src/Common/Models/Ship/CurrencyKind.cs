namespace Common.Models.Ship
{
    /// <summary>
    /// What a ship is sold for: one of the purses, or real money.
    /// </summary>
    public enum CurrencyKind
    {
        silver,
        gold,
        real
    }
}
