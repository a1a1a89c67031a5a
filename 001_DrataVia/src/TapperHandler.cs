/// <summary>
/// A Tapper's click, down or up.
/// </summary>
public delegate void TapperHandler(Tapper sender);
