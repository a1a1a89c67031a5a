using Warship.PhotonPlugin.Client.Contracts;
using Warship.Runtime.Entity;

namespace DrataVia
{
    /// <summary>
    /// A spawn the server sent for a player whose Player object has not spawned yet; PlayersHolder applies it then.
    /// </summary>
    public class PlayerSpawnData
    {
        public PlayerEntity PlayerEntity { get; set; }
        public Position SpawnPos { get; set; }
        public int SpawnIndex { get; set; }
    }
}
