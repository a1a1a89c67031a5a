/*
 * Client dispatcher contract inheriting IEventDispatcher and adding an event per battle phase,
 * from gathering to finish. Several events mirror a sender method's parameters, such as
 * OnSpawnPlayer with Spawn, or OnStats with Stats.
 */
using System;
using Warship.PhotonPlugin.Client.Contracts;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.Runtime.Entity;

namespace Warship.Runtime.Controllers {
    public interface IClientEventDispatcher : IEventDispatcher {
        event Action<byte, PlayerEntity, int, Position> OnSpawnPlayer;
        event Action<int> OnGatheing;
        event Action<int[], int> OnLoading;
        event Action<byte[], byte, byte> OnChoose;

        event Action<int, byte[]> OnStart;
        event Action<byte, byte, PartType, int> OnHealth;
        event Action<byte, int, int> OnStats;
        event Action<byte, int, ConsumeType> OnConsumed;
        event Action<int, bool> OnFinish;
    }
}
