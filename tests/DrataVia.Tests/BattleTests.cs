using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Pirates.Scripts.Statistics;
using ExitGames.Client.Photon;
using InProcessPhoton;
using UnityEngine;
using Warship.PhotonPlugin.Client.Contracts;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Client.Contracts.Events;
using Warship.PhotonPlugin.Client.Contracts.Events.Start;
using Warship.PhotonPlugin.Client.Contracts.Operations;
using Warship.PhotonPlugin.Common;
using Warship.Runtime.Controllers;
using Warship.Runtime.Data;
using Warship.Runtime.Entity;
using Warship.Runtime.State.Resources;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The battle: a room made with the game's properties on the Photon stand-in, its battle plug-in's events read by
    /// the game's HandlerController, and the battle entities the game's ActionController drives.
    /// </summary>
    [Collection("Engine")]
    public class BattleTests : IDisposable
    {
        const byte Bot = BattlePlugin.FirstBotId;
        readonly Recorder _events = new Recorder();
        readonly WorldEntity _world = new WorldEntity(new List<ConsumableResource>
        {
            new ConsumableResource { Amount = 50, Duration = 0, Reload = 10 },
            new ConsumableResource { Amount = 20, Duration = 0, Reload = 10 },
            new ConsumableResource { Amount = 1, Duration = 5, Reload = 10 }
        }, null);
        readonly HandlerController _handlers;

        public BattleTests()
        {
            Engine.Reset();
            PhotonServer.Reset();
            PhotonServer.Instance.PluginFactory = room => new BattlePlugin(Ship, type => (50, 0));
            _handlers = new HandlerController(_world, _events);
            // As BattleController registers them.
            _handlers.Register<SpawnEvent>(GameplayEvent.Spawn, e => _events.Log.Add($"spawn {e.PlayerId} {e.Team} {e.Index} ship {e.Data.Id} hull {e.Data.Hull.Health}"));
            _handlers.Register<StartEvent>(GameplayEvent.Start, e => _events.Log.Add($"start {e.LeftTime} bots {string.Join(",", e.Bots)}"));
            _handlers.Register<FinishEvent>(GameplayEvent.FinishEvent, e => _events.Log.Add($"finish {e.PlayerId} win {e.Win} damage {e.Damage} kills {e.Kills}"));
            PhotonNetwork.OnEventCall = (code, content, sender) => { if (code == 5) _handlers.ExecuteEvent((byte[])content); };
        }

        public void Dispose()
        {
            PhotonNetwork.OnEventCall = null;
            PhotonServer.Reset();
            Engine.Reset();
        }

        static ShipEntity Ship(int id) => new ShipEntity
        {
            Id = id,
            Hull = { Health = 100 },
            Sail = { Durability = 50, MaxSpeed = 10 },
            Main = { Damage = 40, Reload = 5, EffectiveRange = 100, MaxRange = 200 },
            Support = { Damage = 5, Reload = 1, EffectiveRange = 30, MaxRange = 60 },
            FiringSectors = new FiringSectors
            {
                Front = new FiringSector(), Back = new FiringSector(),
                Left = new FiringSector { CannonCount = 1 }, Right = new FiringSector { CannonCount = 1 }
            }
        };

        static void Until(Func<bool> done)
        {
            for (var i = 0; i < 600 && !done(); i++) Engine.Frame();
            Assert.True(done());
        }

        // As the game's EventDispatcher sends: to actor 0, the room's plug-in.
        static void Send(byte code, byte[] data) =>
            PhotonNetwork.RaiseEvent(code, data, true, new RaiseEventOptions { TargetActors = new int[1] });

        byte Me => (byte)PhotonNetwork.player.ID;

        /// <summary>Creates the game's room (RoomProps) for one player and a bot, and enters it with a battle token.</summary>
        void Enter()
        {
            PhotonNetwork.player.SetCustomProperties(new Hashtable { { "ship", 3 } });
            PhotonNetwork.ConnectUsingSettings("1");
            Until(() => PhotonNetwork.connectedAndReady);
            var props = new RoomProps { maxPlayers = 2, gatheringTime = 1, loadingTime = 2, startTime = 1, matchTime = 60 }.ToHashtable(1);
            PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 2, CustomRoomPropertiesForLobby = RoomProps.LobbyFields, CustomRoomProperties = props }, null);
            Until(() => PhotonNetwork.inRoom);
            Send(4, Operation.Serialize(new EnteredOperation { PlayerId = Me, BattleToken = "battle-token" }));
        }

        void Start()
        {
            Enter();
            Until(() => _events.Log.Any(l => l.StartsWith("choose")));
            Send(6, Operation.Serialize(new ChosenOperation { ChosenShipId = 3 }));
            Until(() => _events.Log.Any(l => l.StartsWith("loading")));
            Send(3, Operation.Serialize(new ReadyOperation { PlayerId = Me }));
            Until(() => _events.Log.Any(l => l.StartsWith("start")));
        }

        void Fire(byte target, int times)
        {
            for (var i = 0; i < times; i++)
            {
                Send(5, BattleEvent.Serialize(new ShootEvent { PlayerId = Me, Broadside = Broadside.Left, AmmoType = CannonballType.Normal }));
                Send(5, BattleEvent.Serialize(new HitEvent { PlayerId = Me, TargetPlayerId = target, Part = PartType.Hull, ShotDistance = 50, AmmoType = CannonballType.Normal }));
            }
            Engine.Frame();
            Engine.Frame();
        }

        [Fact]
        public void TheStartEventsBringThePlayerInAndSpawnItsShip()
        {
            Enter();
            Assert.Equal(60, RoomProps.FromHashtable(PhotonNetwork.room.CustomProperties).matchTime);

            Start();

            Assert.Equal(new[]
            {
                "gathering 1", "choose 3 left 0 time 2",
                $"spawn {Me} TeamA 0 ship 3 hull 100", $"spawn {Bot} TeamB 0 ship 3 hull 100", "loading 3 time 2",
                $"start 1 bots {Bot}"
            }, _events.Log);
        }

        [Fact]
        public void AHitLowersHealthAndASinkingCountsAKillAndEndsTheBattle()
        {
            Start();
            _world.AddPlayer(Bot, new BotEntity(Ship(3)), new Position());
            _events.Log.Clear();

            Fire(Bot, 1);
            Assert.Equal(new[] { $"health {Me}>{Bot} Hull 60", $"stats {Me} damage 40 kills 0" }, _events.Log);

            Fire(Bot, 2);
            Assert.Equal(new[] { $"health {Me}>{Bot} Hull 0", $"destroy {Me}>{Bot}", $"stats {Me} damage 120 kills 1" }, _events.Log.Skip(4).Take(3));
            Assert.False(_world.GetPlayer(Bot).IsAlive);
            Until(() => _events.Log.Contains($"finish {Me} win True damage 120 kills 1"));

            // A hit on the sunk ship changes nothing.
            var count = _events.Log.Count;
            Fire(Bot, 1);
            Assert.Equal(count, _events.Log.Count);
        }

        [Fact]
        public void AShotSpendsAReloadAndABombAndIsRefusedWhileReloading()
        {
            var actor = new ActorEntity(Ship(3), new Ammo { Bomb = 2 }, new Consumables(), new Buffs());

            Assert.True(actor.Shoot(Broadside.Left, CannonballType.Bomb, _world.Now, _world.Now + 3000));
            Assert.Equal(1, actor.Ammo.Bomb);
            Assert.True(actor.CanHit(CannonballType.Bomb, PartType.Hull, _world.Now));

            Assert.False(actor.Shoot(Broadside.Left, CannonballType.Normal, _world.Now, _world.Now + 3000));
            Assert.True(actor.Shoot(Broadside.Right, CannonballType.Normal, _world.Now, _world.Now + 3000));
        }

        [Fact]
        public void AConsumableRestoresHealthOnceUntilItsReload()
        {
            Start();
            var actor = new ActorEntity(Ship(3), new Ammo(), new Consumables { Plank = 2 }, new Buffs());
            actor.TakeDamage(PartType.Hull, new Harm(_world.Now, 70));
            // The master client sends its bots' shots and hits.
            void BotHit()
            {
                Send(5, BattleEvent.Serialize(new ShootEvent { PlayerId = Bot, Broadside = Broadside.Right, AmmoType = CannonballType.Normal }));
                Send(5, BattleEvent.Serialize(new HitEvent { PlayerId = Bot, TargetPlayerId = Me, Part = PartType.Hull, ShotDistance = 150, AmmoType = CannonballType.Normal }));
            }
            BotHit();

            // As ActionController.Consume: applied on the own entity, then sent.
            Assert.True(actor.ApplyConsume(_world, ConsumeType.Plank));
            Send(5, BattleEvent.Serialize(new ConsumeEvent { PlayerId = Me, ConsumeType = ConsumeType.Plank }));
            BotHit();
            Engine.Frame();
            Engine.Frame();

            Assert.Equal(80, actor.Ship.Hull.GetHealth(_world.Now));
            Assert.Equal(1, actor.Consumables.Plank);
            Assert.False(actor.ApplyConsume(_world, ConsumeType.Plank));
            Assert.Equal(new[] { $"health {Bot}>{Me} Hull 80", $"consumed {Me} Plank", $"health {Bot}>{Me} Hull 80" }, _events.Log.Skip(6));
        }

        [Fact]
        public void AccuracyIsKeptOverTheBattles()
        {
            PlayerPrefs.DeleteKey("player_accuracy");
            var accuracy = new PlayerAccuracy();
            accuracy.AddShoot();
            accuracy.AddShoot();
            accuracy.AddHit();
            accuracy.OnBattleFinished();
            accuracy.OnBattleFinished();

            Assert.Equal(0.5, new PlayerAccuracy().Accuracy);
        }

        /// <summary>The receiving side of the game's dispatcher, writing down what HandlerController hands it.</summary>
        class Recorder : IClientEventDispatcher
        {
            public readonly List<string> Log = new List<string>();
            public event Action<byte, PlayerEntity, int, Position> OnSpawnPlayer;
            public event Action<int> OnGatheing;
            public event Action<int[], int> OnLoading;
            public event Action<byte[], byte, byte> OnChoose;
            public event Action<int, byte[]> OnStart;
            public event Action<byte, byte, PartType, int> OnHealth;
            public event Action<byte, int, int> OnStats;
            public event Action<byte, int, ConsumeType> OnConsumed;
            public event Action<int, bool> OnFinish;
            public event Action<byte, byte> OnDestroy;
            public event Action<byte> OnLeave;
            public void Gathering(int playerId, int leftTime) => Log.Add($"gathering {leftTime}");
            public void Loading(int[] ships, int leftTime) => Log.Add($"loading {string.Join(",", ships)} time {leftTime}");
            public void ChooseShip(byte[] ships, byte estimated, byte leftTime) => Log.Add($"choose {string.Join(",", ships)} left {estimated} time {leftTime}");
            public void Health(byte playerId, byte target, PartType part, int health) => Log.Add($"health {playerId}>{target} {part} {health}");
            public void Stats(byte playerId, int damage, int kills) => Log.Add($"stats {playerId} damage {damage} kills {kills}");
            public void Destroy(byte playerId, byte targetPlayerId) => Log.Add($"destroy {playerId}>{targetPlayerId}");
            public void Leave(byte playerId) => Log.Add($"leave {playerId}");
            public void OnConsume(byte playerId, int startTime, ConsumeType consume) => Log.Add($"consumed {playerId} {consume}");
            public void SendOperation<TOperation>(byte opCode, TOperation operation) where TOperation : IOperation => throw new NotSupportedException();
            public void SendEvent<TEvent>(int reciever, TEvent battleEvent) where TEvent : IEvent => throw new NotSupportedException();
            public void SendEvent<TEvent>(TEvent battleEvent) where TEvent : IEvent => throw new NotSupportedException();
            public void Start(int leftTime, byte[] bots) => throw new NotSupportedException();
            public void Spawn(byte playerId, PlayerEntity player, int spawnIdx, Position pos) => throw new NotSupportedException();
            public void Finish(int playerId, bool win) => throw new NotSupportedException();
            public void Shoot(byte playerId, Broadside broadside, CannonballType ammo) => throw new NotSupportedException();
            public void Hit(byte playerId, byte targetPlayerId, PartType part, short distance, CannonballType ammo) => throw new NotSupportedException();
            public void Consume(byte playerId, ConsumeType consume) => throw new NotSupportedException();
        }
    }
}
