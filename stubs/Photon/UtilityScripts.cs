// Stands in for Photon PUN's client API: the utility scripts the game uses, PlayerRoomIndexing (a stable index per
// player of the room, for ExitGames.UtilityScripts.PlayerRoomIndexingExtensions) and SupportLogging (logs the
// connection's course, for SupportLogger).
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.UtilityScripts
{
    /// <summary>
    /// Gives each player of the room an index from 0 that stays while the player stays: a newcomer takes the lowest free
    /// index (in the order players joined, so every client agrees), a leaver frees its own.
    /// </summary>
    public class PlayerRoomIndexing : MonoBehaviour
    {
        public static PlayerRoomIndexing instance;

        private readonly Dictionary<int, int> _indexes = new Dictionary<int, int>();

        private void Awake()
        {
            if (instance != null && instance != this) Debug.LogError("There is more than one PlayerRoomIndexing in the scene; the last one is used.");
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        /// <summary>The player's index in the room, or -1 if the player is not in it.</summary>
        public int GetRoomIndex(PhotonPlayer player)
        {
            if (player == null || PhotonNetwork.room == null) return -1;
            Refresh();
            return _indexes.TryGetValue(player.ID, out var index) ? index : -1;
        }

        private void Refresh()
        {
            var room = PhotonNetwork.room;
            var present = room == null ? new HashSet<int>() : new HashSet<int>(room.Players.Select(p => p.ID));
            foreach (var gone in _indexes.Keys.Where(id => !present.Contains(id)).ToList()) _indexes.Remove(gone);
            foreach (var id in present.Where(id => !_indexes.ContainsKey(id)).OrderBy(id => id))
            {
                var free = 0;
                while (_indexes.ContainsValue(free)) free++;
                _indexes[id] = free;
            }
        }

        private void OnJoinedRoom() => Refresh();
        private void OnPhotonPlayerConnected(PhotonPlayer newPlayer) => Refresh();
        private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) => Refresh();

        private void OnLeftRoom() => _indexes.Clear();
    }
}

/// <summary>Logs the connection's course (and, with LogTrafficStats, the traffic every 10 seconds) for support.</summary>
public class SupportLogging : MonoBehaviour
{
    public bool LogTrafficStats;

    private void Start()
    {
        if (LogTrafficStats) InvokeRepeating(nameof(LogStats), 10f, 10f);
    }

    private void LogStats()
    {
        if (!PhotonNetwork.connected) return;
        Debug.Log($"SupportLogger: {PhotonNetwork.Client.OperationsSent} operations sent, {PhotonNetwork.Client.EventsReceived} events received, " +
                  $"ping {PhotonNetwork.GetPing()} ms.");
    }

    private void LogBasics() =>
        Debug.Log($"SupportLogger Info: PUN stand-in, server {PhotonNetwork.ServerAddress}, state {PhotonNetwork.connectionStateDetailed}, " +
                  $"player {PhotonNetwork.player}" + (PhotonNetwork.room != null ? $", {PhotonNetwork.room}" : ""));

    public void OnConnectedToPhoton() => Debug.Log("SupportLogger OnConnectedToPhoton().");
    public void OnFailedToConnectToPhoton(DisconnectCause cause) => Debug.Log($"SupportLogger OnFailedToConnectToPhoton({cause}).");
    public void OnConnectedToMaster() { Debug.Log("SupportLogger OnConnectedToMaster()."); LogBasics(); }
    public void OnJoinedLobby() => Debug.Log("SupportLogger OnJoinedLobby().");
    public void OnCreatedRoom() => Debug.Log("SupportLogger OnCreatedRoom().");
    public void OnJoinedRoom() { Debug.Log("SupportLogger OnJoinedRoom()."); LogBasics(); }
    public void OnLeftRoom() => Debug.Log("SupportLogger OnLeftRoom().");
    public void OnConnectionFail(DisconnectCause cause) => Debug.Log($"SupportLogger OnConnectionFail({cause}).");
    public void OnDisconnectedFromPhoton() { Debug.Log("SupportLogger OnDisconnectedFromPhoton()."); LogBasics(); }
}
