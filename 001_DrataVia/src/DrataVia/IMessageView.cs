namespace DrataVia
{
    /// <summary>
    /// A message of the player's inbox that shows itself in a dialog.
    /// </summary>
    public interface IMessageView
    {
        void ShowDialogWindow();
    }
}
