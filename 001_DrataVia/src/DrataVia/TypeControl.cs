namespace DrataVia
{
    /// <summary>
    /// The battle control scheme; the number is what PlayerPrefs keeps and the index of UIBattle's controls.
    /// </summary>
    public enum TypeControl
    {
        Classic,
        Hybrid,
        Steering
    }
}
