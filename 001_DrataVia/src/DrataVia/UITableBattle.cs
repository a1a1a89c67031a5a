namespace DrataVia
{
    /// <summary>
    /// The in-battle results table (the match's stats button opens it, with UITable).
    /// </summary>
    public class UITableBattle : BaseUI
    {
    }
}
