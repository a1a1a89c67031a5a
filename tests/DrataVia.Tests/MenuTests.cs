/*
 * Tests the menu's services that need no scene, plus the offer and receipt flow, each against its
 * own saved-data folder. The constructor points persistentDataPath at a fresh temporary directory
 * and relaunches, so PlayerPrefs and the Settings singleton start empty. Dispose restores the old
 * path, relaunches again and deletes the directory. Relaunch is also called in the middle of tests
 * to show that only saved values survive a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Pirates.Scripts.Statistics;
using Warship.Rest.Contracts.Common;
using Warship.Rest.Contracts.Responses.Exchanges;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The menu's jobs that run without a scene (settings, the exchange's price, analytics) through the game's classes,
    /// and the second offer and a purchase's receipt check from the host's start.
    /// </summary>
    [Collection("Engine")]
    public class MenuTests : HostedTest
    {
        /// <summary>
        /// One folder per test instance, named with a GUID in its 32-digit form so two instances do
        /// not share one.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "t10-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldData = Application.persistentDataPath;

        public MenuTests()
        {
            Application.persistentDataPath = _data;
            Relaunch();
        }

        public override void Dispose()
        {
            // The base class is disposed first, then the path is put back and read again so later
            // tests see the previous data.
            base.Dispose();
            Application.persistentDataPath = _oldData;
            Relaunch();
            if (Directory.Exists(_data)) Directory.Delete(_data, true);
        }

        /// <summary>
        /// A new launch of the game: what it keeps is what PlayerPrefs saved, Settings made anew from it.
        /// </summary>
        private static void Relaunch()
        {
            PlayerPrefs.Reload();
            // Clearing the private static instance makes the next Settings.Inst build a new object
            // from the reloaded prefs.
            typeof(Settings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>The host's start up to the main menu, and the store's start.</summary>
        private void StartMenu()
        {
            TestGame.StartMenu(Server);
            // Tests that buy or read offers wait for the store as well as the menu.
            TestGame.Pump(() => App.Purchaser.InitOk, "the store did not start");
        }

        [Fact]
        public void SettingsAreSavedAndReadBackOnTheNextLaunch()
        {
            // The first-run time is read before the relaunch, to check that it is kept rather than
            // set anew.
            var firstRun = Settings.Inst.FirstRunTime.Long;
            Settings.Inst.Sensitivity.SetFloat(0.25f);
            Settings.Inst.IsGoogleAuth.SetBool(false);
            Settings.Inst.AddToPurchasesList("gold_50");

            Relaunch();

            Assert.Equal(0.25f, Settings.Inst.Sensitivity.Float);
            Assert.False(Settings.Inst.IsGoogleAuth.Bool);
            // Music volume was never set, so it must come back at its default of 1.
            Assert.Equal(1f, Settings.Inst.MusicVolume.Float);
            Assert.Equal(firstRun, Settings.Inst.FirstRunTime.Long);
            Assert.Equal("gold_50", Settings.Inst.GetPurchasesList().Single().productId);
        }

        [Fact]
        public void AccuracyIsKeptOverTheBattles()
        {
            // The key is removed first so no earlier saved accuracy counts.
            PlayerPrefs.DeleteKey("player_accuracy");
            var accuracy = new PlayerAccuracy();
            accuracy.AddShoot();
            accuracy.AddShoot();
            accuracy.AddHit();
            // Two shots and one hit give 0.5. A new PlayerAccuracy reads that back, and the second
            // OnBattleFinished must leave it unchanged.
            accuracy.OnBattleFinished();
            accuracy.OnBattleFinished();

            Assert.Equal(0.5, new PlayerAccuracy().Accuracy);
        }

        [Fact]
        public void ExchangeIsPricedBetweenItsTiers()
        {
            var exchange = new ExchangeResponse
            {
                SourcePrice = ExchangePriceType.Gold,
                TargetPrice = ExchangePriceType.Silver,
                Prices = new List<ExchangePriceResponse> { new ExchangePriceResponse { Value = 100, Price = 1 }, new ExchangePriceResponse { Value = 1000, Price = 8 }, new ExchangePriceResponse { Value = 10000, Price = 70 } },
            };

            // The expected values lie on straight lines between tiers. 550 is halfway from 100 to
            // 1000, so halfway from 1 to 8 gives 4.5, expected as 4. 5500 is halfway from 1000 to
            // 10000, giving 8 + 31 = 39. 20000 is twice the last tier, so 2 × 70 = 140.
            Assert.Equal(1, exchange.GetSourceValue(100));
            Assert.Equal(4, exchange.GetSourceValue(550));
            Assert.Equal(8, exchange.GetSourceValue(1000));
            Assert.Equal(39, exchange.GetSourceValue(5500));
            Assert.Equal(140, exchange.GetSourceValue(20000));
        }

        [Fact]
        public void SecondOfferStartsOnALaunchAfterTheFirstOfferEnded()
        {
            // The first run is moved two days back and stored as ticks text under the key Settings
            // reads. The relaunch makes Settings pick it up.
            PlayerPrefs.SetString("first_run_time", DateTime.UtcNow.AddDays(-2).Ticks.ToString());
            Relaunch();
            StartMenu();

            Assert.False(App.Purchaser.Offers[0].IsInTimeSpan());
            Assert.Equal("offer_2", BackendEx.GetOffer().id);
        }

        [Fact]
        public void APurchaseTheStoreReportsPaidIsRefusedByItsReceiptCheckAndGivesNothing()
        {
            StartMenu();
            var premium = App.Purchaser.Premiums[0];
            var results = new List<string>();

            // Buy registers the paid and refused callbacks. The module then completes the purchase
            // with a Google Play receipt whose payload is only a token, and the receipt check
            // refuses it.
            App.Purchaser.Buy(premium, () => results.Add("paid"), () => results.Add("refused"));
            StandardPurchasingModule.TestCompletePurchase(premium.id, "{\"Store\":\"GooglePlay\",\"Payload\":\"token\"}");
            TestGame.Pump(() => results.Count == 1, "nothing came");

            Assert.Equal(new[] { "refused" }, results);
            // Nothing is left pending, premium is not granted and no purchase is saved, so the
            // list stays null.
            Assert.Empty(StandardPurchasingModule.PendingPurchases);
            Assert.False(App.Backend.IsPremium);
            Assert.Null(Settings.Inst.GetPurchasesList());
        }

        [Fact]
        public void AnalyticsEventsReachEveryService()
        {
            // A Boot object is created before Boot.Create is used for the analytics services.
            new GameObject("Boot", typeof(Boot));
            var analytics = Boot.Create<Analytics>();
            analytics.Add(Boot.Create<UnityAnalytics>().Init());
            analytics.Add(Boot.Create<AppsFlyerAnalyticsService>().Init());
            analytics.Add(Boot.Create<AppMetricaAnalyticsService>().Init());
            // Events recorded during Init are cleared so only the three calls below count.
            UnityEngine.Analytics.Analytics.Events.Clear();
            AppsFlyer.TrackedEvents.Clear();
            AppMetrica.Instance.ReportedEvents.Clear();

            analytics.SendStarsRating(4);
            analytics.Purchase("USD", "1.99");
            analytics.DebugEvent("gdpr_accept");

            // Unity Analytics gets the rating and the purchase but not the debug event. AppsFlyer
            // gets two events. AppMetrica gets the rating and the debug event, in that order.
            Assert.Equal(new[] { "Stars_Rating", "transaction" }, UnityEngine.Analytics.Analytics.Events.Select(e => e.Name));
            Assert.Equal("4", UnityEngine.Analytics.Analytics.Events[0].Data["stars"]);
            Assert.Equal(2, AppsFlyer.TrackedEvents.Count);
            Assert.Equal(new[] { "Stars_Rating {stars=4}", "DEBUG {gdpr_accept=}" }, AppMetrica.Instance.ReportedEvents.Select(e => e.ToString()));
        }
    }
}
