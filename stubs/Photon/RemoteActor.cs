// Stands in for the Photon server (in process): RemoteActor, a party other than the local client (a test, a bot)
// connected to the in-process server; it joins rooms as an actor, raises events and records what it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace InProcessPhoton
{
    /// <summary>An event as an actor received it.</summary>
    public sealed class ReceivedEvent
    {
        internal ReceivedEvent(byte code, object content, int senderId, int frame)
        {
            Code = code;
            Content = content;
            SenderId = senderId;
            Frame = frame;
        }

        public byte Code { get; }
        public object Content { get; }
        /// <summary>The sending actor's number; 0: the server (its plug-in).</summary>
        public int SenderId { get; }
        /// <summary>The Engine frame it arrived in.</summary>
        public int Frame { get; }

        public override string ToString() => $"event {Code} from {SenderId}: {Content}";
    }

    /// <summary>An RPC another actor sent to a PhotonView.</summary>
    public sealed class RpcCall
    {
        public int ViewId { get; internal set; }
        public string MethodName { get; internal set; }
        public object[] Parameters { get; internal set; }
        public int SenderId { get; internal set; }

        public override string ToString() => $"RPC {MethodName}({string.Join(", ", Parameters ?? new object[0])}) on view {ViewId} from {SenderId}";
    }

    /// <summary>A networked object (PhotonNetwork.Instantiate) as another actor announced it.</summary>
    public sealed class NetworkObject
    {
        public int ViewId { get; internal set; }
        public string PrefabName { get; internal set; }
        public int OwnerId { get; internal set; }
        public Vector3 Position { get; internal set; }
        public Quaternion Rotation { get; internal set; }
        public object[] Data { get; internal set; }

        public override string ToString() => $"{PrefabName} view {ViewId} of actor {OwnerId}";
    }

    /// <summary>
    /// Another client of the in-process server, driven by a test or a bot. Its operations apply on the server at once;
    /// what it receives arrives on a later Engine frame, is kept in Received (RPCs, networked objects and serialized
    /// view data decoded too) and raises EventReceived.
    /// </summary>
    public sealed class RemoteActor : ServerPeer
    {
        private int _lastViewId;

        internal RemoteActor(PhotonServer server, string nickName) : base(server, nickName) { }

        public List<ReceivedEvent> Received { get; } = new List<ReceivedEvent>();
        public List<RpcCall> Rpcs { get; } = new List<RpcCall>();
        /// <summary>The networked objects of the room other actors made and did not destroy yet (by view id).</summary>
        public Dictionary<int, NetworkObject> Objects { get; } = new Dictionary<int, NetworkObject>();
        /// <summary>The last values each view's owner serialized (by view id).</summary>
        public Dictionary<int, object[]> SerializedViews { get; } = new Dictionary<int, object[]>();

        /// <summary>The code and message of the last failed room operation.</summary>
        public short LastErrorCode { get; private set; }
        public string LastErrorMessage { get; private set; }

        public event Action<ReceivedEvent> EventReceived;
        public event Action<RpcCall> RpcReceived;
        public event Action<int> ActorJoined;
        public event Action<int, bool> ActorLeft;
        public event Action<int> MasterClientSwitched;
        public event Action<Hashtable> RoomPropertiesChanged;
        public event Action<int, Hashtable> ActorPropertiesChanged;
        public event Action<DisconnectCause?> Disconnected;

        /// <summary>The user events (codes below 200) received, with this code if given.</summary>
        public IEnumerable<ReceivedEvent> Events(byte? code = null) => Received.Where(e => e.Code < 200 && (code == null || e.Code == code));

        public bool IsMasterClient => Room != null && Room.MasterClientId == ActorNumber;

        public ServerRoom CreateRoom(string name, RoomOptions options = null, bool cleanupCacheOnLeave = true)
        {
            if (!CanEnter()) return null;
            var room = Server.CreateRoom(name, options, null, cleanupCacheOnLeave, out var code, out var message);
            if (room == null) return Failed(code, message);
            return room.Join(this, true, RoomOperation.Create, out var joinCode, out var joinMessage) != null ? room : Failed(joinCode, joinMessage);
        }

        public ServerRoom JoinRoom(string name)
        {
            if (!CanEnter()) return null;
            var room = Server.FindRoom(name);
            if (room == null) return Failed(ErrorCode.GameDoesNotExist, "Game does not exist");
            return room.Join(this, false, RoomOperation.Join, out var joinCode, out var joinMessage) != null ? room : Failed(joinCode, joinMessage);
        }

        /// <summary>Joins as PhotonNetwork.JoinRandomRoom does; null (and LastErrorCode) when no room fits.</summary>
        public ServerRoom JoinRandomRoom(Hashtable expectedProperties = null, byte expectedMaxPlayers = 0)
        {
            if (!CanEnter()) return null;
            var room = Server.FindRandomRoom(expectedProperties, expectedMaxPlayers);
            if (room == null) return Failed(ErrorCode.NoRandomMatchFound, "No match found");
            return room.Join(this, false, RoomOperation.JoinRandom, out var joinCode, out var joinMessage) != null ? room : Failed(joinCode, joinMessage);
        }

        public void LeaveRoom(bool becomeInactive = false)
        {
            if (Actor == null) return;
            Actor.Room.Leave(Actor, becomeInactive);
        }

        public void Disconnect()
        {
            Server.Disconnected(this);
        }

        /// <summary>Raises an event in the room (options null: to the others), as PhotonNetwork.RaiseEvent does.</summary>
        public bool RaiseEvent(byte code, object content, RaiseEventOptions options = null)
        {
            if (Room == null) return Refused("RaiseEvent", "not in a room");
            if (!Wire.TryCopy(content, out var copy, out var error)) return Refused("RaiseEvent", error);
            Room.RaiseEvent(ActorNumber, code, copy, Clone(options));
            return true;
        }

        /// <summary>Sets (a null value removes) this actor's properties; the others are told.</summary>
        public void SetCustomProperties(Hashtable properties)
        {
            if (Room == null)
            {
                ServerRoom.Merge(CustomProperties, properties);
                return;
            }
            Room.SetActorProperties(ActorNumber, ActorNumber, (Hashtable)Wire.Copy(properties), null, null, false);
        }

        /// <summary>Sets room properties as an actor does (the others are told).</summary>
        public void SetRoomProperties(Hashtable properties) => Room?.SetProperties(ActorNumber, properties, null, null, null, false);

        /// <summary>Asks for another master client, as PhotonNetwork.SetMasterClient does.</summary>
        public bool SetMasterClient(int actorNumber) => Room != null && Room.SetMasterClient(actorNumber, Room.MasterClientId);

        /// <summary>Makes a networked object owned by this actor: the clients in the room (and later joiners) instantiate it.
        /// Returns its view id.</summary>
        public int Instantiate(string prefabName, Vector3 position, Quaternion rotation, object[] data = null)
        {
            if (Room == null) { Refused("Instantiate", "not in a room"); return 0; }
            var viewId = ActorNumber * PhotonNetwork.MAX_VIEW_IDS + _lastViewId++ % (PhotonNetwork.MAX_VIEW_IDS - 1) + 1;
            var content = PunEvent.Instantiate(prefabName, position, rotation, 0, (object[])Wire.Copy(data), viewId, Server.ServerTimestamp);
            Room.RaiseEvent(ActorNumber, PunEvent.Instantiation, content, new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache });
            return viewId;
        }

        /// <summary>Destroys a networked object of this actor (or any, as the master client) on every client.</summary>
        public void Destroy(int viewId)
        {
            if (Room == null) return;
            var owner = viewId / PhotonNetwork.MAX_VIEW_IDS;
            Room.RaiseEvent(ActorNumber, PunEvent.Instantiation, PunEvent.ViewFilter(viewId),
                new RaiseEventOptions { CachingOption = EventCaching.RemoveFromRoomCache, TargetActors = new[] { owner } });
            Room.RaiseEvent(ActorNumber, PunEvent.Destroy, PunEvent.DestroyView(viewId), null);
            Objects.Remove(viewId);
        }

        /// <summary>Calls an RPC on a PhotonView of the clients, as PhotonView.RPC does.</summary>
        public bool Rpc(int viewId, string methodName, PhotonTargets target, params object[] parameters)
        {
            if (Room == null) return Refused("RPC", "not in a room");
            if (!Wire.TryCopy(parameters ?? new object[0], out var copy, out var error)) return Refused("RPC", error);
            var content = PunEvent.CallRpc(viewId, methodName, (object[])copy, Server.ServerTimestamp);
            var options = new RaiseEventOptions();
            switch (target)
            {
                case PhotonTargets.All:
                case PhotonTargets.AllViaServer: options.Receivers = ReceiverGroup.All; break;
                case PhotonTargets.AllBuffered: options.Receivers = ReceiverGroup.All; options.CachingOption = EventCaching.AddToRoomCache; break;
                case PhotonTargets.OthersBuffered: options.CachingOption = EventCaching.AddToRoomCache; break;
                case PhotonTargets.MasterClient: options.Receivers = ReceiverGroup.MasterClient; break;
            }
            Room.RaiseEvent(ActorNumber, PunEvent.Rpc, content, options);
            return true;
        }

        /// <summary>Sends the values of a view this actor owns to the clients' copies (read by their OnPhotonSerializeView).</summary>
        public bool Serialize(int viewId, params object[] values)
        {
            if (Room == null) return Refused("Serialize", "not in a room");
            if (!Wire.TryCopy(values ?? new object[0], out var copy, out var error)) return Refused("Serialize", error);
            Room.RaiseEvent(ActorNumber, PunEvent.SendSerialize, PunEvent.Serialize(viewId, (object[])copy, Server.ServerTimestamp), null);
            return true;
        }

        private bool CanEnter()
        {
            if (!IsConnected) return Refused("room operation", "not connected");
            if (Actor != null) return Refused("room operation", $"already in room '{Room.Name}'");
            return true;
        }

        private ServerRoom Failed(short code, string message)
        {
            LastErrorCode = code;
            LastErrorMessage = message;
            return null;
        }

        private bool Refused(string what, string why)
        {
            Debug.LogError($"RemoteActor '{NickName}': {what} failed: {why}.");
            return false;
        }

        private static RaiseEventOptions Clone(RaiseEventOptions options) => options == null
            ? null
            : new RaiseEventOptions { Receivers = options.Receivers, TargetActors = options.TargetActors?.ToArray(), CachingOption = options.CachingOption };

        // ---- what the server sends (on a later frame) ----

        internal override void OnJoined(RoomSnapshot room, bool created) { }

        internal override void OnOperationFailed(RoomOperation operation, short code, string message) => Failed(code, message);

        internal override void OnLeft() { }

        internal override void OnEvent(byte code, object content, int senderId)
        {
            var received = new ReceivedEvent(code, content, senderId, Engine.FrameCount);
            Received.Add(received);
            var table = content as Hashtable;
            switch (code)
            {
                case PunEvent.Instantiation when table != null:
                    var obj = new NetworkObject
                    {
                        ViewId = PunEvent.Int(table, PunEvent.KeyViewId),
                        PrefabName = table[PunEvent.KeyPrefab] as string,
                        OwnerId = senderId,
                        Position = table[PunEvent.KeyPosition] is Vector3 p ? p : Vector3.zero,
                        Rotation = table[PunEvent.KeyRotation] is Quaternion r ? r : Quaternion.identity,
                        Data = table[PunEvent.KeyData] as object[]
                    };
                    Objects[obj.ViewId] = obj;
                    break;
                case PunEvent.Destroy when table != null:
                    Objects.Remove(PunEvent.Int(table, 0));
                    break;
                case PunEvent.Rpc when table != null:
                    var rpc = new RpcCall
                    {
                        ViewId = PunEvent.Int(table, 0),
                        MethodName = table[PunEvent.KeyMethod] as string,
                        Parameters = table[PunEvent.KeyParameters] as object[],
                        SenderId = senderId
                    };
                    Rpcs.Add(rpc);
                    RpcReceived?.Invoke(rpc);
                    break;
                case PunEvent.SendSerialize when table != null:
                    SerializedViews[PunEvent.Int(table, 0)] = table[(byte)1] as object[];
                    break;
            }
            EventReceived?.Invoke(received);
        }

        internal override void OnActorJoined(ActorSnapshot actor) => ActorJoined?.Invoke(actor.Number);

        internal override void OnActorLeft(int actorNumber, bool becameInactive) => ActorLeft?.Invoke(actorNumber, becameInactive);

        internal override void OnMasterClientSwitched(int actorNumber) => MasterClientSwitched?.Invoke(actorNumber);

        internal override void OnRoomPropertiesChanged(Hashtable changed, bool? isOpen, bool? isVisible)
        {
            if (changed != null) RoomPropertiesChanged?.Invoke(changed);
        }

        internal override void OnActorPropertiesChanged(int actorNumber, Hashtable changed, string nickName)
        {
            if (changed != null) ActorPropertiesChanged?.Invoke(actorNumber, changed);
        }

        internal override void OnDisconnected(DisconnectCause? cause) => Disconnected?.Invoke(cause);

        public override string ToString() => $"RemoteActor '{NickName}'" + (Actor != null ? $" #{ActorNumber} in '{Room.Name}'" : "");
    }
}
