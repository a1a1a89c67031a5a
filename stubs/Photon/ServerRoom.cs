// Stands in for the Photon server (in process): a room of the server with its actors, master client, properties,
// event relay and cache, TTLs, timers and the room plug-in hook.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace InProcessPhoton
{
    /// <summary>A cached event: a later joiner gets it right after joining.</summary>
    public sealed class CachedEvent
    {
        internal CachedEvent(int sender, byte code, object content, bool global)
        {
            SenderActor = sender;
            Code = code;
            Content = content;
            Global = global;
        }

        public int SenderActor { get; }
        public byte Code { get; }
        public object Content { get; }
        /// <summary>Kept when the sender leaves.</summary>
        public bool Global { get; }
    }

    public sealed class ServerRoom
    {
        private readonly List<RoomActor> _actors = new List<RoomActor>();
        private readonly List<CachedEvent> _cache = new List<CachedEvent>();
        private readonly List<Timer> _timers = new List<Timer>();
        private int _nextActorNumber = 1;
        private bool _isOpen;
        private bool _isVisible;
        private int? _closeAt;

        private sealed class Timer
        {
            public int Due;
            public int Interval;
            public Action Callback;
        }

        internal ServerRoom(PhotonServer server, string name, RoomOptions options, string lobbyName, bool cleanupCacheOnLeave)
        {
            Server = server;
            Name = name;
            LobbyName = lobbyName;
            MaxPlayers = options.MaxPlayers;
            _isOpen = options.IsOpen;
            _isVisible = options.IsVisible;
            CustomProperties = options.CustomRoomProperties == null ? new Hashtable() : (Hashtable)Wire.CopyTrusted(options.CustomRoomProperties);
            foreach (var key in CustomProperties.Where(p => p.Value == null).Select(p => p.Key).ToList()) CustomProperties.Remove(key);
            PropertiesListedInLobby = (options.CustomRoomPropertiesForLobby ?? new string[0]).ToArray();
            EmptyRoomTtl = options.EmptyRoomTtl;
            PlayerTtl = options.PlayerTtl;
            CleanupCacheOnLeave = cleanupCacheOnLeave;
        }

        public PhotonServer Server { get; }
        public string Name { get; }
        /// <summary>"" for the default lobby (the one JoinRandomRoom searches).</summary>
        public string LobbyName { get; }
        /// <summary>0: no limit.</summary>
        public int MaxPlayers { get; }
        public string[] PropertiesListedInLobby { get; }
        public int EmptyRoomTtl { get; }
        public int PlayerTtl { get; }
        /// <summary>Cached events of an actor who leaves are dropped (set from the creator's PhotonNetwork.autoCleanUpPlayerObjects).</summary>
        public bool CleanupCacheOnLeave { get; }
        /// <summary>The room's properties (change them with SetCustomProperties, which tells the actors).</summary>
        public Hashtable CustomProperties { get; }
        public bool IsClosed { get; private set; }
        public IRoomPlugin Plugin { get; set; }

        public IReadOnlyList<RoomActor> Actors => _actors;
        public IEnumerable<RoomActor> ActiveActors => _actors.Where(a => !a.IsInactive);
        /// <summary>All actors, inactive ones included.</summary>
        public int PlayerCount => _actors.Count;
        public bool IsFull => MaxPlayers > 0 && _actors.Count >= MaxPlayers;
        public int MasterClientId { get; private set; }

        public RoomActor GetActor(int actorNumber) => _actors.FirstOrDefault(a => a.ActorNumber == actorNumber);

        /// <summary>Setting it tells the actors.</summary>
        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperties(0, null, null, value, null, true);
        }

        /// <summary>Setting it tells the actors.</summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperties(0, null, null, null, value, true);
        }

        /// <summary>Sets (a null value removes) room properties from the server side and tells every actor.</summary>
        public void SetCustomProperties(Hashtable properties) => SetProperties(0, properties, null, null, null, true);

        /// <summary>Makes an active actor the master client and tells every actor.</summary>
        public bool SetMasterClient(int actorNumber) => SetMasterClient(actorNumber, null);

        /// <summary>Sends an event from the server (senderActor 0) or in an actor's name to the given actors.</summary>
        public void SendEvent(byte code, object content, IEnumerable<int> targetActors, int senderActor = 0)
        {
            var copy = Wire.Copy(content);
            foreach (var number in targetActors.Distinct())
            {
                var actor = GetActor(number);
                if (actor != null && !actor.IsInactive) Deliver(actor, code, copy, senderActor);
            }
        }

        /// <summary>Sends an event from the server (senderActor 0) or in an actor's name to every active actor.</summary>
        public void BroadcastEvent(byte code, object content, int senderActor = 0) =>
            SendEvent(code, content, ActiveActors.Select(a => a.ActorNumber).ToList(), senderActor);

        /// <summary>Runs the callback on the frame loop after dueTimeMs of server time, then every intervalMs if above 0.</summary>
        public object CreateTimer(Action callback, int dueTimeMs, int intervalMs = 0)
        {
            var timer = new Timer { Due = unchecked(Server.ServerTimestamp + Math.Max(0, dueTimeMs)), Interval = intervalMs, Callback = callback };
            _timers.Add(timer);
            PhotonHandler.Ensure();
            return timer;
        }

        public void StopTimer(object timer) => _timers.Remove(timer as Timer);

        internal void Close()
        {
            if (IsClosed) return;
            IsClosed = true;
            _timers.Clear();
            foreach (var actor in _actors.ToList())
                if (actor.Peer != null && actor.Peer.Actor == actor) actor.Peer.Actor = null;
            _actors.Clear();
            PhotonServer.Guard(() => Plugin?.OnClosed(this));
            Server.Closed(this);
        }

        // ---- what actors ask for ----

        internal RoomActor Join(ServerPeer peer, bool created, RoomOperation operation) => Join(peer, created, operation, out _, out _);

        /// <summary>Adds the peer as a new actor (told on a later frame, as are the others); null and the error if it can't.</summary>
        internal RoomActor Join(ServerPeer peer, bool created, RoomOperation operation, out short code, out string message)
        {
            code = 0;
            message = null;
            if (IsClosed) { code = ErrorCode.GameDoesNotExist; message = "Game does not exist"; }
            else if (!_isOpen) { code = ErrorCode.GameClosed; message = "Game closed"; }
            else if (IsFull) { code = ErrorCode.GameFull; message = "Game full"; }
            if (code != 0)
            {
                var failedCode = code;
                var failedMessage = message;
                Dispatcher.Post(() => peer.OnOperationFailed(operation, failedCode, failedMessage));
                return null;
            }

            var actor = new RoomActor(this, _nextActorNumber++, peer);
            _actors.Add(actor);
            peer.Actor = actor;
            _closeAt = null;
            var masterChanged = false;
            if (GetActor(MasterClientId) == null || GetActor(MasterClientId).IsInactive)
            {
                masterChanged = MasterClientId != 0;
                MasterClientId = actor.ActorNumber;
            }

            var snapshot = Snapshot(actor.ActorNumber);
            Dispatcher.Post(() => peer.OnJoined(snapshot, created));
            var joined = actor.Snapshot();
            foreach (var other in ActiveActors.Where(a => a != actor).ToList())
            {
                var to = other.Peer;
                Dispatcher.Post(() => to.OnActorJoined(joined));
                if (masterChanged) Dispatcher.Post(() => to.OnMasterClientSwitched(actor.ActorNumber));
            }
            foreach (var cached in _cache.ToList())
                Deliver(actor, cached.Code, cached.Content, cached.SenderActor);
            PhotonServer.Guard(() => Plugin?.OnJoin(this, actor.ActorNumber));
            return actor;
        }

        internal void Leave(RoomActor actor, bool becomeInactive)
        {
            if (!_actors.Contains(actor)) return;
            var peer = actor.Peer;
            if (peer != null && peer.Actor == actor) peer.Actor = null;
            if (becomeInactive && PlayerTtl != 0)
            {
                actor.IsInactive = true;
                actor.Peer = null;
                actor.InactiveUntil = PlayerTtl < 0 ? (int?)null : unchecked(Server.ServerTimestamp + PlayerTtl);
                foreach (var other in ActiveActors.ToList())
                {
                    var to = other.Peer;
                    Dispatcher.Post(() => to.OnActorLeft(actor.ActorNumber, true));
                }
            }
            else
            {
                Remove(actor);
            }
            if (MasterClientId == actor.ActorNumber) HandOnMaster();
            if (!ActiveActors.Any()) _closeAt = unchecked(Server.ServerTimestamp + Math.Max(0, EmptyRoomTtl));
        }

        private void Remove(RoomActor actor)
        {
            _actors.Remove(actor);
            actor.Peer = null;
            if (CleanupCacheOnLeave) _cache.RemoveAll(e => !e.Global && e.SenderActor == actor.ActorNumber);
            foreach (var other in ActiveActors.ToList())
            {
                var to = other.Peer;
                Dispatcher.Post(() => to.OnActorLeft(actor.ActorNumber, false));
            }
            PhotonServer.Guard(() => Plugin?.OnLeave(this, actor.ActorNumber));
        }

        private void HandOnMaster()
        {
            var next = ActiveActors.OrderBy(a => a.ActorNumber).FirstOrDefault();
            MasterClientId = next?.ActorNumber ?? 0;
            if (next == null) return;
            foreach (var other in ActiveActors.ToList())
            {
                var to = other.Peer;
                var id = MasterClientId;
                Dispatcher.Post(() => to.OnMasterClientSwitched(id));
            }
        }

        /// <summary>expectedMaster: the change applies only if the master client is still that actor.</summary>
        internal bool SetMasterClient(int actorNumber, int? expectedMaster)
        {
            if (expectedMaster.HasValue && expectedMaster.Value != MasterClientId) return false;
            var actor = GetActor(actorNumber);
            if (actor == null || actor.IsInactive) return false;
            if (MasterClientId == actorNumber) return true;
            MasterClientId = actorNumber;
            foreach (var other in ActiveActors.ToList())
            {
                var to = other.Peer;
                Dispatcher.Post(() => to.OnMasterClientSwitched(actorNumber));
            }
            return true;
        }

        /// <summary>
        /// An actor (0: the server) raises an event: to TargetActors if given (0 there: the room's plug-in), otherwise to
        /// the Receivers group; the cache option may cache it or remove cached events instead.
        /// </summary>
        internal void RaiseEvent(int sender, byte code, object content, RaiseEventOptions options)
        {
            options = options ?? new RaiseEventOptions();
            switch (options.CachingOption)
            {
                case EventCaching.RemoveFromRoomCache:
                    var owners = options.TargetActors ?? new[] { sender };
                    _cache.RemoveAll(e => owners.Contains(e.SenderActor) && (code == 0 || e.Code == code) && Wire.Holds(e.Content, content as Hashtable));
                    return;
                case EventCaching.RemoveFromRoomCacheForActorsLeft:
                    _cache.RemoveAll(e => !e.Global && GetActor(e.SenderActor) == null);
                    return;
                case EventCaching.AddToRoomCache:
                case EventCaching.AddToRoomCacheGlobal:
                    _cache.Add(new CachedEvent(sender, code, content, options.CachingOption == EventCaching.AddToRoomCacheGlobal));
                    break;
            }

            if (options.TargetActors != null)
            {
                foreach (var number in options.TargetActors.Distinct())
                {
                    if (number == 0)
                    {
                        var forPlugin = Wire.Copy(content);
                        PhotonServer.Guard(() => Plugin?.OnRaiseEvent(this, sender, code, forPlugin));
                        continue;
                    }
                    var actor = GetActor(number);
                    if (actor != null && !actor.IsInactive) Deliver(actor, code, content, sender);
                }
                return;
            }

            IEnumerable<RoomActor> receivers;
            switch (options.Receivers)
            {
                case ReceiverGroup.All: receivers = ActiveActors; break;
                case ReceiverGroup.MasterClient: receivers = ActiveActors.Where(a => a.ActorNumber == MasterClientId); break;
                default: receivers = ActiveActors.Where(a => a.ActorNumber != sender); break;
            }
            foreach (var actor in receivers.ToList()) Deliver(actor, code, content, sender);
        }

        /// <summary>by: the actor asking (0: the server); told: the others, the asking one too when echo.</summary>
        internal bool SetProperties(int by, Hashtable properties, Hashtable expected, bool? isOpen, bool? isVisible, bool echo)
        {
            if (IsClosed) return false;
            if (expected != null && !Wire.Holds(CustomProperties, expected)) return false;
            Hashtable changed = null;
            if (properties != null && properties.Count > 0)
            {
                changed = (Hashtable)Wire.CopyTrusted(properties);
                Merge(CustomProperties, changed);
            }
            if (isOpen.HasValue) _isOpen = isOpen.Value;
            if (isVisible.HasValue) _isVisible = isVisible.Value;
            foreach (var actor in ActiveActors.Where(a => echo || a.ActorNumber != by).ToList())
            {
                var to = actor.Peer;
                var copy = changed == null ? null : (Hashtable)Wire.CopyTrusted(changed);
                Dispatcher.Post(() => to.OnRoomPropertiesChanged(copy, isOpen, isVisible));
            }
            return true;
        }

        internal bool SetActorProperties(int by, int actorNumber, Hashtable properties, Hashtable expected, string nickName, bool echo)
        {
            var target = GetActor(actorNumber);
            if (target == null) return false;
            if (expected != null && !Wire.Holds(target.CustomProperties, expected)) return false;
            Hashtable changed = null;
            if (properties != null && properties.Count > 0)
            {
                changed = (Hashtable)Wire.CopyTrusted(properties);
                Merge(target.CustomProperties, changed);
            }
            if (nickName != null) target.NickName = nickName;
            foreach (var actor in ActiveActors.Where(a => echo || a.ActorNumber != by).ToList())
            {
                var to = actor.Peer;
                var copy = changed == null ? null : (Hashtable)Wire.CopyTrusted(changed);
                Dispatcher.Post(() => to.OnActorPropertiesChanged(actorNumber, copy, nickName));
            }
            return true;
        }

        internal void Tick(int now)
        {
            if (IsClosed) return;
            foreach (var actor in _actors.Where(a => a.IsInactive && a.InactiveUntil.HasValue && unchecked(now - a.InactiveUntil.Value) >= 0).ToList())
                Remove(actor);
            if (_closeAt.HasValue && !ActiveActors.Any() && unchecked(now - _closeAt.Value) >= 0)
            {
                Close();
                return;
            }
            foreach (var timer in _timers.Where(t => unchecked(now - t.Due) >= 0).ToList())
            {
                if (!_timers.Contains(timer)) continue;
                if (timer.Interval > 0) timer.Due = unchecked(timer.Due + timer.Interval);
                else _timers.Remove(timer);
                PhotonServer.Guard(timer.Callback);
                if (IsClosed) return;
            }
        }

        private void Deliver(RoomActor actor, byte code, object content, int sender)
        {
            var to = actor.Peer;
            if (to == null) return;
            var copy = Wire.Copy(content);
            Dispatcher.Post(() => to.OnEvent(code, copy, sender));
        }

        internal static void Merge(Hashtable target, Hashtable changes)
        {
            foreach (var pair in changes)
            {
                if (pair.Value == null) target.Remove(pair.Key);
                else target[pair.Key] = pair.Value;
            }
        }

        private RoomSnapshot Snapshot(int actorNumber) => new RoomSnapshot
        {
            Name = Name,
            MaxPlayers = MaxPlayers,
            IsOpen = _isOpen,
            IsVisible = _isVisible,
            CustomProperties = (Hashtable)Wire.CopyTrusted(CustomProperties),
            LobbyProperties = PropertiesListedInLobby.ToArray(),
            MasterClientId = MasterClientId,
            ActorNumber = actorNumber,
            CleanupCacheOnLeave = CleanupCacheOnLeave,
            Actors = _actors.Select(a => a.Snapshot()).ToList()
        };

        public override string ToString() =>
            $"ServerRoom '{Name}' {(_isOpen ? "open" : "closed")},{(_isVisible ? "visible" : "hidden")} {PlayerCount}/{MaxPlayers} master {MasterClientId}";
    }

    /// <summary>
    /// The room plug-in hook: the server hands it what is addressed to the server (events raised to target actor 0) and
    /// tells it of the room's life. It answers through ServerRoom (SendEvent, BroadcastEvent, CreateTimer, properties).
    /// </summary>
    public interface IRoomPlugin
    {
        void OnCreated(ServerRoom room) { }
        void OnJoin(ServerRoom room, int actorNumber) { }
        void OnLeave(ServerRoom room, int actorNumber) { }
        /// <summary>
        /// Here the hook only hears of events raised to target actor 0, after the room has already
        /// cached or routed them, and cannot hold, change or cancel them. Photon Server differs: a
        /// plug-in's OnRaiseEvent gets every RaiseEvent call, and the event is processed only once
        /// the plug-in calls Continue on the call info.
        /// </summary>
        void OnRaiseEvent(ServerRoom room, int senderActor, byte code, object content) { }
        void OnClosed(ServerRoom room) { }
    }

    /// <summary>The plug-in a room gets when PhotonServer.PluginFactory makes none: it does nothing.</summary>
    public sealed class EmptyRoomPlugin : IRoomPlugin { }
}
