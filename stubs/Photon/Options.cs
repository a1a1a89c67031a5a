// Stands in for Photon PUN's client API: RoomOptions, TypedLobby and RaiseEventOptions.
using ExitGames.Client.Photon;

/// <summary>How CreateRoom makes a room.</summary>
public class RoomOptions
{
    /// <summary>0: no limit.</summary>
    public byte MaxPlayers { get; set; }
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public Hashtable CustomRoomProperties { get; set; }
    /// <summary>The custom properties matchmaking (JoinRandomRoom) can filter on.</summary>
    public string[] CustomRoomPropertiesForLobby { get; set; } = new string[0];
    /// <summary>Milliseconds an empty room stays before it is closed.</summary>
    public int EmptyRoomTtl { get; set; }
    /// <summary>Milliseconds an actor who left as inactive (or lost the connection) stays in the room; -1: for good.</summary>
    public int PlayerTtl { get; set; }
}

/// <summary>A lobby by name; null or the default lobby is where JoinRandomRoom looks.</summary>
public class TypedLobby
{
    public string Name { get; set; } = "";

    public TypedLobby() { }
    public TypedLobby(string name) { Name = name ?? ""; }

    public bool IsDefault => string.IsNullOrEmpty(Name);

    public override string ToString() => IsDefault ? "default lobby" : $"lobby '{Name}'";
}

/// <summary>Who gets a raised event and what the room's cache does with it.</summary>
public class RaiseEventOptions
{
    /// <summary>Used when TargetActors is null.</summary>
    public ReceiverGroup Receivers;
    /// <summary>Actor numbers to send to; 0 addresses the server (the room's plug-in).</summary>
    public int[] TargetActors;
    public EventCaching CachingOption;
}
