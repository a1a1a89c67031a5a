using UnityEngine;

namespace ExitGames.UtilityScripts
{
    /// <summary>
    /// A static utility class that wraps the persisting and retrieving of players index in current room.
    /// </summary>
    public static class PlayerRoomIndexingExtensions
    {
        /// <summary>
        /// Check in PhotonNetwork.playerList
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        public static int GetRoomIndex(this PhotonPlayer player)
        {
            // Without a PlayerRoomIndexing instance an error is logged and -1 is returned, so
            // callers must treat -1 as no index.
            if (PlayerRoomIndexing.instance == null)
            {
                Debug.LogError("Missing PlayerRoomIndexing Component in Scene");
                return -1;
            }

            return PlayerRoomIndexing.instance.GetRoomIndex(player);
        }
    }
}
