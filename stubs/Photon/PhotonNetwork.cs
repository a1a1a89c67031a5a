// Stands in for Photon PUN's client API: PhotonNetwork, the static entry point of the game's networking (connect,
// matchmaking, room, players, instantiation, events, time), and NetworkingPeer. It talks to the in-process server
// stand-in (InProcessPhoton.PhotonServer); the work is done by PunClient.
using ExitGames.Client.Photon;
using InProcessPhoton;
using UnityEngine;

public static class PhotonNetwork
{
    /// <summary>View ids per actor: an actor's views are numbered actor * MAX_VIEW_IDS + 1 and up.</summary>
    public const int MAX_VIEW_IDS = 1000;

    internal static readonly PunClient Client = new PunClient();

    public delegate void EventCallback(byte eventCode, object content, int senderId);

    /// <summary>Called for each event (codes 0..199) another actor or the server raised to this client.</summary>
    public static EventCallback OnEventCall;

    /// <summary>Where ConnectUsingSettings connects.</summary>
    public static ServerSettings PhotonServerSettings = new ServerSettings();

    public static NetworkingPeer networkingPeer { get; } = new NetworkingPeer();

    /// <summary>If true, connecting (and leaving a room) ends in the lobby (OnJoinedLobby) instead of OnConnectedToMaster.</summary>
    public static bool autoJoinLobby = true;

    /// <summary>If true, the objects of an actor who leaves are destroyed (and its cached events dropped) for everyone.</summary>
    public static bool autoCleanUpPlayerObjects = true;

    /// <summary>If true, a PhotonView keeps its MonoBehaviours for RPCs instead of looking them up on each call.</summary>
    public static bool UseRpcMonoBehaviourCache;

    /// <summary>Seconds the connection is kept while the application is paused; after that it is dropped.</summary>
    public static float BackgroundTimeout = 60f;

    /// <summary>Makes and takes back the networked GameObjects; if null, Instantiate loads the prefab from Resources.</summary>
    public static IPunPrefabPool PrefabPool;

    /// <summary>The server address of the current (or last) connection; before any, the one the settings name.</summary>
    public static string ServerAddress => Client.Address ?? Client.SettingsAddress() ?? "<not connected>";

    public static bool ConnectUsingSettings(string gameVersion) => Client.Connect(gameVersion);

    public static void Disconnect() => Client.Disconnect();

    public static bool connected => Client.Connected;

    /// <summary>Connected and not between two states (joining or leaving a room, connecting).</summary>
    public static bool connectedAndReady => Client.Connected && Client.IsReady;

    public static ConnectionState connectionState => Client.ConnectionState;

    public static ClientState connectionStateDetailed => Client.State;

    public static bool inRoom => Client.State == ClientState.Joined;

    public static Room room => Client.CurrentRoom;

    /// <summary>The local player (ID -1 outside a room).</summary>
    public static PhotonPlayer player => Client.LocalPlayer;

    public static string playerName
    {
        get => Client.LocalPlayer.NickName;
        set => Client.LocalPlayer.NickName = value;
    }

    public static bool isMasterClient => inRoom && Client.CurrentRoom.MasterClientId == Client.LocalPlayer.ID;

    public static PhotonPlayer masterClient => inRoom ? Client.FindPlayer(Client.CurrentRoom.MasterClientId) : null;

    /// <summary>Asks the server to make this player the master client; false if not sent.</summary>
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer) => Client.SetMasterClient(masterClientPlayer);

    /// <summary>
    /// Joins a random open, visible, not full room whose lobby-listed properties hold the expected ones (and whose max
    /// players equals expectedMaxPlayers unless 0): OnJoinedRoom, or OnPhotonRandomJoinFailed when none fits.
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) =>
        Client.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers);

    /// <summary>Creates and joins a room (a null name: the server makes one up): OnCreatedRoom and OnJoinedRoom, or
    /// OnPhotonCreateRoomFailed.</summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
        Client.CreateRoom(roomName, roomOptions, typedLobby);

    /// <summary>Leaves the room: OnLeftRoom, then OnConnectedToMaster (or OnJoinedLobby). With becomeInactive, the actor
    /// stays in the room as inactive for the room's PlayerTtl.</summary>
    public static bool LeaveRoom(bool becomeInactive = true) => Client.LeaveRoom(becomeInactive);

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) =>
        Client.Instantiate(prefabName, position, rotation, group, null);

    /// <summary>
    /// Makes a networked object through PrefabPool (or from Resources) with a PhotonView (a fresh view id, owned by the
    /// local player, data as instantiationData), sends it OnPhotonInstantiate and has the other actors make theirs.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) =>
        Client.Instantiate(prefabName, position, rotation, group, data);

    /// <summary>Destroys a networked object here and, in a room (owner or master client only), for everyone.</summary>
    public static void Destroy(GameObject targetGo) => Client.Destroy(targetGo);

    /// <summary>Sends an event (code 0..199) to the actors the options name; false if not in a room or it can't be sent.</summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options) =>
        Client.RaiseEvent(eventCode, eventContent, sendReliable, options);

    /// <summary>The server's clock in milliseconds (an int that wraps).</summary>
    public static int ServerTimestamp => Client.ServerTimestamp;

    /// <summary>The server's clock in seconds.</summary>
    public static double time => (uint)ServerTimestamp / 1000.0;

    /// <summary>The last measured round trip to the server, in milliseconds.</summary>
    public static int GetPing() => Client.Ping;

    /// <summary>Asks the server for its time (measures the round trip again).</summary>
    public static void FetchServerTimestamp() => Client.FetchServerTimestamp();

    /// <summary>Sends what is queued for the server now instead of on the next frame.</summary>
    public static void SendOutgoingCommands() => Client.Flush();
}

/// <summary>The connection's low-level settings. The in-process connection never loses or resends anything, so these are kept only.</summary>
public class NetworkingPeer
{
    public int DisconnectTimeout { get; set; } = 10000;
    public byte QuickResendAttempts { get; set; }
    public int SentCountAllowance { get; set; } = 7;
}
