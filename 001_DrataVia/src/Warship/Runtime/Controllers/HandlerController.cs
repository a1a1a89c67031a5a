using System;
using System.Collections.Generic;
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Client.Contracts.Events;
using Warship.PhotonPlugin.Client.Contracts.Events.Start;
using Warship.Runtime.Entity;

namespace Warship.Runtime.Controllers
{
    /// <summary>
    /// Routes the battle events the server sends, each one MessagePack-serialized event whose first key is its
    /// GameplayEvent: to the handler registered for that code. The events the client only shows are handed on to the
    /// dispatcher here; codes with no handler are ignored.
    /// </summary>
    public class HandlerController
    {
        private readonly WorldEntity _world;
        private readonly IClientEventDispatcher _dispatcher;
        private readonly EventFactory _factory = new EventFactory();
        private readonly Dictionary<GameplayEvent, Action<byte[]>> _handlers = new Dictionary<GameplayEvent, Action<byte[]>>();

        public HandlerController(WorldEntity world, IClientEventDispatcher dispatcher)
        {
            _world = world;
            _dispatcher = dispatcher;

            Register<GatheringEvent>(GameplayEvent.Gathering, e => _dispatcher.Gathering(e.PlayerId, e.LeftTime));
            Register<LoadingEvent>(GameplayEvent.Loading, e => _dispatcher.Loading(e.Ships, e.LeftTime));
            Register<ChosenEvent>(GameplayEvent.ChooseShip, e => _dispatcher.ChooseShip(e.AvailableShips, e.EstimatedShipCount, e.LeftTime));
            Register<HealthEvent>(GameplayEvent.HealthEvent, e => _dispatcher.Health(e.PlayerId, e.TargetPlayerId, e.Part, e.Health));
            Register<StatsEvent>(GameplayEvent.StatsEvent, e => _dispatcher.Stats(e.PlayerId, e.Damage, e.Kills));
            Register<DestroyEvent>(GameplayEvent.DestroyEvent, OnDestroy);
            Register<LeaveEvent>(GameplayEvent.LeaveEvent, e => _dispatcher.Leave(e.PlayerId));
            Register<OnConsumeEvent>(GameplayEvent.OnConsumeEvent, e => _dispatcher.OnConsume(e.PlayerId, e.StartTime, e.ConsumeType));
        }

        /// <summary>
        /// A later registration for the same code replaces the earlier one.
        /// </summary>
        public void Register<TEvent>(GameplayEvent code, Action<TEvent> handler) where TEvent : BattleEvent, new()
        {
            _handlers[code] = data => handler(_factory.Resolve<TEvent>(code, data));
        }

        public void ExecuteEvent(byte[] data)
        {
            var reader = new MessagePackReader(data);
            reader.ReadArrayHeader();
            var code = (GameplayEvent)reader.ReadInt16();

            if (_handlers.TryGetValue(code, out var handler))
                handler(data);
        }

        /// <summary>
        /// The server sank the target: the world stops taking hits on it until it spawns again.
        /// </summary>
        private void OnDestroy(DestroyEvent e)
        {
            var target = _world.GetPlayer(e.TargetPlayerId);
            if (target != null) target.IsAlive = false;
            _dispatcher.Destroy(e.PlayerId, e.TargetPlayerId);
        }
    }
}
