/// <summary>
/// Which servers the game talks to.
/// </summary>
public enum ServerType
{
    Production,
    Stage,
    Local,
    BetaTest
}
