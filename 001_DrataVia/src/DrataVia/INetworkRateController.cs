namespace DrataVia
{
    /// <summary>
    /// Controls the network's send rate; App creates it and holds it.
    /// </summary>
    public interface INetworkRateController
    {
    }
}
