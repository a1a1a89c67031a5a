using System;
using System.Linq;
using UnityEngine;
using Warship.Models.State.ShipState;
using Xunit;
using Object = UnityEngine.Object;

namespace DrataVia.Tests
{
    /// <summary>
    /// The workshop's jobs, opened from the main menu by its upgrade button: ship parts, guns and their upgrades, the
    /// ship's skins and flags; checked on the player's document and on the screen.
    /// </summary>
    [Collection("Engine")]
    public class MenuJobsWorkshopTests : HostedTest
    {
        public MenuJobsWorkshopTests()
        {
            TestGame.StartMenu(Server);
        }

        private static int Silver => App.Backend.PlayerData.Player.Money.Silver;
        private static int Gold => App.Backend.PlayerData.Player.Money.Gold;
        private static StateShip Ship => App.Backend.PlayerData.Player.Ships[0];

        /// <summary>
        /// Opens the workshop and lets the shipyard's wallet syncs of the menu's start land first: a sync answered
        /// between the server's change and its answer would take the price off the wallet a second time.
        /// </summary>
        internal static void OpenWorkshop()
        {
            TestGame.Press(UIEnums.UIMainMenu_upgradeButton);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            TestGame.Pump(() => clock.ElapsedMilliseconds > 1000, "");
        }

        /// <summary>Presses a control and runs frames until the answer shows, and a little longer, as a user waits.</summary>
        internal static void PressUntil(UIEnums button, int id, Func<bool> done)
        {
            TestGame.Press(button, id);
            TestGame.Pump(done, button + "/" + id + " had no answer");
            for (var i = 0; i < 20; i++) Engine.Frame();
        }

        [Fact]
        public void ShipPartsAreUpgradedForSilverUntilItRunsShort()
        {
            OpenWorkshop();
            PressUntil(UIEnums.UIWorkshop_StartUpgradeButton, 0, () => Silver == 400);
            Assert.Equal(1, Ship.Hull.Level);
            TestGame.Press(UIEnums.UIWorkshop_ModeChange, (int)UIWorkshop.Mode.Sail);
            PressUntil(UIEnums.UIWorkshop_StartUpgradeButton, 0, () => Silver == 300);
            TestGame.Press(UIEnums.UIWorkshop_ModeChange, (int)UIWorkshop.Mode.Wheel);
            PressUntil(UIEnums.UIWorkshop_StartUpgradeButton, 0, () => Silver == 200);
            Assert.Equal((1, 1), (Ship.Sail.Level, Ship.Handweel.Level));

            // The hull's upgrade is finished for 2 gold; its next level costs 300 silver, more than is left.
            TestGame.Press(UIEnums.UIWorkshop_ModeChange, (int)UIWorkshop.Mode.Hull);
            PressUntil(UIEnums.UIWorkshop_SkipUpgradeButton, 0, () => Gold == 18);
            PressUntil(UIEnums.UIWorkshop_StartUpgradeButton, 0, () => App.UI.DialogWindow.Showed);
            Assert.Equal((200, 1), (Silver, Ship.Hull.Level));
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void AGunIsInstalledAndAPremiumOneBoughtFirst()
        {
            OpenWorkshop();
            TestGame.Press(UIEnums.UIWorkshop_ModeChange, (int)UIWorkshop.Mode.Cannon);
            TestGame.Pump(() => App.UIManager.GetButtonTransform(UIEnums.UIWorkshop_CannonChange, 1).gameObject.activeInHierarchy, "the guns' line is not shown");
            Assert.Equal("ft36", Ship.Main.Installed);

            // The premium gun is not owned: installing it is refused and its price offered.
            PressUntil(UIEnums.UIWorkshop_CannonChange, 1, () => App.UIManager.GetButtonTransform(UIEnums.UIWorkshop_BuyPremiumCannon).gameObject.activeInHierarchy);
            PressUntil(UIEnums.UIWorkshop_BuyPremiumCannon, 0, () => Ship.Main.Installed == "ft42");
            Assert.Equal(200, Silver);
            Assert.Contains("ft42", Ship.Main.Available);

            // The premium falconet costs 50 gold, more than the player holds.
            TestGame.Press(UIEnums.UIWorkshop_ModeChange, (int)UIWorkshop.Mode.Falconet);
            TestGame.Pump(() => App.UIManager.GetButtonTransform(UIEnums.UIWorkshop_CannonChange, 3).gameObject.activeInHierarchy, "the falconets' line is not shown");
            PressUntil(UIEnums.UIWorkshop_CannonChange, 3, () => App.UIManager.GetButtonTransform(UIEnums.UIWorkshop_BuyPremiumCannon).gameObject.activeInHierarchy);
            TestGame.Press(UIEnums.UIWorkshop_BuyPremiumCannon);
            Assert.True(App.UI.DialogWindow.Showed, "the lack of gold was not shown");
            Assert.Equal(("ft8", 20), (Ship.Support.Installed, Gold));
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void AGunIsUpgradedByTheCompassRollUntilSilverRunsShort()
        {
            OpenWorkshop();
            TestGame.Press(UIEnums.UIWorkshop_ModeChange, (int)UIWorkshop.Mode.Cannon);
            TestGame.Pump(() => App.UIManager.GetButtonTransform(UIEnums.UIWorkshop_UpgradeState, 0).gameObject.activeInHierarchy, "the damage's upgrade is not shown");
            TestGame.Press(UIEnums.UIWorkshop_UpgradeState, (int)UIUpgradeCannonPanel.CannonUpgradeType.Damage);

            // The compass shows the chance; its button sends the upgrade, whose roll the server draws.
            var compass = Object.FindObjectsOfType<CompassAnimScript>().Single(c => c.gameObject.activeInHierarchy);
            Assert.True(compass.upgradeButton.gameObject.activeInHierarchy);
            compass.upgradeButton.OnPointerClick(null);
            TestGame.Pump(() => Ship.Main.Ft36.Damage.Level == 1, "the damage was not upgraded");
            TestGame.Pump(() => compass.success, "the compass did not settle on success");
            Assert.Equal(350, Silver);

            // The range's next level costs 400 silver.
            TestGame.Pump(() => App.UIManager.GetButtonTransform(UIEnums.UIWorkshop_UpgradeState, 1).gameObject.activeInHierarchy, "the range's upgrade is not shown");
            TestGame.Press(UIEnums.UIWorkshop_UpgradeState, (int)UIUpgradeCannonPanel.CannonUpgradeType.Range);
            Assert.True(App.UI.DialogWindow.Showed, "the lack of silver was not shown");
            Assert.Equal((350, 0), (Silver, Ship.Main.Ft36.Range.Level));
            Assert.Single(Object.FindObjectsOfType<CompassAnimScript>(), c => c.gameObject.activeInHierarchy);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>Chooses a list item and presses the set or buy button until the player's document changes.</summary>
        private static void SetOrBuy(int item, Func<bool> done)
        {
            TestGame.Press(UIEnums.UICustomizationItem_OnClick, item);
            PressUntil(UIEnums.UICustomization_SetBuyCustomization, 0, done);
        }

        [Fact]
        public void ASailSkinAndAFlagAreBoughtAndSetOneRefusedForTooLittleGold()
        {
            OpenWorkshop();
            TestGame.Press(UIEnums.UIWorkshop_ModeChange, (int)UIWorkshop.Mode.Customization);
            // The ship's three sails are listed; nothing is chosen, so there is nothing to set or buy.
            Assert.True(App.UIManager.GetButtonTransform(UIEnums.UICustomizationItem_OnClick, 2).gameObject.activeInHierarchy);
            Assert.False(App.UIManager.GetButtonTransform(UIEnums.UICustomizationItem_OnClick, 3).gameObject.activeInHierarchy);
            Assert.False(App.UIManager.GetButtonTransform(UIEnums.UICustomization_SetBuyCustomization).gameObject.activeInHierarchy);

            SetOrBuy(1, () => Ship.Skins.Contains(1));
            Assert.Equal(300, Silver);
            PressUntil(UIEnums.UICustomization_SetBuyCustomization, 0, () => Ship.Skin == 1);
            Assert.False(App.UIManager.GetButtonTransform(UIEnums.UICustomization_SetBuyCustomization).gameObject.activeInHierarchy);

            // The third sail costs 300 gold.
            SetOrBuy(2, () => App.UI.DialogWindow.Showed);
            Assert.Equal(new[] { 0, 1 }, Ship.Skins);
            Assert.Equal(20, Gold);

            // The flags' tab is a toggle the screen listens to itself (no UIManager binding).
            ((UnityEngine.UI.Toggle)Host.Get(Host.Get(App.UI.Workshop, "customization"), "_showFlagsButton")).isOn = true;
            SetOrBuy(1, () => Ship.Flags.Contains(1));
            PressUntil(UIEnums.UICustomization_SetBuyCustomization, 0, () => Ship.Flag == 1);
            Assert.Equal(200, Silver);
            Assert.True(Host.Failed == null, Host.Failed);
        }
    }
}
