namespace Common.Client.Data
{
    /// <summary>
    /// The player's tree of actions (the RootActions), whose calls go to the server through RemoteCall.
    /// </summary>
    public partial class PlayerData
    {
        private PlayerActions _actions;

        public PlayerActions Actions => _actions ?? (_actions = new PlayerActions(this));
    }
}
