// Stands in for the Photon server, in process (no sockets): the server PhotonNetwork connects to, its rooms
// (custom properties, visibility, open state, max players, TTLs, event cache), matchmaking, actor numbers, the
// master client and the relay of events; what the server sends arrives on a later Engine frame.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace InProcessPhoton
{
    /// <summary>
    /// The in-process Photon server. PhotonNetwork (the local client) connects to Instance; a room plug-in takes part
    /// through ServerRoom.
    /// </summary>
    public sealed class PhotonServer
    {
        private readonly List<ServerRoom> _rooms = new List<ServerRoom>();
        private readonly List<ServerPeer> _peers = new List<ServerPeer>();

        public static PhotonServer Instance { get; private set; } = new PhotonServer();

        /// <summary>
        /// Starts a fresh server: every room and connection is dropped, what was still on its way is forgotten and the
        /// local client is left disconnected without callbacks (for tests that start from a clean slate).
        /// </summary>
        public static void Reset()
        {
            Dispatcher.Clear();
            PhotonNetwork.Client.ResetQuietly();
            Instance = new PhotonServer();
        }

        public DisconnectCause RefusalCause { get; set; } = DisconnectCause.ExceptionOnConnect;

        /// <summary>The server clock in milliseconds, from 0 with Time.unscaledTime (wraps as an int, as Photon's does).</summary>
        public int ServerTimestamp => unchecked((int)(long)Math.Round(Time.unscaledTime * 1000.0));

        /// <summary>Makes the plug-in of each new room; unset (or returning null): the room gets a plug-in that does nothing.</summary>
        public Func<ServerRoom, IRoomPlugin> PluginFactory { get; set; }

        public ServerRoom FindRoom(string name) => _rooms.FirstOrDefault(r => r.Name == name);

        internal bool Accept(ServerPeer peer, string address)
        {
            peer.IsConnected = true;
            _peers.Add(peer);
            return true;
        }

        /// <summary>The connection ends: its actor leaves the room (stays inactive if the room keeps players for a while).</summary>
        internal void Disconnected(ServerPeer peer)
        {
            if (!_peers.Remove(peer)) return;
            peer.IsConnected = false;
            if (peer.Actor != null) peer.Actor.Room.Leave(peer.Actor, true);
        }

        /// <summary>The network fails: every connection is dropped with the cause its client is told (a timeout, say).</summary>
        public void DropConnections(DisconnectCause cause)
        {
            foreach (var peer in _peers.ToList())
            {
                Disconnected(peer);
                Dispatcher.Post(() => peer.OnDisconnected(cause));
            }
        }

        internal ServerRoom CreateRoom(string name, RoomOptions options, TypedLobby lobby, bool cleanupCacheOnLeave, out short code, out string message)
        {
            code = 0;
            message = null;
            name = string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString() : name;
            if (FindRoom(name) != null)
            {
                code = ErrorCode.GameIdAlreadyExists;
                message = "A game with the specified id already exist.";
                return null;
            }
            var room = new ServerRoom(this, name, options ?? new RoomOptions(), lobby == null || lobby.IsDefault ? "" : lobby.Name, cleanupCacheOnLeave);
            _rooms.Add(room);
            room.Plugin = PluginFactory?.Invoke(room) ?? new EmptyRoomPlugin();
            Guard(() => room.Plugin.OnCreated(room));
            return room;
        }

        /// <summary>
        /// The first room (oldest first) of the default lobby that is open, visible and not full, whose max players equals
        /// maxPlayers (unless 0) and whose lobby-listed custom properties hold every expected key/value.
        /// </summary>
        internal ServerRoom FindRandomRoom(Hashtable expected, byte maxPlayers) =>
            _rooms.FirstOrDefault(r => r.LobbyName == "" && r.IsOpen && r.IsVisible && !r.IsFull && !r.IsClosed
                                       && (maxPlayers == 0 || r.MaxPlayers == maxPlayers)
                                       && (expected == null || expected.All(e => r.PropertiesListedInLobby.Contains(e.Key as string)
                                                                               && r.CustomProperties.ContainsKey(e.Key)
                                                                               && Equals(r.CustomProperties[e.Key], e.Value))));

        internal void Tick()
        {
            foreach (var room in _rooms.ToList()) room.Tick(ServerTimestamp);
        }

        internal void Closed(ServerRoom room)
        {
            _rooms.Remove(room);
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>The return codes of failed room operations (as Photon numbers them).</summary>
    public static class ErrorCode
    {
        public const short GameIdAlreadyExists = 32766;
        public const short GameFull = 32765;
        public const short GameClosed = 32764;
        public const short NoRandomMatchFound = 32760;
        public const short GameDoesNotExist = 32758;
    }

    /// <summary>
    /// Runs what the server sends on a later Engine frame: each item waits for the frame after the one it was posted in
    /// (a frame pump, PhotonHandler, runs them; items keep their order).
    /// </summary>
    internal static class Dispatcher
    {
        private static readonly Queue<(int Frame, Action Action)> Queue = new Queue<(int, Action)>();

        internal static void Post(Action action)
        {
            Queue.Enqueue((Engine.FrameCount, action));
            PhotonHandler.Ensure();
        }

        internal static void RunDue()
        {
            while (Queue.Count > 0 && Queue.Peek().Frame < Engine.FrameCount)
            {
                var item = Queue.Dequeue();
                PhotonServer.Guard(item.Action);
            }
        }

        internal static void Clear() => Queue.Clear();
    }

    /// <summary>An actor of a room: its number, name, properties, and the connection it came with (none once inactive).</summary>
    public sealed class RoomActor
    {
        internal RoomActor(ServerRoom room, int number, ServerPeer peer)
        {
            Room = room;
            ActorNumber = number;
            Peer = peer;
            NickName = peer.NickName ?? "";
            CustomProperties = (Hashtable)Wire.CopyTrusted(peer.CustomProperties);
        }

        public ServerRoom Room { get; }
        public int ActorNumber { get; }
        public string NickName { get; internal set; }
        public Hashtable CustomProperties { get; }
        public bool IsInactive { get; internal set; }
        /// <summary>The connection; null while inactive.</summary>
        public ServerPeer Peer { get; internal set; }
        internal int? InactiveUntil;

        internal ActorSnapshot Snapshot() => new ActorSnapshot
        {
            Number = ActorNumber, NickName = NickName, Properties = (Hashtable)Wire.CopyTrusted(CustomProperties), IsInactive = IsInactive
        };

        public override string ToString() => $"actor {ActorNumber} '{NickName}'" + (IsInactive ? " (inactive)" : "");
    }

    internal sealed class ActorSnapshot
    {
        public int Number;
        public string NickName;
        public Hashtable Properties;
        public bool IsInactive;
    }

    internal sealed class RoomSnapshot
    {
        public string Name;
        public int MaxPlayers;
        public bool IsOpen;
        public bool IsVisible;
        public Hashtable CustomProperties;
        public string[] LobbyProperties;
        public int MasterClientId;
        public int ActorNumber;
        public bool CleanupCacheOnLeave;
        public List<ActorSnapshot> Actors;
    }

    internal enum RoomOperation { JoinRandom, Create, Join }

    /// <summary>
    /// One side of a connection to the server: the local client (PhotonNetwork). What the server sends
    /// it arrives on a later frame through the internal On... methods.
    /// </summary>
    public abstract class ServerPeer
    {
        internal ServerPeer(PhotonServer server, string nickName)
        {
            Server = server;
            NickName = nickName ?? "";
        }

        public PhotonServer Server { get; }
        public string NickName { get; set; }
        /// <summary>The properties the peer brings into the next room it joins.</summary>
        public Hashtable CustomProperties { get; } = new Hashtable();
        public bool IsConnected { get; internal set; }
        public RoomActor Actor { get; internal set; }
        public ServerRoom Room => Actor?.Room;
        public int ActorNumber => Actor?.ActorNumber ?? 0;

        internal abstract void OnJoined(RoomSnapshot room, bool created);
        internal abstract void OnOperationFailed(RoomOperation operation, short code, string message);
        internal abstract void OnLeft();
        internal abstract void OnEvent(byte code, object content, int senderId);
        internal abstract void OnActorJoined(ActorSnapshot actor);
        internal abstract void OnActorLeft(int actorNumber, bool becameInactive);
        internal abstract void OnMasterClientSwitched(int actorNumber);
        internal abstract void OnRoomPropertiesChanged(Hashtable changed, bool? isOpen, bool? isVisible);
        internal abstract void OnActorPropertiesChanged(int actorNumber, Hashtable changed, string nickName);
        /// <summary>cause null: the peer asked to disconnect.</summary>
        internal abstract void OnDisconnected(DisconnectCause? cause);
    }
}
