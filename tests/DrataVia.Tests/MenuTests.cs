using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Warship.Rest.Contracts.Common;
using Warship.Rest.Contracts.Responses.Exchanges;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The menu's jobs that run without a scene: settings, language, the exchange's price, the rate-game and
    /// community popups, the offers, a purchase and analytics, through the game's classes as App makes them.
    /// </summary>
    [Collection("Engine")]
    public class MenuTests : IDisposable
    {
        private readonly string _data = Path.Combine(Path.GetTempPath(), "t10-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldData = Application.persistentDataPath;
        private GameServer.GameServer _server;

        public MenuTests()
        {
            Engine.Reset();
            Application.persistentDataPath = _data;
            Relaunch();
        }

        public void Dispose()
        {
            _server?.Dispose();
            Engine.Reset();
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
            typeof(Settings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private static void Pump(Func<bool> done)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "nothing came");
                Engine.Frame();
                System.Threading.Thread.Sleep(5);
            }
        }

        /// <summary>
        /// What the inspector holds: every empty serialized widget of the component gets a child holding it.
        /// </summary>
        private static T Wire<T>(T component, bool prefab = false, int depth = 2) where T : Component
        {
            for (var type = component.GetType(); type.Assembly == typeof(App).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                             .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(component) == null))
                {
                    var widget = field.FieldType;
                    if (widget != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(widget) || widget.IsAbstract || depth == 0)) continue;
                    var child = prefab ? Engine.MakePrefab(() => new GameObject(field.Name)) : new GameObject(field.Name);
                    child.SetActive(false);
                    child.transform.SetParent(component.transform, false);
                    if (widget == typeof(GameObject)) field.SetValue(component, child);
                    else if (typeof(Transform).IsAssignableFrom(widget)) field.SetValue(component, widget == typeof(RectTransform) ? child.AddComponent<RectTransform>() : child.transform);
                    else field.SetValue(component, Wire(prefab ? Engine.MakePrefab(() => child.AddComponent(widget)) : child.AddComponent(widget), prefab, depth - 1));
                    child.SetActive(true);
                }
            return component;
        }

        /// <summary>
        /// The boot scene's Bootstrapper and the object holding Boot and App as the start scene places it, UIRoot in App's inspector field; App.Init
        /// builds App's services, InitImpl the rest; Backend signs in to the server's stand-in and the menu's
        /// menu's screens come as LateLoadMenu makes them.
        /// </summary>
        private void StartApp()
        {
            _server = new GameServer.GameServer().Start();
            App.BackendServer = _server.Url;
            var text = Resources.Load<TextAsset>("localization");
            var bootstrapper = new GameObject("Bootstrapper");
            bootstrapper.SetActive(false);
            var loader = Wire(bootstrapper.AddComponent<Bootstrapper>());
            loader.loc = bootstrapper.AddComponent<Localization>();
            typeof(Bootstrapper).GetField("localizationText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loader, text);
            bootstrapper.SetActive(true);
            var boot = new GameObject("Boot");
            boot.SetActive(false);
            boot.AddComponent<Boot>();
            var app = boot.AddComponent<App>();
            app.mixer = new UnityEngine.Audio.AudioMixer();
            app.mixer.AddGroup("UI");
            var ui = new GameObject("UIRoot").AddComponent<UIRoot>();
            ui.transform.SetParent(boot.transform, false);
            Wire(ui);
            foreach (var (field, value) in new (string, object)[] { ("uiRoot", ui), ("localization", text), ("androidSettings", new AppSettings { servers = new List<ServerConfig>() }) })
                typeof(App).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, value);
            boot.SetActive(true);
            Engine.Frame();
            Engine.Frame();
            var initialized = false;
            App.Backend.Initialized += (s, e) => initialized = true;
            App.Backend.Initialize();
            Pump(() => initialized);
        }

        /// <summary>
        /// One of the menu's screens as LateLoadMenu creates it, from its prefab wired as the inspector holds it.
        /// </summary>
        private static T Screen<T>(string property) where T : BaseUI
        {
            Wire(Resources.Load<T>(typeof(T).Name), true);
            typeof(UIRoot).GetProperty(property).SetValue(App.UI, Boot.Create<T>(App.UI.Content));
            var screen = (T)typeof(UIRoot).GetProperty(property).GetValue(App.UI);
            screen.SetShow(false);
            return screen;
        }

        private static void MapMenuLoaded() =>
            ((EventHandler)typeof(App).GetField(nameof(App.MapMenuLoaded), BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App.Instance))(App.Instance, EventArgs.Empty);

        [Fact]
        public void SettingsAreSavedAndReadBackOnTheNextLaunch()
        {
            var firstRun = Settings.Inst.FirstRunTime.Long;
            Settings.Inst.Sensitivity.SetFloat(0.25f);
            Settings.Inst.IsGoogleAuth.SetBool(false);
            Settings.Inst.AddToPurchasesList("gold_50");

            Relaunch();

            Assert.Equal(0.25f, Settings.Inst.Sensitivity.Float);
            Assert.False(Settings.Inst.IsGoogleAuth.Bool);
            Assert.Equal(1f, Settings.Inst.MusicVolume.Float);
            Assert.Equal(firstRun, Settings.Inst.FirstRunTime.Long);
            Assert.Equal("gold_50", Settings.Inst.GetPurchasesList().Single().productId);
        }

        [Fact]
        public void ChosenLanguageIsKeptAndAMissingTextFallsBackToTheDefault()
        {
            const string table = "key\ten\tru\ngreeting\tHello\tПривет\n# note\nonly_en\tOnly English";
            var loc = new GameObject("Localization").AddComponent<Localization>();
            var changes = 0;
            loc.OnChanged += () => changes++;
            loc.Load(table);
            Assert.Equal(LocLang.en, loc.Language);

            loc.SetLanguage(LocLang.ru);

            Assert.Equal(2, changes);
            Assert.Equal("Привет", loc.Get("greeting"));
            Assert.Equal("Only English", loc.Get("only_en"));
            Assert.Equal("", loc.Get("missing"));
            var next = new GameObject("Localization").AddComponent<Localization>();
            next.Load(table);
            Assert.Equal(LocLang.ru, next.Language);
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

            Assert.Equal(1, exchange.GetSourceValue(100));
            Assert.Equal(4, exchange.GetSourceValue(550));
            Assert.Equal(8, exchange.GetSourceValue(1000));
        }

        [Fact]
        public void RateGameIsAskedAtAGoodMomentAndNotAgainTheSameDay()
        {
            StartApp();
            var rate = Screen<UIRateGame>(nameof(UIRoot.RateGame));
            MapMenuLoaded();
            Assert.False(rate.gameObject.activeSelf);

            Settings.Inst.BattlesSinceLvl6.SetInt(6);
            MapMenuLoaded();
            Assert.True(rate.gameObject.activeSelf);
            Assert.True(Settings.Inst.RateShowed.Bool);

            rate.SetShow(false);
            MapMenuLoaded();
            Assert.False(rate.gameObject.activeSelf);
        }

        [Fact]
        public void CommunityPopupIsShownFromItsLevelWhileItsViewsLast()
        {
            StartApp();
            var popup = Screen<UISocialPopup>(nameof(UIRoot.SocialPopup));
            MapMenuLoaded();
            Assert.False(popup.gameObject.activeSelf);

            App.Backend.PlayerData.Update("experience", 100);
            MapMenuLoaded();
            Assert.True(popup.gameObject.activeSelf);

            App.UI.HideSocialPopup();
            App.Backend.PlayerData.Update("joinCommunity", 1);
            MapMenuLoaded();
            Assert.False(popup.gameObject.activeSelf);
        }

        private void InitPurchaser()
        {
            var ok = false;
            App.Instance.StartCoroutine(App.Purchaser.Init(() => ok = true, () => Assert.Fail("the store did not start"), () => { }));
            Pump(() => ok && App.Purchaser.InitOk);
        }

        [Fact]
        public void SecondOfferStartsOnALaunchAfterTheFirstOfferEnded()
        {
            PlayerPrefs.SetString("first_run_time", DateTime.UtcNow.AddDays(-2).Ticks.ToString());
            Relaunch();
            StartApp();
            InitPurchaser();

            Assert.False(App.Purchaser.Offers[0].IsInTimeSpan());
            Assert.Equal("offer_2", BackendEx.GetOffer().id);
        }

        [Fact]
        public void PurchaseIsRefusedByTheStoreAndAForgedReceiptIsNotAccepted()
        {
            StartApp();
            InitPurchaser();
            var premium = App.Purchaser.Premiums[0];
            var results = new List<string>();

            App.Purchaser.Buy(premium, () => results.Add("paid"), () => results.Add("refused"));
            Pump(() => results.Count == 1);
            App.Purchaser.Buy(premium, () => results.Add("paid"), () => results.Add("refused"));
            StandardPurchasingModule.TestCompletePurchase(premium.id, "{\"Store\":\"GooglePlay\",\"Payload\":\"forged\"}");
            Pump(() => results.Count == 2);

            Assert.Equal(new[] { "refused", "refused" }, results);
            Assert.Empty(StandardPurchasingModule.PendingPurchases);
            Assert.False(App.Backend.IsPremium);
            Assert.Null(Settings.Inst.GetPurchasesList());
        }

        [Fact]
        public void AnalyticsEventsReachEveryService()
        {
            new GameObject("Boot", typeof(Boot));
            var analytics = Boot.Create<Analytics>();
            analytics.Add(Boot.Create<UnityAnalytics>().Init());
            analytics.Add(Boot.Create<AppsFlyerAnalyticsService>().Init());
            analytics.Add(Boot.Create<AppMetricaAnalyticsService>().Init());
            UnityEngine.Analytics.Analytics.Events.Clear();
            AppsFlyer.TrackedEvents.Clear();
            AppMetrica.Instance.ReportedEvents.Clear();

            analytics.SendStarsRating(4);
            analytics.Purchase("USD", "1.99");
            analytics.DebugEvent("gdpr_accept");

            Assert.Equal(new[] { "Stars_Rating", "transaction" }, UnityEngine.Analytics.Analytics.Events.Select(e => e.Name));
            Assert.Equal("4", UnityEngine.Analytics.Analytics.Events[0].Data["stars"]);
            Assert.Equal(2, AppsFlyer.TrackedEvents.Count);
            Assert.Equal(new[] { "Stars_Rating {stars=4}", "DEBUG {gdpr_accept=}" }, AppMetrica.Instance.ReportedEvents.Select(e => e.ToString()));
        }
    }
}
