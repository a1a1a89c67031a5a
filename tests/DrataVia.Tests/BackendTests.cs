using System;
using System.Diagnostics;
using System.Threading;
using Common.Client.Controllers;
using Common.Client.Data;
using Common.Client.Serializers;
using Common.Models.Results;
using Common.Models.Reward;
using Warship.DataAccess.Contracts.Exchange;
using Warship.Models.Data.Chest;
using Warship.Models.Data.Ship;
using Warship.Rest.Contracts.Common;
using Warship.Rest.Contracts.Requests.Commands;
using UnityEngine;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The parts Backend is made of (sign-in, static data, the player's document and its actions, exchange,
    /// tops) against the stand-in of the game's server, started on a free loopback port.
    /// </summary>
    [Collection("Engine")]
    public class BackendTests : IDisposable
    {
        private readonly GameServer.GameServer _server = new GameServer.GameServer().Start();
        private readonly ApiController _api;
        private readonly UniversalAuthController _auth;
        private readonly CommonData _data;
        private readonly PlayerData _player;

        public BackendTests()
        {
            Engine.Reset();
            _api = new ApiController(new GameObject("Http").AddComponent<Http>()) { Server = _server.Url };
            _data = new CommonData(_api);
            _auth = new UniversalAuthController(_api);
            _player = new PlayerData(_data, _api, _auth);
        }

        public void Dispose()
        {
            _server.Dispose();
            Engine.Reset();
        }

        private static void Pump(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "no answer from the server");
                Engine.Frame();
                Thread.Sleep(10);
            }
        }

        private string Send(Action<Action<string>, Action<string>> call)
        {
            string answer = null;
            call(json => answer = json, error => answer = "error " + error);
            Pump(() => answer != null);
            return answer;
        }

        /// <summary>
        /// What Backend's start runs: the guest's sign-in, the static data, then the player's document.
        /// </summary>
        private void SignIn()
        {
            var signedIn = false;
            Action onLogin = () => signedIn = true;
            _auth.OnLogin += onLogin;
            _player.SetUser("");
            Pump(() => signedIn);
            _auth.OnLogin -= onLogin;
            Assert.Equal("", Send((ok, fail) => _data.UpdateAll(() => ok(""), fail)));
            _player.Load(Send((ok, fail) => _api.SendGet(_api.PlayerUrl, ok, fail)));
        }

        private TransactionResult Act(string path, string eventName, params object[] args)
        {
            TransactionResult result = null;
            _player.RemoteCall(eventName, path, answer => result = answer, args);
            Pump(() => result != null);
            _player.Load(Send((ok, fail) => _api.SendGet(_api.PlayerUrl, ok, fail)));
            return result;
        }

        [Fact]
        public void NewDeviceSignsInAndLoadsItsPlayerAndTheStaticData()
        {
            PlayerPrefs.DeleteKey("refresh_token");
            SignIn();

            var id = _player.Player.Id;
            Assert.False(string.IsNullOrEmpty(id));
            Assert.Equal(500, _player.Player.Money.Silver);
            Assert.Equal("Sloop", _data.Read<WarshipData>("ships/0").Name);
            Assert.IsType<RouletteReward>(_data.Read<ChestData>("chests/silver").Reward);

            SignIn();
            Assert.Equal(id, _player.Player.Id);
        }

        [Fact]
        public void BuyingAShopItemPaysForItAndGivesIt()
        {
            SignIn();

            Assert.True(Act("/market", "buy_item", "orders", "plank_3").Success);
            Assert.Equal(440, _player.Read<int>("money/silver"));
            Assert.Equal(5, _player.Player.Consumables.Plank);
        }

        [Fact]
        public void TooLittleMoneyIsRefusedAndChangesNothing()
        {
            SignIn();
            Assert.True(Act("/market", "buy_item", "orders", "chest_gold").Success);

            var refused = Act("/market", "buy_item", "orders", "chest_gold");

            Assert.False(refused.Success);
            Assert.Equal("Not enough money", refused.Message);
            Assert.Equal(0, _player.Read<int>("money/gold"));
            Assert.Equal(1, _player.Read<int>("chests/gold"));
        }

        [Fact]
        public void OpeningAChestSpendsItAndAwardsTheServersRoll()
        {
            SignIn();

            var opened = Act("/chests", "open", "bronze", false);

            Assert.True(opened.Success);
            var range = Convert.ToInt32(opened.Info["range"]);
            Assert.InRange(range, 1, 4);
            Assert.Equal(0, _player.Read<int>("chests/bronze"));
            Assert.Equal(range <= 3 ? 550 : 500, _player.Read<int>("money/silver"));
            Assert.Equal(range <= 3 ? 20 : 22, _player.Read<int>("money/gold"));
            Assert.False(Act("/chests", "open", "bronze", false).Success);
        }

        [Fact]
        public void UpgradingAShipPartPaysAndStartsItsTimer()
        {
            SignIn();

            Assert.True(Act("/ships/upgrade", "upgrade_part", 0, "hull").Success);

            var hull = _player.Player.Ships[0].Hull;
            Assert.Equal(1, hull.Level);
            Assert.True(hull.IsUpgrading(_player));
            Assert.Equal(400, _player.Read<int>("money/silver"));
        }

        [Fact]
        public void GoldIsExchangedForSilverAtTheTiersPrice()
        {
            SignIn();
            var request = new ExchangeRequest { ExchangeId = 1, Source = ExchangePriceType.Gold, Target = ExchangePriceType.Silver, Value = 1000 };

            var answer = Json.Deserialize<ExchangeRequestResponse>(Send((ok, fail) => _api.SendPost(_api.PlayerUrl + "/exchange", Json.Serialize(request), ok, fail)));
            _player.Load(Send((ok, fail) => _api.SendGet(_api.PlayerUrl, ok, fail)));

            Assert.True(answer.ExchangeApplied);
            Assert.Equal(12, _player.Read<int>("money/gold"));
            Assert.Equal(1500, _player.Read<int>("money/silver"));
        }

        [Fact]
        public void TopListsThePlayersOfItsPeriod()
        {
            SignIn();
            var tops = new TopsController(_api);

            var players = Send((ok, fail) => tops.Refresh("damage", list => ok(string.Join(",", list.ConvertAll(entry => entry.PlayerId + ":" + entry.Score))), fail));

            Assert.Equal(_player.Player.Id + ":0", players);
            Assert.True(tops.GetTop("damage").EndTime > DateTime.UtcNow);
        }
    }
}
