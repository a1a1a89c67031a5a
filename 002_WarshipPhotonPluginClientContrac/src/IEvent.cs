namespace Warship.PhotonPlugin.Client.Contracts
{
    /// <summary>
    /// A battle event that the plug-in sends to the clients (the constraint of BattleEvent's and the dispatcher's serializers).
    /// </summary>
    public interface IEvent
    {
    }
}
