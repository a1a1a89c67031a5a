namespace Warship.PhotonPlugin.Client.Contracts
{
    /// <summary>
    /// An operation that a client sends to the plug-in (the constraint of Operation's and the dispatcher's serializers).
    /// </summary>
    public interface IOperation
    {
    }
}
