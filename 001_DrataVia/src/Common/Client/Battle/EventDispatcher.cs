/*
 * Links the battle logic and the network client. Outgoing shoot, consume and hit actions become
 * serialized events raised through DrataVia.App.Net. Incoming notifications such as spawn, start,
 * finish, health, stats, destroy, leave and consumed are re-raised as C# events for subscribers.
 * Every event starts with an empty handler, so raising it needs no null check even when nothing
 * has subscribed. All outgoing messages are sent reliably and are not cached.
 */
using System;
using Warship.PhotonPlugin.Client.Contracts;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Client.Contracts.Events;
using Warship.PhotonPlugin.Client.Contracts.Operations;
using Warship.Runtime.Controllers;
using Warship.Runtime.Entity;

namespace Common.Client.Battle
{
    public class EventDispatcher : IClientEventDispatcher, IEventDispatcher
    {
        /// <summary>
        /// The empty lambdas keep every invocation below valid with no subscribers; handlers added
        /// with += run alongside them.
        /// </summary>
        public event Action<byte, PlayerEntity, int, Position> OnSpawnPlayer = (id, player, idx, pos) => { };
        public event Action<int> OnGatheing = (a) => { };
        public event Action<int[], int> OnLoading = (a, b) => { };
        public event Action<byte[], byte, byte> OnChoose = (a, b, c) => { };
        public event Action<int, byte[]> OnStart = (a, b) => { };
        public event Action<int, bool> OnFinish = (id, win) => { };

        public event Action<byte, byte, PartType, int> OnHealth = (id, target, part, health) => { };
        public event Action<byte, int, int> OnStats = (id, damage, kills) => { };

        public event Action<byte, byte> OnDestroy = (myId, otherId) => { };
        public event Action<byte> OnLeave = (myId) => { };
        public event Action<byte, int, ConsumeType> OnConsumed = (playerId, startTime, consume) => { };

        /// <summary>
        /// Operations go out under the caller's opcode with Operation.Serialize. Battle events
        /// below always use code 5 with BattleEvent.Serialize, which is the code
        /// BattleController.Execute listens for.
        /// </summary>
        public void SendOperation<TOperation>(byte opCode, TOperation operation)
            where TOperation : IOperation
        {
            var peer = DrataVia.App.Net;
            // The true argument asks for reliable delivery, and DoNotCache keeps the room from
            // replaying the message to players who join later.
            peer.RaiseEvent(opCode, Operation.Serialize(operation), true,
                new RaiseEventOptions {TargetActors = new int[1], CachingOption = EventCaching.DoNotCache});
        }

        public void SendEvent<TEvent>(int receiver, TEvent battleEvent) where TEvent : IEvent
        {
            var peer = DrataVia.App.Net;
            peer.RaiseEvent(5, BattleEvent.Serialize(battleEvent), true,
                new RaiseEventOptions {TargetActors = new int[1], CachingOption = EventCaching.DoNotCache});
        }

        public void SendEvent<TEvent>(TEvent battleEvent) where TEvent : IEvent
        {
            var peer = DrataVia.App.Net;
            peer.RaiseEvent(5, BattleEvent.Serialize(battleEvent), true,
                new RaiseEventOptions {TargetActors = new int[1], CachingOption = EventCaching.DoNotCache});
        }

        public void Gathering(int playerId, int leftTime)
        {
            OnGatheing(leftTime);
        }

        public void Loading(int[] ships, int leftTime)
        {
            OnLoading(ships, leftTime);
        }

        public void ChooseShip(byte[] ships, byte estimatedShipsCount, byte leftTime)
        {
            OnChoose(ships, estimatedShipsCount, leftTime);
        }

        public void Spawn(byte playerId, PlayerEntity player, int spawnIdx, Position pos)
        {
            OnSpawnPlayer(playerId, player, spawnIdx, pos);
        }

        public void Finish(int playerId, bool win)
        {
            OnFinish(playerId, win);
        }

        public void Start(int leftTime, byte[] bots)
        {
            OnStart(leftTime, bots);
        }

        /// <summary>
        /// Shoot, Consume and Hit are outgoing only: they send an event and raise no C# event here.
        /// </summary>
        public void Shoot(byte playerId, Broadside broadside, CannonballType ammo)
        {
            SendEvent(new ShootEvent
            {
                PlayerId = playerId,
                Broadside = broadside,
                AmmoType = ammo
            });
        }

        public void Consume(byte playerId, ConsumeType consume)
        {
            SendEvent(new ConsumeEvent
            {
                PlayerId = playerId,
                ConsumeType = consume
            });
        }

        /// <summary>
        /// The incoming counterpart of Consume, passing the consume start time on to OnConsumed
        /// subscribers.
        /// </summary>
        public void OnConsume(byte playerId, int startTime, ConsumeType consume)
        {
            OnConsumed(playerId, startTime, consume);
        }

        /// <summary>
        /// The shot distance travels as ShotDistance in the event, as a short.
        /// </summary>
        public void Hit(byte playerId, byte targetPlayerId, PartType part, short distance, CannonballType ammo)
        {
            SendEvent(new HitEvent
            {
                PlayerId = playerId,
                TargetPlayerId = targetPlayerId,
                Part = part,
                ShotDistance = distance,
                AmmoType = ammo
            });
        }

        /// <summary>
        /// Health, Destroy, Stats and Leave only relay to subscribers and send nothing over the
        /// network.
        /// </summary>
        public void Health(byte playerId, byte targetId, PartType part, int health)
        {
            OnHealth(playerId, targetId, part, health);
        }

        public void Destroy(byte playerId, byte targetPlayerId)
        {
            OnDestroy(playerId, targetPlayerId);
        }

        public void Stats(byte playerId, int damage, int kills)
        {
            OnStats(playerId, damage, kills);
        }

        public void Leave(byte playerId)
        {
            OnLeave(playerId);
        }
    }
}
