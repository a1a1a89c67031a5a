namespace DrataVia
{
    /// <summary>
    /// The scope overlay shown while the ship's camera zooms in (UIRoot.SetZoom).
    /// </summary>
    public class UIZoom : BaseUI
    {
    }
}
