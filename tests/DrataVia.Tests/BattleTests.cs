using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Pirates.Scripts.Statistics;
using Common.Client.Battle;
using Common.Models.Data;
using InProcessPhoton;
using UnityEngine;
using Warship.Models.Builders;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.Runtime.Entity;
using Warship.Runtime.IO;
using Warship.Runtime.Utils;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The battle through the game's own Match, P2PNet, BattleController, EventDispatcher, HandlerController and
    /// ActionController: the player signs in to the server's stand-in, Match.JoinRandom makes the room on the Photon
    /// stand-in, whose battle plug-in answers what ActionController sends.
    /// </summary>
    [Collection("Engine")]
    public class BattleTests : IDisposable
    {
        private readonly GameServer.GameServer _server = new GameServer.GameServer().Start();
        private readonly List<string> _log = new List<string>();
        private byte _me;

        public BattleTests()
        {
            Engine.Reset();
            PhotonServer.Reset();
            PhotonServer.Instance.PluginFactory = room => new BattlePlugin(
                token => new Dictionary<int, Warship.PhotonPlugin.Common.ShipEntity> { [0] = BattleEntityBuilder.MakeShipEntity(App.Backend.PlayerData, 0) },
                mode => new List<Warship.PhotonPlugin.Common.ShipEntity> { BattleEntityBuilder.MakeShipEntity(App.Backend.PlayerData, 0) },
                type => (App.Backend.GetConsumable(type).Amount, App.Backend.GetConsumable(type).Duration),
                (ship, ammo, part, distance) => new PlayerEntity(ship).GetDamage(ammo, App.Backend.CannonballTypes.GetMainRatio(ammo, part) * App.Backend.CannonballTypes.GetDistanceRatio(ammo, ship, distance)));

            // What App's start builds for a battle (its screens wait for the host).
            var boot = new GameObject("Boot");
            boot.SetActive(false);
            boot.AddComponent<Boot>();
            var app = boot.AddComponent<App>();
            typeof(App).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, app);
            boot.SetActive(true);
            ICoroutine coroutine = boot.AddComponent<TestResourcesManager>();
            Set("_tickable", new Tickable(coroutine));
            Set("version", AppVersion.FromString(Application.version));
            Set("appSettings", new AppSettings());
            Set("_tutorialHandler", new TutorialHandler());
            Set("httpAdv", Boot.Create<HttpAdv>());
            Set("backend", new Backend(App.Tickable, coroutine));
            Set("net", Boot.Create<P2PNet>());
            Set("_match", new Match());
            // Match.Init, on the room's MatchEvent, shows the battle's screens: the tests do the rest of it (Start).
            TestGame.NewProcess();

            App.BackendServer = _server.Url;
            var ready = false;
            App.Backend.Initialized += (s, e) => ready = true;
            App.Backend.Initialize();
            TestGame.Pump(() => ready, "timed out");
        }

        public void Dispose()
        {
            PhotonServer.Reset();
            _server.Dispose();
            Engine.Reset();
        }

        private static void Set(string field, object value) =>
            Host.Set(App.Instance, field, value);

        private static BattleController Battle => App.Match.Battle;

        /// <summary>As App.GoToBattle and BattleRandom: connect, then Match.JoinRandom.</summary>
        private void Join()
        {
            App.Net.InitializeConnection();
            TestGame.Pump(() => PhotonNetwork.connectedAndReady, "timed out");
            App.Match.JoinRandom();
            TestGame.Pump(() => PhotonNetwork.inRoom, "timed out");
        }

        /// <summary>As PlayersHolder and Match do on the start events: enter, choose, ready.</summary>
        private void Start()
        {
            Join();
            var events = (EventDispatcher)Battle.Dispatcher;
            // As Match.Init (the rest of it shows the battle's screens).
            PhotonNetwork.OnEventCall += (code, content, sender) => Battle.Execute(code, content);
            events.OnGatheing += t => _log.Add("gathering");
            events.OnChoose += (ships, left, t) => { _log.Add($"choose {string.Join(",", ships)}"); Battle.Actions.ChosenShip(_me, ships[0]); };
            events.OnSpawnPlayer += (id, player, index, pos) => _log.Add($"spawn {id} {player.GetType().Name} {player.Ship.Hull.Health}");
            events.OnLoading += (ships, t) => { _log.Add("loading"); Battle.Actions.Ready(_me); };
            events.OnStart += (t, bots) => _log.Add($"start {bots.Length} bots");
            events.OnHealth += (id, target, part, health) => _log.Add($"health {id}>{target} {part} {health}");
            events.OnDestroy += (id, target) => _log.Add($"destroy {id}>{target}");
            events.OnFinish += (id, win) => _log.Add($"finish {win}");
            events.OnConsumed += (id, time, type) => _log.Add($"consumed {id} {type}");
            _me = (byte)PhotonNetwork.player.ID;
            Battle.Start(_me, App.Backend.PlayerData);
            Battle.Actions.Entered(_me, Battle.BattleToken);
            TestGame.Pump(() => _log.Any(l => l.StartsWith("start")), "timed out");
        }

        private PlayerEntity Me => Battle.Actions.World.GetPlayer(_me);

        private byte Enemy => (byte)Enumerable.Range(BattlePlugin.FirstBotId, 6)
            .First(id => Battle.Actions.World.GetPlayer(id)?.Team is Team team && team != Me.Team);

        [Fact]
        public void JoinRandomMakesARoomWithTheGamesProperties()
        {
            Join();

            var room = RoomProps.FromHashtable(PhotonNetwork.room.CustomProperties);
            Assert.Equal(6, room.maxPlayers);
            Assert.Equal((int)GameMode.Tutor, (int)room.mode);
            Assert.Equal(App.Version.revnum, PhotonNetwork.room.CustomProperties["revnum"]);
            Assert.Equal(0, PhotonNetwork.player.CustomProperties["ship"]);
            Assert.NotNull(Battle.BattleToken);
        }

        private void Fire(byte target, Broadside side)
        {
            Assert.True(Battle.Actions.Shoot(_me, side, CannonballType.Normal));
            Battle.Actions.Hit(_me, target, PartType.Hull, 50, CannonballType.Normal);
        }

        [Fact]
        public void AHitLowersHealthAndASinkingCountsAKill()
        {
            Start();
            var enemy = Enemy;
            _log.Clear();

            Fire(enemy, Broadside.Left);
            TestGame.Pump(() => _log.Count > 0, "timed out");
            Assert.Equal(new[] { $"health {_me}>{enemy} Hull 750" }, _log);
            Assert.Equal(750, Battle.Actions.World.GetPlayer(enemy).Ship.Hull.GetHealth(Battle.Actions.World.Now));

            Fire(enemy, Broadside.Left);
            Fire(enemy, Broadside.Right);
            Fire(enemy, Broadside.Right);
            TestGame.Pump(() => _log.Contains($"destroy {_me}>{enemy}"), "timed out");
            Assert.False(Battle.Actions.World.GetPlayer(enemy).IsAlive);
            Assert.Equal(1, Me.Statistics.Kills);
            Assert.Equal(1000, Me.Statistics.Damage);
        }

        [Fact]
        public void AHitOnASunkShipChangesNothing()
        {
            Start();
            var enemy = Enemy;
            Battle.Actions.World.GetPlayer(enemy).IsAlive = false;

            Fire(enemy, Broadside.Left);

            Assert.Equal(0, Me.Statistics.Damage);
            Assert.Equal(1000, Battle.Actions.World.GetPlayer(enemy).Ship.Hull.GetHealth(Battle.Actions.World.Now));
        }

        [Fact]
        public void AConsumableRestoresHealthOnceUntilItsReload()
        {
            Start();
            var world = Battle.Actions.World;
            // The master client sends its bots' shots and hits.
            Assert.True(Battle.Actions.Shoot(Enemy, Broadside.Right, CannonballType.Normal));
            Battle.Actions.Hit(Enemy, _me, PartType.Hull, 50, CannonballType.Normal);
            Assert.Equal(750, Me.Ship.Hull.GetHealth(world.Now));

            Assert.True(Battle.Actions.Consume(_me, ConsumeType.Plank));
            TestGame.Pump(() => _log.Contains($"consumed {_me} Plank"), "timed out");
            Assert.Equal(1, ((ActorEntity)Me).Consumables.Plank);
            Assert.False(Battle.Actions.Consume(_me, ConsumeType.Plank));
            Assert.Equal(1000, Me.Ship.Hull.GetHealth(world.Now + 5000));
        }

        [Fact]
        public void TheFinishRecordsTheBattleInThePlayersDocument()
        {
            Start();
            var enemies = Enumerable.Range(BattlePlugin.FirstBotId, 5).Select(id => (byte)id)
                .Where(id => Battle.Actions.World.GetPlayer(id).Team != Me.Team).ToList();
            Assert.Equal(3, enemies.Count);
            foreach (var enemy in enemies)
                for (var i = 0; i < 4; i++) Fire(enemy, i < 2 ? Broadside.Left : Broadside.Right);

            TestGame.Pump(() => _log.Contains("finish True"), "timed out");
            var result = App.Backend.PlayerData.Read<List<BattleStoreResult>>("battleResults").Single();
            Assert.True(result.Stats.Win);
            Assert.Equal(3, result.Stats.Kills);
            Assert.Equal(3000, result.Stats.Damage);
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
    }
}
