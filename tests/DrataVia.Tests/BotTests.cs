using System;
using System.Collections.Generic;
using UnityEngine;
using Warship.Models.Builders;
using Warship.PhotonPlugin.Client.Contracts;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.Runtime.Entity;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// A bot of the master client as the game drives it: its Player and Ship made through PhotonNetwork.Instantiate and
    /// the game's pool, joined by PlayersHolder, its Bot run by App's game loop.
    /// </summary>
    [Collection("Engine")]
    public class BotTests : IDisposable
    {
        private readonly GameServer.GameServer _server = new GameServer.GameServer().Start();

        public BotTests()
        {
            Engine.Reset();
            InProcessPhoton.PhotonServer.Reset();
        }

        public void Dispose()
        {
            PhotonNetwork.Disconnect();
            InProcessPhoton.PhotonServer.Reset();
            _server.Dispose();
            Engine.Reset();
        }

        /// <summary>
        /// The battle map's scene as it holds the teams' spawn points (and one waypoint for the bots), without its art.
        /// </summary>
        private static void Map(params Vector3[][] teams) => UnityEngine.SceneManagement.SceneManager.Register(App.Match.MapName, () =>
        {
            var map = new GameObject("Map");
            map.SetActive(false);
            var battle = Host.Fill(map.AddComponent<MapBattle>());
            foreach (var team in teams)
            {
                var spawns = new GameObject("team").transform;
                spawns.SetParent((Transform)Host.Get(battle, "teamSpawns"), false);
                foreach (var position in team)
                {
                    var point = new GameObject("spawn").AddComponent<SpawnPoint>();
                    point.transform.SetParent(spawns, false);
                    point.transform.position = position;
                }
            }
            new GameObject("waypoint").transform.SetParent((Transform)Host.Get(battle, "botWaypointsParent"), false);
            map.SetActive(true);
        });

        [Fact]
        public void ABotsShipSailsAfterItsNavigationAgent()
        {
            TestGame.StartApp(_server);
            App.Net.InitializeConnection();
            TestGame.Pump(() => PhotonNetwork.connectedAndReady, "timed out");
            App.Match.JoinRandom();
            TestGame.Pump(() => App.PlayersHolder.SelfPlayer != null, "timed out");
            Map(new[] { Vector3.zero }, new[] { new Vector3(300, 0, 0) });
            App.LoadMapBattle();
            TestGame.Pump(() => App.MapBattle != null, "timed out");
            App.PlayersHolder.SpawnPlayer(10, new BotEntity(BattleEntityBuilder.MakeShipEntity(App.Backend.PlayerData, 0)) { Team = Team.TeamA }, 0, new Position());
            App.PlayersHolder.CreateBotPlayers(new byte[] { 10 });
            var bot = App.PlayersHolder.GetShipByID(10);
            var start = bot.transform.position;
            // As the match's start does for every ship.
            bot.StartShip();

            // Its BotMove sets its speed towards the agent 20 ahead; the force moves it forward, and a stopped ship stays.
            TestGame.Pump(() => Vector3.Distance(bot.transform.position, start) > 5f, "the bot's ship stayed");
            Assert.True(Vector3.Dot(bot.transform.position - start, bot.transform.forward) > 0f);
        }

        [Fact]
        public void ABotAimsAtAnEnemyInRangeAndAfloat()
        {
            TestGame.StartApp(_server);
            App.Net.InitializeConnection();
            TestGame.Pump(() => PhotonNetwork.connectedAndReady, "timed out");
            App.Match.JoinRandom();
            // The room's MatchEvent starts the match, which brings the local player in.
            TestGame.Pump(() => App.PlayersHolder.SelfPlayer != null, "timed out");
            // Its guns reach 200. Its score (BotConfig gives health no weight) favours the farther enemy: the one on the
            // left is in range and afloat, those on the right out of range (300) or sunk (180).
            Map(new[] { Vector3.zero }, new[] { new Vector3(300, 0, 0), new Vector3(-150, 0, 0), new Vector3(180, 0, 0) });
            App.LoadMapBattle();
            TestGame.Pump(() => App.MapBattle != null, "timed out");

            // As the start events do: each bot's entity and spawn point, then the bots; the bot made last knows them all.
            byte[] bots = { 10, 11, 12, 13 };
            foreach (var id in bots)
                App.PlayersHolder.SpawnPlayer(id, new BotEntity(BattleEntityBuilder.MakeShipEntity(App.Backend.PlayerData, 0)) { Team = id == 13 ? Team.TeamA : Team.TeamB }, id == 13 ? 0 : id - 10, new Position());
            App.PlayersHolder.CreateBotPlayers(bots);
            App.PlayersHolder.GetShipByID(12).SetHealth(null, PartType.Hull, 0);

            var bot = App.PlayersHolder.GetShipByID(13);
            TestGame.Pump(() => bot.Weapon.Sector != Broadside.Front, "the bot aimed at nobody");
            Assert.Equal(Broadside.Left, bot.Weapon.Sector);
        }
    }
}
