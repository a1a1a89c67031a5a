using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// More of the menu's jobs as a user runs them from the main menu the host's start shows a returning player, checked
    /// on the player's document and on the screen: the bank's consumables, the server's messages.
    /// </summary>
    [Collection("Engine")]
    public class MenuJobsMoreTests : HostedTest
    {
        public MenuJobsMoreTests()
        {
            TestGame.StartMenuSynced(Server);
        }

        private static Warship.Models.State.Player Player => App.Backend.PlayerData.Player;

        /// <summary>Taps the buy button of the bank's item that sells the order: only when shown.</summary>
        private static void Buy(string order)
        {
            var button = (Button)Host.Get(App.UI.Bank.GetComponentsInChildren<UIBuyObject>()
                .Single(item => (string)Host.Get(item, "_codeName") == order), "_buyBtn");
            Assert.True(button.gameObject.activeInHierarchy, order + " is not shown");
            button.OnPointerClick(null);
            Engine.Frame();
        }

        [Fact]
        public void TheBankSellsAHullRepairForSilver()
        {
            TestGame.Press(UIEnums.UIMenuMaterialsButton_Btn);
            Assert.True(App.UI.Bank.panelItems.activeInHierarchy);

            Buy("repair_hull");
            TestGame.Pump(() => Player.Consumables.Plank == 3 && Player.Money.Silver == 480, "the hull repair did not come");
            Assert.True(Host.Failed == null, Host.Failed);
        }
    
        [Fact]
        public void ALastWeeksTopAwardIsShownAtTheMenusStartAndAppliedWhenClosed()
        {
            // The player dealt 500 damage in last week's damage top, whose period has now ended (the server's copy as a
            // returning player's would be).
            var accounts = (System.Collections.IList)Host.Get(Server, "_accounts");
            var top = App.Backend.GetTopData("damage");
            lock (accounts)
            {
                var player = ((GameServer.Account)accounts[0]).Player;
                player.Update("statistics/damage", 500);
                player.Update("tops/damage", new Warship.Models.Tops.CachedValue { EndTime = Warship.Models.Tops.TopData.NextEnd(top.FirstEnd, top.Period).AddMinutes(-top.Period) });
            }

            Engine.Reset();
            TestGame.StartMenuSynced(Server);
            Assert.True(App.UI.DialogWindow.gameObject.activeInHierarchy, "the top's award was not shown");
            Assert.Single(Player.Messages);
            var close = (Button)Host.Get(App.UI.DialogWindow, "_closeBtn");
            Assert.True(close.gameObject.activeInHierarchy);
            close.OnPointerClick(null);

            TestGame.Pump(() => Player.Money.Gold == 120 && Player.Messages.Count == 0, "the top's award was not applied");
            TestGame.Pump(() => App.UI.DailyPanel.gameObject.activeInHierarchy, "the starting screens did not follow");
            Assert.True(Host.Failed == null, Host.Failed);
        }
    }
}
