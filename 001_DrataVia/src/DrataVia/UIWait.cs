namespace DrataVia
{
    /// <summary>
    /// The busy overlay shown over every screen while the game waits for the server (UIRoot.SetWait).
    /// </summary>
    public class UIWait : BaseUI
    {
    }
}
