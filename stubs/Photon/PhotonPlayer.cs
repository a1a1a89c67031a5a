// Stands in for Photon PUN's client API: PhotonPlayer (an actor of the room as this client sees it) and Room
// (the room this client is in). Changes made here go to the in-process server, which tells the other actors.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    private string _nickName = "";

    internal PhotonPlayer(bool isLocal, int id, string nickName)
    {
        IsLocal = isLocal;
        ID = id;
        _nickName = nickName ?? "";
    }

    /// <summary>The actor number in the room; -1 for the local player outside a room.</summary>
    public int ID { get; internal set; }

    public bool IsLocal { get; }

    /// <summary>True while the actor is still in the room but away (left as inactive or lost the connection).</summary>
    public bool IsInactive { get; internal set; }

    public Hashtable CustomProperties { get; internal set; } = new Hashtable();

    public string NickName
    {
        get => _nickName;
        set
        {
            if (_nickName == value) return;
            _nickName = value ?? "";
            if (IsLocal) PhotonNetwork.Client.NickNameChanged(this);
        }
    }

    public string name
    {
        get => NickName;
        set => NickName = value;
    }

    public bool IsMasterClient => PhotonNetwork.inRoom && PhotonNetwork.room.MasterClientId == ID;

    /// <summary>
    /// Sets (a null value removes) the given keys here at once and, in a room, on the server, which tells the
    /// other actors. With expectedValues, the server applies the change only if the properties hold them.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false) =>
        PhotonNetwork.Client.SetPlayerProperties(this, propertiesToSet, expectedValues);

    /// <summary>The player of the room with the next higher actor number, wrapping round to the lowest.</summary>
    public PhotonPlayer GetNext() => GetNextFor(ID);

    private static PhotonPlayer GetNextFor(int currentPlayerId)
    {
        var room = PhotonNetwork.room;
        if (room == null) return null;
        var ordered = room.Players.OrderBy(p => p.ID).ToList();
        return ordered.FirstOrDefault(p => p.ID > currentPlayerId) ?? ordered.FirstOrDefault();
    }

    public override string ToString() => $"#{ID:00} '{NickName}'" + (IsInactive ? " (inactive)" : "") + (IsMasterClient ? " (master)" : "");
}

public class Room
{
    private bool _isOpen;
    private bool _isVisible;
    internal readonly Dictionary<int, PhotonPlayer> PlayersById = new Dictionary<int, PhotonPlayer>();

    internal Room(string name, int maxPlayers, bool isOpen, bool isVisible, Hashtable customProperties, string[] lobbyProperties)
    {
        Name = name;
        MaxPlayers = maxPlayers;
        _isOpen = isOpen;
        _isVisible = isVisible;
        CustomProperties = customProperties ?? new Hashtable();
        PropertiesListedInLobby = lobbyProperties ?? new string[0];
    }

    public string Name { get; }

    /// <summary>0: no limit.</summary>
    public int MaxPlayers { get; internal set; }

    /// <summary>All actors of the room, inactive ones included.</summary>
    public int PlayerCount => PlayersById.Count;

    public Hashtable CustomProperties { get; internal set; }

    public string[] PropertiesListedInLobby { get; internal set; }

    internal int MasterClientId;

    internal IEnumerable<PhotonPlayer> Players => PlayersById.Values;

    /// <summary>A closed room takes no one new; setting it tells the server.</summary>
    public bool IsOpen
    {
        get => _isOpen;
        set
        {
            if (_isOpen == value) return;
            _isOpen = value;
            PhotonNetwork.Client.SetRoomFlags(this, value, null);
        }
    }

    /// <summary>An invisible room is left out of matchmaking; setting it tells the server.</summary>
    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            if (_isVisible == value) return;
            _isVisible = value;
            PhotonNetwork.Client.SetRoomFlags(this, null, value);
        }
    }

    internal void SetFlagsQuietly(bool? open, bool? visible)
    {
        if (open.HasValue) _isOpen = open.Value;
        if (visible.HasValue) _isVisible = visible.Value;
    }

    /// <summary>Sets (a null value removes) the given keys here at once and on the server, which tells the other actors.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false) =>
        PhotonNetwork.Client.SetRoomProperties(this, propertiesToSet, expectedValues);

    public override string ToString() =>
        $"Room: '{Name}' {(_isVisible ? "visible" : "hidden")},{(_isOpen ? "open" : "closed")} {PlayerCount}/{MaxPlayers} players.";
}
