// Stands in for Photon PUN's client API: its enums and settings (DisconnectCause, PhotonTargets, ReceiverGroup,
// EventCaching, ConnectionState, ClientState, ServerSettings, GizmoType) as far as the game and this stand-in use them.
namespace ExitGames.Client.GUI
{
    public enum GizmoType { WireSphere, Sphere, WireCube, Cube }
}

/// <summary>Why a connection ended or could not be made.</summary>
public enum DisconnectCause
{
    /// <summary>The server could not be reached (here: the in-process server refuses connections).</summary>
    ExceptionOnConnect,
    /// <summary>The server ended the connection on purpose.</summary>
    DisconnectByServerLogic,
    /// <summary>The server stopped hearing from the client.</summary>
    DisconnectByServerTimeout,
    /// <summary>The client stopped hearing from the server (or stayed in the background past BackgroundTimeout).</summary>
    DisconnectByClientTimeout,
    /// <summary>The server holds as many clients as it allows.</summary>
    DisconnectByServerUserLimit,
    Exception
}

/// <summary>Who runs an RPC.</summary>
public enum PhotonTargets
{
    /// <summary>Everyone in the room; the sender runs it at once.</summary>
    All,
    /// <summary>Everyone but the sender.</summary>
    Others,
    /// <summary>The master client only.</summary>
    MasterClient,
    /// <summary>As All, and kept in the room cache for those who join later.</summary>
    AllBuffered,
    /// <summary>As Others, and kept in the room cache for those who join later.</summary>
    OthersBuffered,
    /// <summary>Everyone, the sender included, in the order the server relays it.</summary>
    AllViaServer
}

/// <summary>Who receives an event raised without TargetActors.</summary>
public enum ReceiverGroup : byte
{
    Others = 0,
    All = 1,
    MasterClient = 2
}

/// <summary>What the server does with a raised event in the room's cache.</summary>
public enum EventCaching : byte
{
    DoNotCache = 0,
    /// <summary>Removes cached events of the sender with this code (0: any code) whose Hashtable content holds the given content's key/values.</summary>
    RemoveFromRoomCache = 6,
    /// <summary>Removes the cached events of actors who are no longer in the room.</summary>
    RemoveFromRoomCacheForActorsLeft = 7,
    /// <summary>Caches the event; a later joiner gets it right after joining. Removed when the sender leaves, if the room cleans up.</summary>
    AddToRoomCache = 4,
    /// <summary>Caches the event as the room's own: it stays when the sender leaves.</summary>
    AddToRoomCacheGlobal = 5
}

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

/// <summary>The client's detailed state (PhotonNetwork.connectionStateDetailed).</summary>
public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Leaving,
    Disconnecting,
    Disconnected
}

/// <summary>Where PhotonNetwork.ConnectUsingSettings connects (PhotonNetwork.PhotonServerSettings).</summary>
public class ServerSettings
{
    public enum HostingOption { NotSet, PhotonCloud, SelfHosted }

    public HostingOption HostType = HostingOption.SelfHosted;
    public string ServerAddress = "127.0.0.1";
    public int ServerPort = 5055;
    public string AppID = "";

    public override string ToString() => $"ServerSettings: {HostType} {ServerAddress}:{ServerPort}";
}
