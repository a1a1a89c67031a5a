using Warship.Models.Actions;

namespace Common.Client.Data
{
    /// <summary>
    /// Owns the root of the player's action tree: each RemoteCall of its nodes is sent to the game's server
    /// by the player's document.
    /// </summary>
    public class PlayerActions
    {
        public PlayerActions(PlayerData player)
        {
            Root = new RootActions();
            Root.RemoteCallEvent += player.RemoteCall;
        }

        public RootActions Root { get; }
    }
}
