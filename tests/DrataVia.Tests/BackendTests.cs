/*
 * Runs the client's Backend against a GameServer started fresh for each test, with the engine
 * reset before and after, so no test sees another's player or objects. The Engine collection keeps
 * these tests from running alongside the other engine tests, because the engine's state is static
 * and shared. The constructor builds the scene parts Backend needs and points its API at the
 * server's address. SignIn then runs the start-up order every test needs first: the sign-in, the
 * static data, then the player. Wait turns each callback-style call into a plain return by pumping
 * engine frames until the callback has run. Each test checks money and items in the player's
 * document, often again after LoadPlayer to show that the server kept them.
 */
using System;
using Common.Models.Results;
using Common.Models.Reward;
using Warship.DataAccess.Contracts.Exchange;
using Warship.Rest.Contracts.Common;
using Warship.Rest.Contracts.Requests.Commands;
using UnityEngine;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// Backend against the stand-in of the game's server, started on a free loopback port: the sign-in, the
    /// static data, the player's document and the actions of its tree, and the exchange.
    /// </summary>
    [Collection("Engine")]
    public class BackendTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own instance, so each gets its own server, started when this field is
        /// set before the constructor body runs; Dispose stops it.
        /// </summary>
        private readonly GameServer.GameServer _server = new GameServer.GameServer().Start();
        private readonly Backend _backend;

        /// <summary>
        /// The scene's part: Boot and App on one object (App.Awake stops short without the boot scene's
        /// Bootstrapper), App's UIRoot as its inspector field, and the Backend App's InitImpl makes, here on the
        /// stand-in's address; the actions reach both through App.
        /// </summary>
        public BackendTests()
        {
            // Reset comes first so objects and static engine state left by an earlier test are
            // gone before this scene is built.
            Engine.Reset();
            var coroutine = new GameObject("Coroutines").AddComponent<TestResourcesManager>();
            // The one TestResourcesManager object serves both as the Backend's tick source,
            // through Tickable, and as its coroutine runner.
            _backend = new Backend(new Tickable(coroutine), coroutine, new GameObject("Http").AddComponent<Http>());
            // Every request from here on goes to this test's server on its loopback port.
            _backend._api.Server = _server.Url;
            var app = new GameObject("Boot", typeof(Boot), typeof(App)).GetComponent<App>();
            // Host.Set writes App's fields by name, as the inspector would, so that App and the
            // actions reach this Backend.
            Host.Set(app, "uiRoot", Boot.Create<UIRoot>());
            Host.Set(app, "backend", _backend);
        }

        public void Dispose()
        {
            _server.Dispose();
            Engine.Reset();
        }

        /// <summary>
        /// The callback stores the value and sets done, and TestGame.Pump runs engine frames until
        /// done is true, reporting the message if it never becomes true; the answer is whatever the
        /// callback passed, which can be null or false.
        /// </summary>
        private static T Wait<T>(Action<Action<T>> call)
        {
            var answer = default(T);
            var done = false;
            call(value => (answer, done) = (value, true));
            TestGame.Pump(() => done, "no answer from the server");
            return answer;
        }

        /// <summary>
        /// What the start-up sequence runs with the universal sign-in: the guest's sign-in, the static data,
        /// then the handbooks and the player's document.
        /// </summary>
        private void SignIn()
        {
            // The old token is kept so the wait below ends only when a new one arrives; on a
            // second SignIn in the same test a token is already set, so waiting merely for any
            // token would end at once. SetUser, reached through the private field, starts the
            // sign-in, and the changed token is its visible result.
            var token = _backend._api.AccessToken;
            ((Common.Client.Data.PlayerData)Host.Get(_backend, "_playerData")).SetUser("");
            TestGame.Pump(() => _backend._api.AccessToken != token, "no answer from the server");
            // UpdateAll answers through a success and an error callback; both end the wait, and
            // the assert fails the test on an error.
            Assert.True(Wait<bool>(done => _backend.CommonData.UpdateAll(() => done(true), error => done(false))));
            // This runs only after UpdateAll has answered, matching the start-up order.
            _backend.ReadStaticData();
            Wait<bool>(done => _backend.LoadPlayer(() => done(true)));
        }

        /// <summary>
        /// Reads a money count by its path in the player's document, for example money/silver.
        /// </summary>
        private int Money(string kind) => _backend.PlayerData.Read<int>("money/" + kind);

        [Fact]
        public void NewDeviceSignsInAndLoadsItsPlayerAndTheStaticData()
        {
            // With no saved refresh token the sign-in makes a new guest player, which IsNewUser
            // then reports.
            PlayerPrefs.DeleteKey("refresh_token");
            SignIn();

            var id = _backend.PlayerData.Player.Id;
            Assert.False(string.IsNullOrEmpty(id));
            // A new player starts with 500 silver, the base the other tests here count from.
            Assert.Equal(500, Money("silver"));
            Assert.True(_backend.IsNewUser);
            Assert.Equal("Dover", _backend.GetShipName(0));
            Assert.IsType<RouletteReward>(_backend.Chests["silver"].Reward);

            // The second sign-in starts from what the first left behind and must land on the same
            // player id.
            SignIn();
            Assert.Equal(id, _backend.PlayerData.Player.Id);
        }

        [Fact]
        public void BuyingAShopItemPaysForItAndGivesIt()
        {
            SignIn();

            // plank_3 costs 60 silver, so 500 becomes 440, and the planks count reads 5
            // afterwards.
            Assert.True(Wait<ITransactionResult>(done => _backend.Actions.Market.BuyItem(_backend.PlayerData, "orders", "plank_3", done)).Success);
            Assert.Equal(440, Money("silver"));
            Assert.Equal(5, _backend.PlayerData.Player.Consumables.Plank);
        }

        [Fact]
        public void TooLittleMoneyIsRefusedAndChangesNothing()
        {
            SignIn();
            // The first gold chest spends all the gold, so the server refuses the second with its
            // message and nothing changes: gold stays 0 and one chest is held.
            Assert.True(Wait<ITransactionResult>(done => _backend.Actions.Market.BuyItem(_backend.PlayerData, "orders", "chest_gold", done)).Success);

            var refused = Wait<ITransactionResult>(done => _backend.Actions.Market.BuyItem(_backend.PlayerData, "orders", "chest_gold", done));

            Assert.False(refused.Success);
            Assert.Equal("Not enough money", refused.Message);
            Assert.Equal(0, Money("gold"));
            Assert.Equal(1, _backend.PlayerData.Read<int>("chests/gold"));
        }

        [Fact]
        public void OpeningAChestSpendsItAndAwardsTheServersRoll()
        {
            SignIn();

            // The server rolls the reward, so either outcome passes: 50 more silver (550, 20) or 2
            // more gold (500, 22). Reloading must give the same pair, showing the server kept the
            // roll, and the bronze chest count drops to 0.
            var opened = Wait<ITransactionResult>(done => _backend.Actions.Chests.OpenChest(_backend.PlayerData, "bronze", false, done));

            Assert.True(opened.Success);
            var money = (Money("silver"), Money("gold"));
            Assert.True(money == (550, 20) || money == (500, 22));
            Wait<bool>(done => _backend.LoadPlayer(() => done(true)));
            Assert.Equal(money, (Money("silver"), Money("gold")));
            Assert.Equal(0, _backend.PlayerData.Read<int>("chests/bronze"));
        }

        [Fact]
        public void DailyGiftIsGivenOnceADay()
        {
            SignIn();

            // A second take on the same day is refused; silver counts the gift once, 500 + 100 =
            // 600, both before and after reloading, and the daily counter reads 1.
            Assert.True(Wait<ITransactionResult>(done => _backend.Actions.Awards.Daily.TakeDailyReward(_backend.PlayerData, false, done)).Success);
            Assert.False(Wait<ITransactionResult>(done => _backend.Actions.Awards.Daily.TakeDailyReward(_backend.PlayerData, false, done)).Success);

            Assert.Equal(600, Money("silver"));
            Wait<bool>(done => _backend.LoadPlayer(() => done(true)));
            Assert.Equal(600, Money("silver"));
            Assert.Equal(1, _backend.PlayerData.Read<int>("awards/daily/day/value"));
        }

        [Fact]
        public void UpgradingAShipPartPaysAndStartsItsTimer()
        {
            SignIn();

            // Upgrading the hull of ship 0 costs 100 silver (500 to 400), sets its level to 1 and
            // starts the timer that IsUpgrading checks against the player's document.
            Assert.True(Wait<ITransactionResult>(done => _backend.Actions.Ships.Upgrade.UpgradePart(_backend.PlayerData, 0, "hull", done)).Success);

            var hull = _backend.GetCurrentPlayerShip().Hull;
            Assert.Equal(1, hull.Level);
            Assert.True(hull.IsUpgrading(_backend.PlayerData));
            Assert.Equal(400, Money("silver"));
        }

        [Fact]
        public void AnAppliedExchangeReloadsThePlayer()
        {
            SignIn();
            // Silver must read 1500, 500 plus the 1000 asked, with no LoadPlayer in the test, so
            // MakeExchange itself brings the player up to date. An error answers null, which makes
            // the ExchangeApplied check throw and fail the test.
            var request = new ExchangeRequest { ExchangeId = 1, Source = ExchangePriceType.Gold, Target = ExchangePriceType.Silver, Value = 1000 };

            var answer = Wait<ExchangeRequestResponse>(done => _backend.MakeExchange(request, done, error => done(null)));

            Assert.True(answer.ExchangeApplied);
            Assert.Equal(1500, Money("silver"));
        }
    }
}
