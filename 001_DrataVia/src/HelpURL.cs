/// <summary>
/// Attribute that takes a URL string when applied and exposes no members.
/// </summary>
public class HelpURL : System.Attribute
{
  public HelpURL(string url)
  {
  }
}
