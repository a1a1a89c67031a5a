/*
 * Runs the bank, the shop, the settings and the menu's popups through their controls and checks
 * each result on the player's document and on the screen. The constructor hooks Unity's log and
 * then starts the menu synced with the server, and Dispose unhooks the log before the base
 * teardown. Controls are reached through the screens' bindings or through private fields read by
 * Host.Get, and the Tap helpers refuse any control that is not shown. Results that take a round
 * trip are awaited with TestGame.Pump. Several tests reset the engine and start again to check
 * what a new start keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The bank, the shop and the menu's popups as a user runs them from the main menu the host's start shows a
    /// returning player, checked on the player's document and on the screen.
    /// </summary>
    [Collection("Engine")]
    public class MenuJobsBankTests : HostedTest
    {
        public MenuJobsBankTests()
        {
            // The hook is added before the start so that log lines written during the start are
            // also collected.
            Application.logMessageReceived += Logged;
            TestGame.StartMenuSynced(Server);
        }

        /// <summary>
        /// Only the message text is kept; the stack and the log type are dropped, so checks match
        /// whole messages.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        private void Logged(string text, string stack, LogType type) => _log.Add(text);

        public override void Dispose()
        {
            // Application.logMessageReceived is static, so without this the finished test's
            // handler would keep collecting lines from later tests.
            Application.logMessageReceived -= Logged;
            base.Dispose();
        }

        /// <summary>
        /// The getter is evaluated on each read, so after an Engine.Reset it sees the new backend's
        /// document.
        /// </summary>
        private static Warship.Models.State.Player Player => App.Backend.PlayerData.Player;

        /// <summary>Taps a control the screens do not bind in App.UIManager (a tab, a shop item's button): only when shown.</summary>
        private static void Tap(Selectable control)
        {
            // A direct click or setter would act on a hidden control too, so a hidden control
            // fails the test instead.
            Assert.True(control.gameObject.activeInHierarchy, control.name + " is not shown");
            // A toggle is switched on rather than clicked so that its group turns the others off.
            // Any other Selectable is cast to Button and throws if it is not one. Engine.Frame
            // then lets the screens react.
            if (control is Toggle toggle) toggle.isOn = true;
            else ((Button)control).OnPointerClick(null);
            Engine.Frame();
        }

        /// <summary>The buy button of the bank's item that sells the order.</summary>
        private static Button BuyButton(string order) => (Button)Host.Get(App.UI.Bank.GetComponentsInChildren<UIBuyObject>()
            .Single(item => (string)Host.Get(item, "_codeName") == order), "_buyBtn");

        /// <summary>The store's stand-in has started (its restore wait over); its purchases answer unpaid.</summary>
        private static void StoreReady() => TestGame.Pump(() => App.Purchaser.InitOk, "the store did not start");

        /// <summary>A purchase asked of the store ends, unpaid: the wait it shows is hidden again.</summary>
        private static void Unpaid() => TestGame.Pump(() => !App.UI.Wait.gameObject.activeSelf, "the store did not answer");

        [Fact]
        public void ABankTabTappedHidesTheOthers()
        {
            TestGame.Press(UIEnums.UIMainMenu_Chests);
            var bank = App.UI.Bank;
            // Each tab is paired with the panel it should leave as the only one shown.
            var tabs = new[] { (bank.salesButton, bank.panelSales), (bank.silverButton, bank.panelSilver), (bank.goldButton, bank.panelGold),
                (bank.rubyButton, bank.panelRuby), (bank.itemsButton, bank.panelItems), (bank.chestsButton, bank.panelChests) };
            foreach (var (tab, panel) in tabs)
            {
                Tap(tab);
                // The comparison is against a one-element sequence, so a second active panel or a
                // missing one both fail.
                Assert.Equal(new[] { panel }, tabs.Select(t => t.Item2).Where(p => p.activeInHierarchy));
            }
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheBankSellsAmmoForSilverAndAChestForGoldAndRefusesAChestThePlayerCannotPay()
        {
            TestGame.Press(UIEnums.UIMainMenu_Chests);
            // GetComponentsInChildren skips inactive objects, so the items tab must be shown
            // before BuyButton can find its items. Single throws on no match or on several.
            Tap(App.UI.Bank.itemsButton);

            Tap(BuyButton("bomb_5"));
            // Pump re-evaluates the condition until it holds, which covers the purchase's round
            // trip to the server.
            TestGame.Pump(() => Player.Ammo.Bomb == 10 && Player.Money.Silver == 400, "the bombs did not come");
            Tap(BuyButton("chest_gold"));
            TestGame.Pump(() => Player.Chests.Gold == 1 && Player.Money.Gold == 0, "the chest did not come");

            // Taking the other tests' starting gold of 20, the first chest left 0 gold, so this
            // tap must be refused with a dialog and no second chest.
            Tap(BuyButton("chest_gold"));
            Assert.True(App.UI.DialogWindow.gameObject.activeInHierarchy, "no word of too little gold");
            Assert.Equal(1, Player.Chests.Gold);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void AChestShortOfSilverIsBoughtAfterGoldIsExchangedForTheSilverMissing()
        {
            TestGame.Press(UIEnums.UIMainMenu_Chests);
            Tap(App.UI.Bank.itemsButton);
            Tap(BuyButton("chest_silver"));
            TestGame.Pump(() => Player.Chests.Silver == 1, "the chest did not come");

            // The second chest is short of silver, so the exchange popup is confirmed here. All
            // the silver is spent and gold goes from 20 to 19 for the silver that was missing.
            Tap(BuyButton("chest_silver"));
            TestGame.Press(UIEnums.UIMoneyExchangePopup_Buy);
            TestGame.Pump(() => Player.Chests.Silver == 2 && Player.Money.Silver == 0 && Player.Money.Gold == 19, "the chest did not come after the exchange");
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void FreeGoldIsGivenForAnAd()
        {
            TestGame.Press(UIEnums.UIMainMenu_FreeGold);
            // The wait expects 22 gold, that is 2 more than the 20 gold the other tests keep.
            TestGame.Pump(() => Player.Money.Gold == 22, "the free gold did not come");
        }

        [Fact]
        public void TheGoldTabOffersFreeGoldAndAGoldPackTheStoreLeavesUnpaid()
        {
            // The store is waited on first so that the purchase reaches it and gets its unpaid
            // answer.
            StoreReady();
            TestGame.Press(UIEnums.UIMainMenu_Chests);
            Tap(App.UI.Bank.goldButton);
            Assert.True(App.UI.Bank.panelGold.activeInHierarchy);

            Tap(BuyButton("gold_50"));
            Unpaid();
            Assert.Equal(20, Player.Money.Gold);
            // The unpaid answer leaves the player on the bank screen with the gold unchanged.
            Assert.Equal(UIRoot.UIState.Bank, App.UI.State);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheCorsairPatentShowsItsDaysAndGoldAndTheStoreLeavesItUnpaid()
        {
            StoreReady();
            TestGame.Press(UIEnums.UIMainMenu_CorsairButton);
            // Only the number before the space is checked, so the unit's wording does not matter.
            Assert.StartsWith("7 ", App.UI.CorsairBuyPopup._7DaysPeriod.text);
            Assert.StartsWith("21 ", App.UI.CorsairBuyPopup._21DaysPeriod.text);
            TestGame.Press(UIEnums.CorsairBuyPopUp_7DaysBuy);

            TestGame.Press(UIEnums.UICorsairOffer_Buy);
            Unpaid();
            Assert.True(App.UI.CorsairOffer.gameObject.activeInHierarchy);
            // With the store unpaid, the 7-day patent's award counter stays at 0 while the offer
            // screen stays open.
            Assert.Equal(0, App.Backend.Awards.Corsair7.Counters.Amount.GetValue(App.Backend.PlayerData));
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheStarterKitShowsItsGoodsAndItsShipAndClosesUnpaid()
        {
            StoreReady();
            TestGame.Press(UIEnums.UIMainMenu_StarterKitBox);
            Assert.True(App.UI.Offer.gameObject.activeInHierarchy);
            // The kit shows the backend's ship at index 1 and two goods in its scroll.
            Assert.Equal(App.Backend.Ships[1].Name, App.UI.Offer.ShipName.text);
            Assert.Equal(2, App.UI.Offer.ScrollItems.childCount);

            TestGame.Press(UIEnums.UIOffer_OnBuy);
            Unpaid();
            // An unpaid answer closes the offer without taking gold.
            Assert.False(App.UI.Offer.gameObject.activeInHierarchy);
            Assert.Equal(20, Player.Money.Gold);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void AGoldChestBoughtInTheChestsTabOpensAndShowsItsRoll()
        {
            TestGame.Press(UIEnums.UIMainMenu_Chests);
            // The row is found by its private _type field, and its buy button by _buyBtn.
            Tap((Button)Host.Get(ChestRow(ChestsType.gold), "_buyBtn"));
            TestGame.Pump(() => Player.Chests.Gold == 1 && App.UI.ChestView.gameObject.activeInHierarchy, "the chest was not bought");

            TestGame.Press(UIEnums.UIChestView_OpenButton);
            // A premium player's document is accepted whatever its gold; otherwise gold must be 15
            // once the chest is open.
            TestGame.Pump(() => Player.Chests.Gold == 0 && (Player.Money.Gold == 15 || App.Backend.IsPremium), "the chest did not open");
            Assert.NotEmpty(((Text)Host.Get(App.UI.ChestView, "_resultSpecialValueTxt")).text);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>The chests tab's row of a chest bought when none is left.</summary>
        private static UIChestBuyItem ChestRow(ChestsType type) =>
            App.UI.Bank.GetComponentsInChildren<UIChestBuyItem>().Single(row => (ChestsType)Host.Get(row, "_type") == type);

        [Fact]
        public void AnOwnedSilverChestOpensFromItsRow()
        {
            TestGame.Press(UIEnums.UIMainMenu_Chests);
            Tap(App.UI.Bank.itemsButton);
            Tap(BuyButton("chest_silver"));
            TestGame.Pump(() => Player.Chests.Silver == 1, "the chest did not come");

            // The chests tab must be shown, since ChestRow finds only the rows that are active.
            Tap(App.UI.Bank.chestsButton);
            Tap((Button)Host.Get(ChestRow(ChestsType.silver), "_openBtn"));
            // The Text object is captured once, and Pump re-reads its text on each check.
            var roll = (Text)Host.Get(App.UI.ChestView, "_resultSpecialValueTxt");
            TestGame.Pump(() => Player.Chests.Silver == 0 && roll.text != "", "the chest did not open");
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheMenusStartShowsTheDailyGiftAndOnceItIsTakenTheOfferOnTheNextStart()
        {
            // On the first synced start of this returning player, the daily gift is shown and the
            // offer is not.
            Assert.True(App.UI.DailyPanel.gameObject.activeInHierarchy);
            Assert.False(App.UI.Offer.gameObject.activeInHierarchy);
            var silver = Player.Money.Silver;
            TestGame.Press(UIEnums.UIDailyPanel_OnTake);
            TestGame.Pump(() => Player.Money.Silver > silver, "the daily reward did not come");

            // The second start is not synced, so the offer's appearance is awaited with Pump
            // rather than asserted at once.
            Engine.Reset();
            TestGame.StartMenu(Server);
            TestGame.Pump(() => App.UI.Offer.gameObject.activeInHierarchy, "the offer did not show");
            Assert.False(App.UI.DailyPanel.gameObject.activeInHierarchy);

            // The one offer available is shown again on the start after.
            Engine.Reset();
            TestGame.StartMenu(Server);
            TestGame.Pump(() => App.UI.Offer.gameObject.activeInHierarchy, "the offer did not show again");
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>
        /// The App.MapMenuLoaded event's delegate is read from its field and invoked directly,
        /// which runs each subscriber as a map load would. With no subscriber the delegate is null
        /// and the call throws.
        /// </summary>
        private static void MapMenuLoaded() =>
            ((EventHandler)Host.Get(App.Instance, nameof(App.MapMenuLoaded)))(App.Instance, EventArgs.Empty);

        [Fact]
        public void TheRateGameSendsTheStarsPicked()
        {
            // A returning player past six battles is asked when the menu's map loads.
            Settings.Inst.BattlesSinceLvl6.SetInt(6);
            // The counter is set before the event is raised, because the popup is decided when the
            // handlers run.
            MapMenuLoaded();
            TestGame.Press(UIEnums.UIRateGame_Stars14);
            // Item 2 is the third star, which is why the log line reads "Sending 3".
            TestGame.Press(UIEnums.UIRateStarItem_clicked, 2);
            TestGame.Press(UIEnums.UIRateStars_send);
            Assert.Contains("UIRateStars: Sending 3", _log);
            Assert.False(App.UI.RateStars.gameObject.activeInHierarchy);
        }

        [Fact]
        public void TheCommunityPopupOpensItsPageAndGivesItsGold()
        {
            // A player from level 1 is asked when the menu's map loads.
            App.Backend.PlayerData.Update("experience", 100);
            MapMenuLoaded();
            TestGame.Press(UIEnums.UISocialPopup_Enter);
            TestGame.Pump(() => Player.Money.Gold == 30, "the community's gold did not come");
            // The opened page is checked through the log line written for Application.OpenURL.
            Assert.Contains("Application.OpenURL: https://127.0.0.1/community", _log);
        }

        [Fact]
        public void SettingsKeepTheControlsSoundAndMusic()
        {
            TestGame.Press(UIEnums.UIMainMenu_Settings);
            TestGame.Press(UIEnums.UISettingsMenu_btnSelSteering, 1);
            // The Slider overload sets the value directly, and that fires the slider's
            // onValueChanged.
            Tap((Slider)Host.Get(Host.Get(App.UI, "settingsMenu"), "sliderSounds"), 0.3f);
            Tap((Slider)Host.Get(Host.Get(App.UI, "settingsMenu"), "sliderMusic"), 0.6f);
            TestGame.Press(UIEnums.UISettingsMenu_btnClose);

            // Option 1 of the steering buttons must leave the battle input on Steering.
            Assert.Equal(TypeControl.Steering, App.BattleInput.CurrentInput);
            // The volumes are compared to 3 decimals so that float rounding does not fail the
            // check.
            Assert.Equal(0.3f, Settings.Inst.SoundVolume.Float, 3);
            Assert.Equal(0.6f, Settings.Inst.MusicVolume.Float, 3);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void GraphicsLevelTwoAndALanguagePickedByItsFlagAreKeptOnTheNextStart()
        {
            TestGame.Press(UIEnums.UIMainMenu_Settings);
            var graphics = (Slider)Host.Get(Host.Get(App.UI, "settingsMenu"), "graphicSettings");
            // Setting 0 first guarantees that setting 2 is a change, since setting a slider to its
            // current value fires nothing.
            Tap(graphics, 0);
            Tap(graphics, 2);
            Tap(Flag(LocLang.ru));
            // Picking the flag changes the header's text at once, before the settings are closed.
            Assert.Equal("Уровень 1", App.UI.PlayerHeader.rank.text);
            TestGame.Press(UIEnums.UISettingsMenu_btnClose);

            Engine.Reset();
            TestGame.StartMenu(Server);
            // After a reset and a new start, the quality level, the slider and the flag must still
            // show the choices made.
            Assert.Equal(2, QualitySettings.currentLevel);
            Assert.Equal("Уровень 1", App.UI.PlayerHeader.rank.text);
            TestGame.Press(UIEnums.UIMainMenu_Settings);
            Assert.Equal(2, ((Slider)Host.Get(Host.Get(App.UI, "settingsMenu"), "graphicSettings")).value);
            Assert.True(Flag(LocLang.ru).isOn);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void AFirstStartOnADeviceInALanguageTheTableLacksIsInTheDefaultLanguage()
        {
            Engine.Reset();
            // The saved language is deleted so that the start falls back on the device language,
            // set here to French.
            PlayerPrefs.DeleteKey(Localization.PlayerPrefsKey);
            Application.systemLanguage = SystemLanguage.French;
            try
            {
                TestGame.StartMenu(Server);
            }
            finally
            {
                // The device language is restored in finally, so later tests in the collection
                // start in English even if the start throws.
                Application.systemLanguage = SystemLanguage.English;
            }
            // French has no entry in the table, so the language ends as English.
            Assert.Equal(LocLang.en, Boot.Localization.Language);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>The settings' flag of the language.</summary>
        private static Toggle Flag(LocLang language) => ((Component)Host.Get(Host.Get(App.UI, "settingsMenu"), "boxFlags"))
            .GetComponentsInChildren<UILangFlag>(true).Single(flag => flag.Language == language).GetComponent<Toggle>();

        [Fact]
        public void TheWaterToggleSwitchesTheMapsWaterAndIsSaved()
        {
            TestGame.Press(UIEnums.UIMainMenu_Settings);
            var toggle = (Toggle)Host.Get(Host.Get(App.UI, "settingsMenu"), "goodWater");
            // The toggle is set to the opposite of its current state, so the change always fires
            // whatever was saved before.
            var good = !toggle.isOn;
            Assert.True(toggle.gameObject.activeInHierarchy);
            toggle.isOn = good;

            // FindObjectOfType returns the first active WaterChooser in the scene.
            var water = UnityEngine.Object.FindObjectOfType<WaterChooser>();
            Assert.Equal(good, ((GameObject)Host.Get(water, "FancyWater")).activeSelf);
            Assert.Equal(!good, ((GameObject)Host.Get(water, "SimpleWater")).activeSelf);
            Assert.Equal(good, Settings.Inst.GoodWater.Bool);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>Drags a slider to the value: only when shown.</summary>
        private static void Tap(Slider slider, float value)
        {
            // Unlike the other Tap, this overload runs no engine frame.
            Assert.True(slider.gameObject.activeInHierarchy, slider.name + " is not shown");
            slider.value = value;
        }
    }
}
