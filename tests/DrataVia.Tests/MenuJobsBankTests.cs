using System;
using System.Linq;
using InProcessPhoton;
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
    public class MenuJobsBankTests : IDisposable
    {
        private readonly GameServer.GameServer _server = new GameServer.GameServer().Start();

        public MenuJobsBankTests()
        {
            Engine.Reset();
            PhotonServer.Reset();
            PlayerPrefs.DeleteAll();
            TestGame.StartMenu(_server);
            // The shipyard's first syncs, which write the server's money into the player's document, are over.
            TestGame.Pump(() => (bool)Host.Get(App.UI.NewUiShipYard, "isInited") && !App.UI.NewUiShipYard.isSyncing, "the shipyard did not sync");
        }

        public void Dispose()
        {
            _server.Dispose();
            PhotonServer.Reset();
            Engine.Reset();
        }

        private static Warship.Models.State.Player Player => App.Backend.PlayerData.Player;

        /// <summary>Taps a control the screens do not bind in App.UIManager (a tab, a shop item's button): only when shown.</summary>
        private static void Tap(Selectable control)
        {
            Assert.True(control.gameObject.activeInHierarchy, control.name + " is not shown");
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
        public void TheBankSellsAmmoForSilverAndAChestForGoldAndRefusesAChestThePlayerCannotPay()
        {
            TestGame.Press(UIEnums.UIMainMenu_Chests);
            Tap(App.UI.Bank.itemsButton);

            Tap(BuyButton("bomb_5"));
            TestGame.Pump(() => Player.Ammo.Bomb == 10, "the bombs did not come");
            Assert.Equal(400, Player.Money.Silver);
            Tap(BuyButton("chest_gold"));
            TestGame.Pump(() => Player.Chests.Gold == 1, "the chest did not come");
            Assert.Equal(0, Player.Money.Gold);

            Tap(BuyButton("chest_gold"));
            Assert.True(App.UI.DialogWindow.gameObject.activeInHierarchy, "no word of too little gold");
            Assert.Equal(1, Player.Chests.Gold);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheGoldTabOffersFreeGoldAndAGoldPackTheStoreLeavesUnpaid()
        {
            StoreReady();
            TestGame.Press(UIEnums.UIMainMenu_Chests);
            Tap(App.UI.Bank.goldButton);
            Assert.True(App.UI.Bank.panelGold.activeInHierarchy);

            Tap(BuyButton("gold_50"));
            Unpaid();
            Assert.Equal(20, Player.Money.Gold);
            Assert.Equal(UIRoot.UIState.Bank, App.UI.State);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheCorsairPatentShowsItsDaysAndGoldAndTheStoreLeavesItUnpaid()
        {
            StoreReady();
            TestGame.Press(UIEnums.UIMainMenu_CorsairButton);
            Assert.StartsWith("7 ", App.UI.CorsairBuyPopup._7DaysPeriod.text);
            Assert.StartsWith("21 ", App.UI.CorsairBuyPopup._21DaysPeriod.text);
            TestGame.Press(UIEnums.CorsairBuyPopUp_7DaysBuy);

            TestGame.Press(UIEnums.UICorsairOffer_Buy);
            Unpaid();
            Assert.True(App.UI.CorsairOffer.gameObject.activeInHierarchy);
            Assert.Equal(0, App.Backend.Awards.Corsair7.Counters.Amount.GetValue(App.Backend.PlayerData));
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void PremiumRefusedByTheStoreCanBeAskedAgainForThirtyDays()
        {
            StoreReady();
            TestGame.Press(UIEnums.UIMainMenu_PremiumBuyButton);
            TestGame.Press(UIEnums.UIPopUpPremium_Buy10DaysPremium);
            Unpaid();

            TestGame.Press(UIEnums.UIMainMenu_PremiumBuyButton);
            TestGame.Press(UIEnums.UIPopUpPremium_Buy30DaysPremium);
            Unpaid();
            Assert.False(App.Backend.IsPremium);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheStarterKitShowsItsGoodsAndItsShipAndClosesUnpaid()
        {
            StoreReady();
            TestGame.Press(UIEnums.UIMainMenu_StarterKitBox);
            Assert.True(App.UI.Offer.gameObject.activeInHierarchy);
            Assert.Equal(App.Backend.Ships[1].Name, App.UI.Offer.ShipName.text);
            Assert.Equal(2, App.UI.Offer.ScrollItems.childCount);

            TestGame.Press(UIEnums.UIOffer_OnBuy);
            Unpaid();
            Assert.False(App.UI.Offer.gameObject.activeInHierarchy);
            Assert.Equal(20, Player.Money.Gold);
            Assert.True(Host.Failed == null, Host.Failed);
        }
    }
}
