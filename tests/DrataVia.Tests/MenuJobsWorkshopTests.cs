using System;
using System.Linq;
using InProcessPhoton;
using UnityEngine;
using Warship.Models.State.ShipState;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The workshop's jobs, opened from the main menu by its upgrade button: ship parts, guns and their upgrades, the
    /// ship's skins and flags; checked on the player's document and on the screen.
    /// </summary>
    [Collection("Engine")]
    public class MenuJobsWorkshopTests : IDisposable
    {
        private readonly GameServer.GameServer _server = new GameServer.GameServer().Start();

        public MenuJobsWorkshopTests()
        {
            Engine.Reset();
            PhotonServer.Reset();
            PlayerPrefs.DeleteAll();
            TestGame.StartMenu(_server);
        }

        public void Dispose()
        {
            _server.Dispose();
            PhotonServer.Reset();
            Engine.Reset();
        }

        private static int Silver => App.Backend.PlayerData.Player.Money.Silver;
        private static StateShip Ship => App.Backend.PlayerData.Player.Ships[0];

        /// <summary>Presses the workshop's start (or skip) button and waits for the wallet to change.</summary>
        private static void Upgrade(UIEnums button, Func<int> money)
        {
            var before = money();
            TestGame.Press(button);
            TestGame.Pump(() => money() != before, button + " changed no money");
            for (var i = 0; i < 20; i++) Engine.Frame();
        }

        /// <summary>
        /// Opens the workshop and lets the shipyard's wallet syncs of the menu's start land first: a sync answered
        /// between the server's change and its answer would take the price off the wallet a second time.
        /// </summary>
        private static void OpenWorkshop()
        {
            TestGame.Press(UIEnums.UIMainMenu_upgradeButton);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            TestGame.Pump(() => clock.ElapsedMilliseconds > 1000, "");
        }

        [Fact]
        public void ShipPartsAreUpgradedForSilverUntilItRunsShort()
        {
            OpenWorkshop();
            Upgrade(UIEnums.UIWorkshop_StartUpgradeButton, () => Silver);
            Assert.Equal((400, 1), (Silver, Ship.Hull.Level));
            TestGame.Press(UIEnums.UIWorkshop_ModeChange, (int)UIWorkshop.Mode.Sail);
            Upgrade(UIEnums.UIWorkshop_StartUpgradeButton, () => Silver);
            TestGame.Press(UIEnums.UIWorkshop_ModeChange, (int)UIWorkshop.Mode.Wheel);
            Upgrade(UIEnums.UIWorkshop_StartUpgradeButton, () => Silver);
            Assert.Equal((200, 1, 1), (Silver, Ship.Sail.Level, Ship.Handweel.Level));

            // The hull's upgrade is finished for gold; its next level costs 300 silver, more than is left.
            TestGame.Press(UIEnums.UIWorkshop_ModeChange, (int)UIWorkshop.Mode.Hull);
            Upgrade(UIEnums.UIWorkshop_SkipUpgradeButton, () => App.Backend.PlayerData.Player.Money.Gold);
            TestGame.Press(UIEnums.UIWorkshop_StartUpgradeButton);
            for (var i = 0; i < 30; i++) Engine.Frame();
            Assert.Equal((200, 1), (Silver, Ship.Hull.Level));
            Assert.True(App.UI.DialogWindow.Showed, "the lack of silver was not shown");
            Assert.True(Host.Failed == null, Host.Failed);
        }
    }
}
