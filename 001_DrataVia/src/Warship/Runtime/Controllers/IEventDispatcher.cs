/*
 * Battle dispatcher contract: generic SendOperation and SendEvent carry typed operation and event
 * payloads, SendEvent either to one receiver or with none named, and one method each covers
 * gathering, loading, ship choice, spawning, start, shooting, hits, consumables, health,
 * destruction, leaving, stats and finish. OnDestroy and OnLeave are the only events declared here.
 */
using Warship.PhotonPlugin.Client.Contracts;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Client.Contracts.Events;
using Warship.PhotonPlugin.Client.Contracts.Operations;
using Warship.Runtime.Entity;
using System;

namespace Warship.Runtime.Controllers {
    public interface IEventDispatcher {
        event Action<byte, byte> OnDestroy;
        event Action<byte> OnLeave;

        void SendOperation<TOperation>(byte opCode, TOperation operation) where TOperation : IOperation;
        void SendEvent<TEvent>(int reciever, TEvent battleEvent) where TEvent : IEvent;
        void SendEvent<TEvent>(TEvent battleEvent) where TEvent : IEvent;

        void Start(int leftTime, byte[] bots);
        void Gathering(int playerId, int leftTime);
        void Loading(int[] ships, int leftTime);
        /// <summary>
        /// Here leftTime is a byte, unlike the int times of Gathering, Loading and Start, so it
        /// holds 0 to 255.
        /// </summary>
        void ChooseShip(byte[] ships, byte estimatedShips, byte leftTime);
        void Spawn(byte playerId, PlayerEntity player, int spawnIdx, Position pos);
        void Finish(int playerId, bool win);
        void Shoot(byte playerId, Broadside broadside, CannonballType ammo);
        /// <summary>
        /// Distance is a short, so it ranges from -32768 to 32767.
        /// </summary>
        void Hit(byte playerId, byte targetPlayerId, PartType part, short distance, CannonballType ammo);
        void Consume(byte playerId, ConsumeType consume);
        void OnConsume(byte playerId, int startTime, ConsumeType consume);
        void Health(byte playerId, byte target, PartType part, int health);
        void Destroy(byte playerId, byte targetPlayerId);
        void Leave(byte playerId);
        void Stats(byte playerId, int damage, int kills);
    }
}
