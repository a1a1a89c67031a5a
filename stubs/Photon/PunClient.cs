// Stands in for Photon PUN's client API: the client behind PhotonNetwork (connection states, operations queued for
// the in-process server, the room as this client sees it, networked objects, RPCs, serialization, and the messages
// PUN sends to the scene's MonoBehaviours).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using InProcessPhoton;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Carries PhotonNetwork's client side without any socket: each operation is queued as a closure
/// that runs against the in-process PhotonServer only when the frame pump calls Flush, and the
/// server's answers come back through LocalPeer and Dispatcher posts a frame or more later. Every
/// answer handler first checks that the reporting peer is still _peer, so replies to a connection
/// that was dropped or replaced are ignored. State moves from PeerCreated through
/// ConnectingToMasterserver to JoinedLobby or ConnectedToMaster, then Joining, Joined and Leaving.
/// PUN's callbacks reach the scene's MonoBehaviours by reflection.
/// </summary>
internal sealed class PunClient
{
    /// <summary>
    /// The rate is fixed here at ten a second. Real PUN takes it from
    /// PhotonNetwork.sendRateOnSerialize, whose default is 10 and which the game can change.
    /// </summary>
    private const float SerializeInterval = 0.1f; // ten times a second
    private readonly List<Action> _outgoing = new List<Action>();
    private readonly Dictionary<int, PhotonView> _views = new Dictionary<int, PhotonView>();
    private readonly Dictionary<int, GameObject> _instantiated = new Dictionary<int, GameObject>();
    private LocalPeer _peer;
    private bool _linked;
    private bool _roomCleansUp;
    private int _lastViewId;
    private float _nextSerialize;
    private float? _pausedAt;

    internal ClientState State = ClientState.PeerCreated;
    internal string Address;
    internal Room CurrentRoom;
    internal int Ping;
    internal readonly PhotonPlayer LocalPlayer = new PhotonPlayer(true, -1, "");
    internal int OperationsSent;
    internal int EventsReceived;

    private PhotonServer Server => PhotonServer.Instance;

    internal bool Connected => _linked && State != ClientState.Disconnecting && State != ClientState.Disconnected;

    internal bool IsReady => State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby || State == ClientState.Joined;

    internal ConnectionState ConnectionState
    {
        get
        {
            switch (State)
            {
                case ClientState.PeerCreated:
                case ClientState.Disconnected: return ConnectionState.Disconnected;
                case ClientState.Disconnecting: return ConnectionState.Disconnecting;
                case ClientState.ConnectingToMasterserver: return _linked ? ConnectionState.Connected : ConnectionState.Connecting;
                default: return ConnectionState.Connected;
            }
        }
    }

    internal int ServerTimestamp => Server.ServerTimestamp;

    private ClientState MasterState => PhotonNetwork.autoJoinLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;

    // ---- connection ----

    internal bool Connect(string gameVersion)
    {
        if (State != ClientState.PeerCreated && State != ClientState.Disconnected)
        {
            Debug.LogWarning($"ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: {State}");
            return false;
        }
        var settings = PhotonNetwork.PhotonServerSettings;
        var address = SettingsAddress();
        if (address == null)
        {
            Debug.LogError("ConnectUsingSettings() failed: PhotonServerSettings.HostType is not set.");
            return false;
        }
        Address = address;
        Debug.Log($"PhotonNetwork: connecting to {settings.HostType} server {Address}, game version {gameVersion} (the in-process server stand-in; no socket).");
        var peer = new LocalPeer(this, Server, LocalPlayer.NickName);
        _peer = peer;
        State = ClientState.ConnectingToMasterserver;
        Send(peer, () =>
        {
            var sent = LocalMs;
            var server = peer.Server;
            var accepted = server.Accept(peer, Address);
            var cause = server.RefusalCause;
            Dispatcher.Post(() => ConnectAnswered(peer, accepted, cause, sent));
        });
        return true;
    }

    private void ConnectAnswered(LocalPeer peer, bool accepted, DisconnectCause cause, int sent)
    {
        if (peer != _peer) return;
        // Here Ping is the unscaled time between queuing the connect and its posted answer inside
        // this process, counted in whole frames' worth of milliseconds. It is not a measured
        // network round trip as in real PUN.
        Ping = LocalMs - sent;
        if (accepted && State == ClientState.Disconnecting)
        {
            _linked = true; // the disconnect queued after the connect ends it
            return;
        }
        if (!accepted)
        {
            _peer = null;
            State = ClientState.Disconnected;
            SendMonoMessage(nameof(IPunCallbacks.OnFailedToConnectToPhoton), cause);
            SendMonoMessage(nameof(IPunCallbacks.OnDisconnectedFromPhoton));
            return;
        }
        _linked = true;
        SendMonoMessage(nameof(IPunCallbacks.OnConnectedToPhoton));
        EnterMaster();
    }

    private void EnterMaster()
    {
        State = MasterState;
        if (State == ClientState.JoinedLobby)
        {
            SendMonoMessage(nameof(IPunCallbacks.OnJoinedLobby));
            SendMonoMessage(nameof(IPunCallbacks.OnReceivedRoomListUpdate));
        }
        else
        {
            SendMonoMessage(nameof(IPunCallbacks.OnConnectedToMaster));
        }
    }

    internal string SettingsAddress()
    {
        var settings = PhotonNetwork.PhotonServerSettings;
        switch (settings?.HostType)
        {
            case ServerSettings.HostingOption.SelfHosted: return $"{settings.ServerAddress}:{settings.ServerPort}";
            case ServerSettings.HostingOption.PhotonCloud: return $"ns.exitgames.com (AppId {settings.AppID})";
            default: return null;
        }
    }

    internal void Disconnect()
    {
        if (State == ClientState.PeerCreated || State == ClientState.Disconnected || State == ClientState.Disconnecting) return;
        var peer = _peer;
        State = ClientState.Disconnecting;
        Send(peer, () =>
        {
            peer.Server.Disconnected(peer);
            Dispatcher.Post(() => peer.OnDisconnected(null));
        });
    }

    internal void Disconnected(LocalPeer peer, DisconnectCause? cause)
    {
        if (peer != _peer) return;
        _peer = null;
        _linked = false;
        _outgoing.Clear();
        _pausedAt = null;
        var inRoom = CurrentRoom != null;
        if (inRoom) LeftRoomCleanup();
        State = ClientState.Disconnected;
        if (cause.HasValue) SendMonoMessage(nameof(IPunCallbacks.OnConnectionFail), cause.Value);
        // A room's cleanup tells the room is left, however it was left.
        if (inRoom) SendMonoMessage(nameof(IPunCallbacks.OnLeftRoom));
        SendMonoMessage(nameof(IPunCallbacks.OnDisconnectedFromPhoton));
    }

    /// <summary>Back to a new client: no connection, no room, no callbacks (PhotonServer.Reset).</summary>
    internal void ResetQuietly()
    {
        _peer = null;
        _linked = false;
        _outgoing.Clear();
        _pausedAt = null;
        CurrentRoom = null;
        LocalPlayer.ID = -1;
        _views.Clear();
        _instantiated.Clear();
        State = ClientState.PeerCreated;
        Address = null;
        Ping = 0;
    }

    /// <summary>
    /// Real PUN asks the server for its time so it can resync ServerTimestamp. Here ServerTimestamp
    /// always reads the in-process server's clock directly, so this call only measures Ping again.
    /// </summary>
    internal void FetchServerTimestamp()
    {
        if (!Connected) return;
        var peer = _peer;
        Send(peer, () =>
        {
            var sent = LocalMs;
            Dispatcher.Post(() => { if (peer == _peer) Ping = LocalMs - sent; });
        });
    }

    /// <summary>The application was paused or resumed (OnApplicationPause): a pause longer than BackgroundTimeout drops the connection.</summary>
    internal void Paused(bool paused)
    {
        _pausedAt = paused ? Time.unscaledTime : (float?)null;
    }

    // ---- the operations' queue: what the client sends goes to the server on the frame pump's update (or on Flush) ----

    private void Send(LocalPeer peer, Action operation)
    {
        // Unlike PUN, nothing leaves on a socket here. The closure runs on the pump's next Flush,
        // and only if the peer it was queued for is still current.
        _outgoing.Add(() => { if (peer != null && peer == _peer) operation(); });
        OperationsSent++;
        PhotonHandler.Ensure();
    }

    internal void Flush()
    {
        while (_outgoing.Count > 0)
        {
            var operation = _outgoing[0];
            _outgoing.RemoveAt(0);
            PhotonServer.Guard(operation);
        }
    }

    /// <summary>Once a frame, from the frame pump.</summary>
    internal void Update()
    {
        if (_pausedAt.HasValue && _linked && Time.unscaledTime - _pausedAt.Value > PhotonNetwork.BackgroundTimeout)
        {
            Debug.LogWarning($"PhotonNetwork: the application stayed paused more than {PhotonNetwork.BackgroundTimeout} s; the connection is dropped.");
            var peer = _peer;
            _pausedAt = null;
            peer.Server.Disconnected(peer);
            Dispatcher.Post(() => peer.OnDisconnected(DisconnectCause.DisconnectByClientTimeout));
        }
        if (State == ClientState.Joined && Time.unscaledTime >= _nextSerialize)
        {
            _nextSerialize = Time.unscaledTime + SerializeInterval;
            SerializeViews();
        }
    }

    // ---- rooms ----

    private bool CanStartRoomOperation(string operation)
    {
        if (!Connected || !IsReady || State == ClientState.Joined)
        {
            Debug.LogError($"{operation} failed. Client is not on the master server or not yet ready to call operations (state: {State}). " +
                           "Wait for OnConnectedToMaster or OnJoinedLobby.");
            return false;
        }
        return true;
    }

    internal bool JoinRandomRoom(Hashtable expected, byte maxPlayers)
    {
        if (!CanStartRoomOperation("JoinRandomRoom")) return false;
        var filter = expected == null ? null : (Hashtable)Wire.Copy(expected);
        var peer = PrepareJoin();
        Send(peer, () =>
        {
            var room = peer.Server.FindRandomRoom(filter, maxPlayers);
            if (room == null)
                Dispatcher.Post(() => peer.OnOperationFailed(RoomOperation.JoinRandom, ErrorCode.NoRandomMatchFound, "No match found"));
            else
                room.Join(peer, false, RoomOperation.JoinRandom);
        });
        return true;
    }

    internal bool CreateRoom(string name, RoomOptions options, TypedLobby lobby)
    {
        if (!CanStartRoomOperation("CreateRoom")) return false;
        options = options ?? new RoomOptions();
        if (options.CustomRoomProperties != null && !Wire.TryCopy(options.CustomRoomProperties, out _, out var error))
        {
            Debug.LogError("CreateRoom failed: " + error);
            return false;
        }
        var copy = new RoomOptions
        {
            MaxPlayers = options.MaxPlayers, IsOpen = options.IsOpen, IsVisible = options.IsVisible,
            CustomRoomProperties = options.CustomRoomProperties == null ? null : (Hashtable)Wire.Copy(options.CustomRoomProperties),
            CustomRoomPropertiesForLobby = options.CustomRoomPropertiesForLobby?.ToArray(),
            EmptyRoomTtl = options.EmptyRoomTtl, PlayerTtl = options.PlayerTtl
        };
        var cleanup = PhotonNetwork.autoCleanUpPlayerObjects;
        var peer = PrepareJoin();
        Send(peer, () =>
        {
            var room = peer.Server.CreateRoom(name, copy, lobby, cleanup, out var code, out var message);
            if (room == null)
                Dispatcher.Post(() => peer.OnOperationFailed(RoomOperation.Create, code, message));
            else
                room.Join(peer, true, RoomOperation.Create);
        });
        return true;
    }

    /// <summary>The join takes the local player's name and properties as they are now.</summary>
    private LocalPeer PrepareJoin()
    {
        State = ClientState.Joining;
        _peer.NickName = LocalPlayer.NickName;
        _peer.CustomProperties.Clear();
        _peer.CustomProperties.Merged(Wire.Copy(LocalPlayer.CustomProperties) as Hashtable);
        return _peer;
    }

    internal void Joined(LocalPeer peer, RoomSnapshot snapshot, bool created)
    {
        if (peer != _peer || State != ClientState.Joining) return;
        State = ClientState.Joined;
        LocalPlayer.ID = snapshot.ActorNumber;
        LocalPlayer.IsInactive = false;
        var room = new Room(snapshot.Name, snapshot.MaxPlayers, snapshot.IsOpen, snapshot.IsVisible, snapshot.CustomProperties, snapshot.LobbyProperties)
        {
            MasterClientId = snapshot.MasterClientId
        };
        foreach (var actor in snapshot.Actors)
        {
            var player = actor.Number == snapshot.ActorNumber ? LocalPlayer : new PhotonPlayer(false, actor.Number, actor.NickName);
            if (!player.IsLocal) player.CustomProperties = actor.Properties;
            player.IsInactive = actor.IsInactive;
            room.PlayersById[actor.Number] = player;
        }
        CurrentRoom = room;
        _roomCleansUp = snapshot.CleanupCacheOnLeave;
        _lastViewId = 0;
        _nextSerialize = Time.unscaledTime;
        if (created) SendMonoMessage(nameof(IPunCallbacks.OnCreatedRoom));
        SendMonoMessage(nameof(IPunCallbacks.OnJoinedRoom));
    }

    internal void OperationFailed(LocalPeer peer, RoomOperation operation, short code, string message)
    {
        if (peer != _peer) return;
        if (State == ClientState.Joining) State = MasterState;
        var codeAndMsg = new object[] { code, message };
        switch (operation)
        {
            case RoomOperation.JoinRandom:
                SendMonoMessage(nameof(IPunCallbacks.OnPhotonRandomJoinFailed), (object)codeAndMsg);
                break;
            case RoomOperation.Create:
                SendMonoMessage(nameof(IPunCallbacks.OnPhotonCreateRoomFailed), (object)codeAndMsg);
                break;
            default:
                SendMonoMessage(nameof(IPunCallbacks.OnPhotonJoinRoomFailed), (object)codeAndMsg);
                break;
        }
    }

    internal bool LeaveRoom(bool becomeInactive)
    {
        if (State != ClientState.Joined)
        {
            Debug.LogWarning($"PhotonNetwork.LeaveRoom() failed: not in a room (state: {State}).");
            return false;
        }
        var peer = _peer;
        State = ClientState.Leaving;
        Send(peer, () =>
        {
            var actor = peer.Actor;
            actor?.Room.Leave(actor, becomeInactive);
            Dispatcher.Post(peer.OnLeft);
        });
        return true;
    }

    internal void Left(LocalPeer peer)
    {
        if (peer != _peer || State != ClientState.Leaving) return;
        LeftRoomCleanup();
        State = ClientState.ConnectingToMasterserver;
        SendMonoMessage(nameof(IPunCallbacks.OnLeftRoom));
        // Back on the master server a frame later, as after a reconnect.
        Dispatcher.Post(() => { if (peer == _peer && State == ClientState.ConnectingToMasterserver) EnterMaster(); });
    }

    private void LeftRoomCleanup()
    {
        if (_roomCleansUp)
            foreach (var pair in LiveInstantiated())
                DestroyLocal(pair.Key, pair.Value);
        CurrentRoom = null;
        LocalPlayer.ID = -1;
    }

    internal PhotonPlayer FindPlayer(int actorNumber)
    {
        if (CurrentRoom != null) return CurrentRoom.PlayersById.TryGetValue(actorNumber, out var player) ? player : null;
        return actorNumber == LocalPlayer.ID && actorNumber > 0 ? LocalPlayer : null;
    }

    internal bool SetMasterClient(PhotonPlayer player)
    {
        if (State != ClientState.Joined || player == null) return false;
        var peer = _peer;
        var expected = CurrentRoom.MasterClientId;
        var id = player.ID;
        Send(peer, () => peer.Room?.SetMasterClient(id, expected));
        return true;
    }

    internal void ActorJoined(LocalPeer peer, ActorSnapshot actor)
    {
        if (peer != _peer || CurrentRoom == null) return;
        var player = new PhotonPlayer(false, actor.Number, actor.NickName) { CustomProperties = actor.Properties, IsInactive = actor.IsInactive };
        CurrentRoom.PlayersById[actor.Number] = player;
        SendMonoMessage(nameof(IPunCallbacks.OnPhotonPlayerConnected), player);
    }

    internal void ActorLeft(LocalPeer peer, int actorNumber, bool becameInactive)
    {
        if (peer != _peer || CurrentRoom == null || !CurrentRoom.PlayersById.TryGetValue(actorNumber, out var player)) return;
        if (becameInactive)
        {
            player.IsInactive = true;
            SendMonoMessage(nameof(IPunCallbacks.OnPhotonPlayerActivityChanged), player);
            return;
        }
        CurrentRoom.PlayersById.Remove(actorNumber);
        if (_roomCleansUp)
            foreach (var pair in LiveInstantiated())
                if (pair.Key / PhotonNetwork.MAX_VIEW_IDS == actorNumber) DestroyLocal(pair.Key, pair.Value);
        SendMonoMessage(nameof(IPunCallbacks.OnPhotonPlayerDisconnected), player);
    }

    internal void MasterClientSwitched(LocalPeer peer, int actorNumber)
    {
        if (peer != _peer || CurrentRoom == null) return;
        CurrentRoom.MasterClientId = actorNumber;
        SendMonoMessage(nameof(IPunCallbacks.OnMasterClientSwitched), FindPlayer(actorNumber));
    }

    // ---- properties ----

    internal void SetPlayerProperties(PhotonPlayer player, Hashtable properties, Hashtable expected)
    {
        if (properties == null || properties.Count == 0) return;
        if (!Wire.TryCopy(properties, out var copy, out var error))
        {
            Debug.LogError("SetCustomProperties failed: " + error);
            return;
        }
        if (State != ClientState.Joined)
        {
            if (player.IsLocal) ServerRoom.Merge(player.CustomProperties, (Hashtable)copy);
            return;
        }
        if (expected == null)
        {
            ServerRoom.Merge(player.CustomProperties, properties);
            SendMonoMessage(nameof(IPunCallbacks.OnPhotonPlayerPropertiesChanged), (object)new object[] { player, properties });
        }
        var peer = _peer;
        var id = player.ID;
        var check = expected == null ? null : (Hashtable)Wire.Copy(expected);
        Send(peer, () => peer.Room?.SetActorProperties(peer.ActorNumber, id, (Hashtable)copy, check, null, check != null));
    }

    internal void NickNameChanged(PhotonPlayer player)
    {
        if (State != ClientState.Joined) return;
        var peer = _peer;
        var name = player.NickName;
        Send(peer, () => peer.Room?.SetActorProperties(peer.ActorNumber, peer.ActorNumber, null, null, name, false));
    }

    internal void ActorPropertiesChanged(LocalPeer peer, int actorNumber, Hashtable changed, string nickName)
    {
        if (peer != _peer || CurrentRoom == null) return;
        var player = FindPlayer(actorNumber);
        if (player == null) return;
        if (nickName != null && !player.IsLocal) player.NickName = nickName;
        if (changed == null) return;
        ServerRoom.Merge(player.CustomProperties, changed);
        SendMonoMessage(nameof(IPunCallbacks.OnPhotonPlayerPropertiesChanged), (object)new object[] { player, changed });
    }

    internal void SetRoomProperties(Room room, Hashtable properties, Hashtable expected)
    {
        if (properties == null || properties.Count == 0 || room != CurrentRoom || State != ClientState.Joined) return;
        if (!Wire.TryCopy(properties, out var copy, out var error))
        {
            Debug.LogError("SetCustomProperties failed: " + error);
            return;
        }
        if (expected == null)
        {
            ServerRoom.Merge(room.CustomProperties, properties);
            SendMonoMessage(nameof(IPunCallbacks.OnPhotonCustomRoomPropertiesChanged), properties);
        }
        var peer = _peer;
        var check = expected == null ? null : (Hashtable)Wire.Copy(expected);
        Send(peer, () => peer.Room?.SetProperties(peer.ActorNumber, (Hashtable)copy, check, null, null, check != null));
    }

    internal void SetRoomFlags(Room room, bool? open, bool? visible)
    {
        if (room != CurrentRoom || State != ClientState.Joined) return;
        var peer = _peer;
        Send(peer, () => peer.Room?.SetProperties(peer.ActorNumber, null, null, open, visible, false));
    }

    internal void RoomPropertiesChanged(LocalPeer peer, Hashtable changed, bool? open, bool? visible)
    {
        if (peer != _peer || CurrentRoom == null) return;
        CurrentRoom.SetFlagsQuietly(open, visible);
        if (changed == null) return;
        ServerRoom.Merge(CurrentRoom.CustomProperties, changed);
        SendMonoMessage(nameof(IPunCallbacks.OnPhotonCustomRoomPropertiesChanged), changed);
    }

    // ---- events ----

    internal bool RaiseEvent(byte code, object content, bool reliable, RaiseEventOptions options)
    {
        if (State != ClientState.Joined || code >= 200)
        {
            Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
            return false;
        }
        if (!Wire.TryCopy(content, out var copy, out var error))
        {
            Debug.LogError($"RaiseEvent({code}) failed: {error}");
            return false;
        }
        RaiseInternal(code, copy, Clone(options));
        return true;
    }

    private void RaiseInternal(byte code, object content, RaiseEventOptions options)
    {
        var peer = _peer;
        Send(peer, () => peer.Room?.RaiseEvent(peer.ActorNumber, code, content, options));
    }

    private static RaiseEventOptions Clone(RaiseEventOptions options) => options == null
        ? new RaiseEventOptions()
        : new RaiseEventOptions { Receivers = options.Receivers, TargetActors = options.TargetActors?.ToArray(), CachingOption = options.CachingOption };

    internal void EventArrived(LocalPeer peer, byte code, object content, int senderId)
    {
        if (peer != _peer || State != ClientState.Joined) return;
        EventsReceived++;
        if (code < 200)
        {
            var handlers = PhotonNetwork.OnEventCall;
            if (handlers == null) return;
            foreach (PhotonNetwork.EventCallback handler in handlers.GetInvocationList())
            {
                try { handler(code, content, senderId); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return;
        }
        var table = content as Hashtable;
        if (table == null) return;
        var sender = FindPlayer(senderId);
        switch (code)
        {
            case PunEvent.Instantiation:
                var viewId = PunEvent.Int(table, PunEvent.KeyViewId);
                if (FindView(viewId) != null)
                {
                    Debug.LogWarning($"Received an instantiation for view {viewId}, which exists already.");
                    return;
                }
                CreateLocal(table[PunEvent.KeyPrefab] as string,
                    table[PunEvent.KeyPosition] is Vector3 position ? position : Vector3.zero,
                    table[PunEvent.KeyRotation] is Quaternion rotation ? rotation : Quaternion.identity,
                    senderId, viewId, table[PunEvent.KeyData] as object[], sender, PunEvent.Int(table, PunEvent.KeyTime));
                break;
            case PunEvent.Destroy:
                var id = PunEvent.Int(table, 0);
                var view = FindView(id);
                if (view != null) DestroyLocal(id, view.gameObject);
                break;
            case PunEvent.Rpc:
                var target = FindView(PunEvent.Int(table, 0));
                var method = table[PunEvent.KeyMethod] as string;
                if (target == null)
                {
                    Debug.LogWarning($"Received RPC \"{method}\" for viewID {PunEvent.Int(table, 0)} but this PhotonView does not exist!");
                    return;
                }
                target.ExecuteRpc(method, table[PunEvent.KeyParameters] as object[] ?? new object[0],
                    new PhotonMessageInfo(sender, PunEvent.Int(table, 3), target));
                break;
            case PunEvent.SendSerialize:
                var observedView = FindView(PunEvent.Int(table, 0));
                if (observedView == null || observedView.isMine) return;
                var stream = new PhotonStream(false, table[(byte)1] as object[]);
                var info = new PhotonMessageInfo(sender, PunEvent.Int(table, 2), observedView);
                foreach (var observed in observedView.ObservedComponents.OfType<IPunObservable>().ToList())
                {
                    try { observed.OnPhotonSerializeView(stream, info); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                break;
        }
    }

    // ---- networked objects ----

    internal void RegisterView(PhotonView view)
    {
        if (view.viewID <= 0) return;
        if (_views.TryGetValue(view.viewID, out var existing) && existing != null && existing != view)
            Debug.LogError($"PhotonView ID duplicate found: {view.viewID}. The new view on {view.gameObject?.name} replaces the one on {existing.gameObject?.name}.");
        _views[view.viewID] = view;
    }

    internal void UnregisterView(PhotonView view)
    {
        if (view.viewID > 0 && _views.TryGetValue(view.viewID, out var registered) && ReferenceEquals(registered, view)) _views.Remove(view.viewID);
    }

    internal PhotonView FindView(int viewId) => _views.TryGetValue(viewId, out var view) && view != null ? view : null;

    private int AllocateViewId()
    {
        for (var i = 0; i < PhotonNetwork.MAX_VIEW_IDS - 1; i++)
        {
            _lastViewId = _lastViewId % (PhotonNetwork.MAX_VIEW_IDS - 1) + 1;
            var id = LocalPlayer.ID * PhotonNetwork.MAX_VIEW_IDS + _lastViewId;
            if (FindView(id) == null) return id;
        }
        throw new InvalidOperationException($"All {PhotonNetwork.MAX_VIEW_IDS - 1} view ids of actor {LocalPlayer.ID} are in use.");
    }

    internal GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (State != ClientState.Joined)
        {
            Debug.LogError($"Failed to Instantiate prefab: {prefabName}. Client should be in a room. Current connectionStateDetailed: {State}");
            return null;
        }
        if (!Wire.TryCopy(data, out var dataCopy, out var error))
        {
            Debug.LogError($"Failed to Instantiate prefab: {prefabName}. {error}");
            return null;
        }
        var viewId = AllocateViewId();
        var time = ServerTimestamp;
        var go = CreateLocal(prefabName, position, rotation, LocalPlayer.ID, viewId, data, LocalPlayer, time);
        if (go == null) return null;
        RaiseInternal(PunEvent.Instantiation, PunEvent.Instantiate(prefabName, position, rotation, group, (object[])dataCopy, viewId, time),
            new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache });
        return go;
    }

    private GameObject CreateLocal(string prefabName, Vector3 position, Quaternion rotation, int ownerId, int viewId, object[] data,
        PhotonPlayer sender, int time)
    {
        GameObject go;
        if (PhotonNetwork.PrefabPool != null)
        {
            go = PhotonNetwork.PrefabPool.Instantiate(prefabName, position, rotation);
        }
        else
        {
            var prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError($"PhotonNetwork error: Could not Instantiate the prefab [{prefabName}]. Please verify you have this gameobject in a Resources folder.");
                return null;
            }
            go = Object.Instantiate(prefab, position, rotation);
        }
        if (go == null)
        {
            Debug.LogError($"PhotonNetwork error: the PrefabPool gave no GameObject for [{prefabName}].");
            return null;
        }
        var view = go.GetComponent<PhotonView>() ?? go.AddComponent<PhotonView>();
        view.viewID = 0;
        view.ownerId = ownerId;
        view.viewID = viewId;
        view.instantiationData = data;
        if (view.ObservedComponents.Count == 0 || view.ObservedComponents.All(c => c == null))
            view.ObservedComponents = go.GetComponents<MonoBehaviour>().Where(b => b is IPunObservable).Cast<Component>().ToList();
        view.RefreshRpcMonoBehaviourCache();
        foreach (var reused in _instantiated.Where(p => ReferenceEquals(p.Value, go)).Select(p => p.Key).ToList()) _instantiated.Remove(reused);
        _instantiated[viewId] = go;
        var info = new PhotonMessageInfo(sender, time, view);
        foreach (var behaviour in go.GetComponents<MonoBehaviour>())
            Invoke(behaviour, nameof(IPunCallbacks.OnPhotonInstantiate), new object[] { info });
        return go;
    }

    internal void Destroy(GameObject go)
    {
        if (go == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it is null.");
            return;
        }
        var view = go.GetComponent<PhotonView>();
        if (view == null)
        {
            Debug.LogError($"Failed to 'network-remove' GameObject because has no PhotonView components: {go.name}");
            return;
        }
        var viewId = view.viewID;
        if (State == ClientState.Joined && viewId > 0)
        {
            if (!view.isMine && !PhotonNetwork.isMasterClient)
            {
                Debug.LogError($"Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: {view}");
                return;
            }
            RaiseInternal(PunEvent.Instantiation, PunEvent.ViewFilter(viewId),
                new RaiseEventOptions { CachingOption = EventCaching.RemoveFromRoomCache, TargetActors = new[] { viewId / PhotonNetwork.MAX_VIEW_IDS } });
            RaiseInternal(PunEvent.Destroy, PunEvent.DestroyView(viewId), new RaiseEventOptions());
        }
        DestroyLocal(viewId, go);
    }

    /// <summary>The networked objects still standing under their view id (a pool may have taken one back and reused it).</summary>
    private List<KeyValuePair<int, GameObject>> LiveInstantiated()
    {
        foreach (var stale in _instantiated.Where(p => p.Value == null || p.Value.GetComponent<PhotonView>()?.viewID != p.Key).Select(p => p.Key).ToList())
            _instantiated.Remove(stale);
        return _instantiated.ToList();
    }

    private void DestroyLocal(int viewId, GameObject go)
    {
        _instantiated.Remove(viewId);
        if (go == null) return;
        var view = go.GetComponent<PhotonView>();
        if (view != null) UnregisterView(view);
        if (PhotonNetwork.PrefabPool != null) PhotonNetwork.PrefabPool.Destroy(go);
        else Object.Destroy(go);
    }

    // ---- RPCs and serialization ----

    internal void Rpc(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        var time = ServerTimestamp;
        var info = new PhotonMessageInfo(LocalPlayer, time, view);
        var local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered
                    || target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient;
        if (State != ClientState.Joined)
        {
            Debug.LogWarning($"RPCs can only be sent in rooms. Call of \"{methodName}\" gets executed locally only, if at all.");
            if (local || target == PhotonTargets.AllViaServer) view.ExecuteRpc(methodName, parameters, info);
            return;
        }
        if (view.viewID <= 0)
        {
            Debug.LogError($"Illegal view ID: {view.viewID} method: {methodName} GO: {view.gameObject.name}");
            return;
        }
        if (!Wire.TryCopy(parameters, out var copy, out var error))
        {
            Debug.LogError($"RPC \"{methodName}\" failed: {error}");
            return;
        }
        if (local) view.ExecuteRpc(methodName, parameters, info);
        var options = new RaiseEventOptions();
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.Others: break;
            case PhotonTargets.AllBuffered:
            case PhotonTargets.OthersBuffered: options.CachingOption = EventCaching.AddToRoomCache; break;
            case PhotonTargets.AllViaServer: options.Receivers = ReceiverGroup.All; break;
            case PhotonTargets.MasterClient:
                if (PhotonNetwork.isMasterClient) return;
                options.Receivers = ReceiverGroup.MasterClient;
                break;
        }
        RaiseInternal(PunEvent.Rpc, PunEvent.CallRpc(view.viewID, methodName, (object[])copy, time), options);
    }

    /// <summary>The owner's observed components write their values; the others' copies get them (only when someone else is in the room).</summary>
    private void SerializeViews()
    {
        if (CurrentRoom == null || CurrentRoom.Players.Count(p => !p.IsInactive) < 2) return;
        foreach (var view in _views.Values.ToList())
        {
            if (view == null || !view.isMine || !view.gameObject.activeInHierarchy) continue;
            var observed = view.ObservedComponents.OfType<IPunObservable>().ToList();
            if (observed.Count == 0) continue;
            var stream = new PhotonStream(true, null);
            var time = ServerTimestamp;
            var info = new PhotonMessageInfo(LocalPlayer, time, view);
            foreach (var component in observed)
            {
                try { component.OnPhotonSerializeView(stream, info); }
                catch (Exception e) { Debug.LogException(e); }
            }
            if (stream.Count == 0) continue;
            if (!Wire.TryCopy(stream.ToArray(), out var values, out var error))
            {
                Debug.LogError($"OnPhotonSerializeView of view {view.viewID} wrote what can't be sent: {error}");
                continue;
            }
            RaiseInternal(PunEvent.SendSerialize, PunEvent.Serialize(view.viewID, (object[])values, time), new RaiseEventOptions());
        }
    }

    // ---- the messages PUN sends to MonoBehaviours ----

    private static readonly Dictionary<string, MethodInfo> CallbackMethods =
        typeof(IPunCallbacks).GetMethods().ToDictionary(m => m.Name);

    private static readonly Dictionary<(Type, string), MethodInfo> MethodCache = new Dictionary<(Type, string), MethodInfo>();

    /// <summary>Sends the message to every MonoBehaviour of the scene's active GameObjects that implements it.</summary>
    internal static void SendMonoMessage(string message, params object[] args)
    {
        foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            if (behaviour) Invoke(behaviour, message, args);
    }

    private static void Invoke(MonoBehaviour behaviour, string message, object[] args)
    {
        MethodInfo method;
        if (behaviour is IPunCallbacks && CallbackMethods.TryGetValue(message, out var callback)) method = callback;
        else method = Find(behaviour.GetType(), message);
        if (method == null) return;
        var parameters = method.GetParameters();
        if (parameters.Length != 0 && parameters.Length != args.Length)
        {
            Debug.LogError($"{behaviour.GetType().Name}.{message} takes {parameters.Length} parameters; PUN sends {args.Length}.");
            return;
        }
        try { method.Invoke(behaviour, parameters.Length == 0 ? null : args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        catch (ArgumentException e) { Debug.LogError($"{behaviour.GetType().Name}.{message}: {e.Message}"); }
    }

    private static MethodInfo Find(Type type, string name)
    {
        if (MethodCache.TryGetValue((type, name), out var found)) return found;
        for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == name);
        return MethodCache[(type, name)] = found;
    }

    private static int LocalMs => (int)(long)Math.Round(Time.unscaledTime * 1000.0);
}

/// <summary>The in-process server's side of the local client's connection: hands what the server sends to PunClient.</summary>
internal sealed class LocalPeer : ServerPeer
{
    private readonly PunClient _client;

    internal LocalPeer(PunClient client, PhotonServer server, string nickName) : base(server, nickName) { _client = client; }

    internal override void OnJoined(RoomSnapshot room, bool created) => _client.Joined(this, room, created);
    internal override void OnOperationFailed(RoomOperation operation, short code, string message) => _client.OperationFailed(this, operation, code, message);
    internal override void OnLeft() => _client.Left(this);
    internal override void OnEvent(byte code, object content, int senderId) => _client.EventArrived(this, code, content, senderId);
    internal override void OnActorJoined(ActorSnapshot actor) => _client.ActorJoined(this, actor);
    internal override void OnActorLeft(int actorNumber, bool becameInactive) => _client.ActorLeft(this, actorNumber, becameInactive);
    internal override void OnMasterClientSwitched(int actorNumber) => _client.MasterClientSwitched(this, actorNumber);
    internal override void OnRoomPropertiesChanged(Hashtable changed, bool? isOpen, bool? isVisible) => _client.RoomPropertiesChanged(this, changed, isOpen, isVisible);
    internal override void OnActorPropertiesChanged(int actorNumber, Hashtable changed, string nickName) => _client.ActorPropertiesChanged(this, actorNumber, changed, nickName);
    internal override void OnDisconnected(DisconnectCause? cause) => _client.Disconnected(this, cause);

    public override string ToString() => "local client" + (Actor != null ? $" #{ActorNumber} in '{Room.Name}'" : "");
}

/// <summary>The frame pump: on each Engine frame it hands over what the server sent, runs the server's timers and the
/// client's sending (queued operations, serialization), and watches the application's pauses.</summary>
internal sealed class PhotonHandler : MonoBehaviour
{
    private static PhotonHandler _instance;

    internal static void Ensure()
    {
        if (_instance) return;
        var go = new GameObject("PhotonMono") { hideFlags = HideFlags.HideInHierarchy };
        DontDestroyOnLoad(go);
        _instance = go.AddComponent<PhotonHandler>();
    }

    private void Update()
    {
        Dispatcher.RunDue();
        PhotonServer.Instance.Tick();
        PhotonNetwork.Client.Update();
        PhotonNetwork.Client.Flush();
    }

    private void OnApplicationPause(bool pause) => PhotonNetwork.Client.Paused(pause);
}
