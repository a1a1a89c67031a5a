namespace DrataVia
{
    /// <summary>
    /// The table frame that the reward and the in-battle results tables share.
    /// </summary>
    public class UITable : BaseUI
    {
    }
}
