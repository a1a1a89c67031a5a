/*
 * Drives the main menu's ship screens the way a player would. Each test starts the hosted game at
 * the menu, presses UI enum controls through TestGame or clicks named buttons fetched with
 * Host.Get, then waits with TestGame.Pump until the player's document shows the expected change.
 * The helpers at the bottom find ship rows, shipyard cards and slots. The click helpers refuse
 * hidden buttons and run one frame after every press. Shipyard steps are followed by Settle,
 * because the yard keeps syncing after a change and the next press is only reliable once it rests.
 * Every test ends by asserting that the host recorded no failure, with the failure's text as the
 * message.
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
    /// The menu's ship jobs as a user runs them: from the main menu that the host's start shows a returning player, by the
    /// controls the screens bind (or that their prefabs wire), checked on the player's document and on the screen.
    /// </summary>
    [Collection("Engine")]
    public class MenuJobsShipsTests : HostedTest
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts again from a fresh main
        /// menu.
        /// </summary>
        public MenuJobsShipsTests()
        {
            TestGame.StartMenu(Server);
        }

        /// <summary>
        /// Read through the backend on every use, so a test always sees the current document rather
        /// than one captured before a purchase.
        /// </summary>
        private static Warship.Models.State.Player Player => App.Backend.PlayerData.Player;

        [Fact]
        public void AShipWhosePartsAreBoughtForGoldIsChosenFromTheShipList()
        {
            // Ship 1's parts are bought with soft currency. The test expects the whole gold
            // balance to be spent, leaving 0, and waits until the backend owns ship 1 before
            // checking it.
            var view = OpenParts(1);
            Click(view, "buySpareParts");
            Click(view, "buyAdditionalPartsSoft");
            TestGame.Pump(() => App.Backend.HasShip(1), "the ship's parts did not give the ship");
            Assert.Equal(0, Player.Money.Gold);

            // Closing the success popup returns to the list, which now holds two rows: ship 0 and
            // the bought ship 1.
            TestGame.Press(UIEnums.UIPopUpBuyShipSuccess_OkButton);
            Assert.Equal(2, RowsShown());
            // Each toggle change is followed by a wait on CurrentShip, so switching back and forth
            // checks that every choice is saved, not only the first.
            ShipRow(1).ItemToggle.isOn = true;
            TestGame.Pump(() => Player.CurrentShip == 1, "the bought ship was not chosen");
            ShipRow(0).ItemToggle.isOn = true;
            TestGame.Pump(() => Player.CurrentShip == 0, "the first ship was not chosen again");
            ShipRow(1).ItemToggle.isOn = true;
            TestGame.Pump(() => Player.CurrentShip == 1, "the second ship was not chosen again");
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void PartsForTooLittleGoldOrUnpaidMoneyAreRefused()
        {
            // Ship 2 costs more gold than the player holds, so the soft purchase opens the dialog
            // window instead of buying.
            var view = OpenParts(2);
            Click(view, "buySpareParts");
            Click(view, "buyAdditionalPartsSoft");
            Assert.True(App.UI.DialogWindow.gameObject.activeInHierarchy);

            // The test waits for the store before pressing the hard-currency button, whose
            // purchase goes through it.
            TestGame.Pump(() => App.Purchaser.InitOk, "the store did not start");
            Click(view, "buyAdditionalPartsHardMore");
            // The wait screen closing marks the store's answer. After it, the unchanged screen,
            // the 20 gold, the ship not owned and zero spare parts together show that nothing was
            // granted.
            TestGame.Pump(() => !App.UI.Wait.gameObject.activeInHierarchy, "the store did not answer");
            Assert.Equal(UIRoot.UIState.ShipViewFromShipYard, App.UI.State);
            Assert.Equal(20, Player.Money.Gold);
            Assert.False(App.Backend.HasShip(2));
            Assert.Equal(0, App.UI.NewUiShipYard.GetCurrentSparePartFromId(2));
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void AShipIsFavouredAndUnfavoured()
        {
            // The favourite press acts on the ship shown in the stats panel, ship 0 on a fresh
            // start, so the backend list becomes just [0].
            TestGame.Press(UIEnums.UIMainMenu_ShipStats_Favorite);
            Assert.Equal(new[] { 0 }, App.Backend.FavoritedShipsList);
            // As in OpenParts, the list is built when its tab is chosen, so the favourites tab is
            // only chosen once the static data has come.
            TestGame.Pump(() => App.UI.NewUiShipYard.GetLobbyList() != null, "the shipyard's static data did not come");
            TestGame.Press(UIEnums.UIMainMenu_Tab, (int)MainMenuTabs.TabsIndex.Favorites);
            TestGame.Pump(() => ShipRow(0) != null, "the favourites list does not show the ship");

            // The same control pressed with 1 takes the ship off again. The list empties, and the
            // panel for no favourites appears.
            TestGame.Press(UIEnums.UIMainMenu_ShipStats_Favorite, 1);
            Assert.Empty(App.Backend.FavoritedShipsList);
            TestGame.Pump(() => ShipRow(0) == null, "the favourites list still shows the ship");
            Assert.True(((Component)Host.Get(App.UI.MainMenu.shipsPanel, "noFavoritesPanel")).gameObject.activeInHierarchy);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheProfileSavesANameAndRefusesAnEmptyOne()
        {
            TestGame.Press(UIEnums.UIPlayerHeader_ShowProfile);
            // The name field is found through its Text member and the InputField on the same
            // object.
            var field = ((Text)Host.Get(App.UI.PlayerStats, "textName")).GetComponent<InputField>();
            Type(field, "Blackbeard");
            TestGame.Pump(() => Player.Name == "Blackbeard", "the name was not saved");
            // An empty name is typed and one frame is run, and the saved name must stay as it was.
            Type(field, "");
            Engine.Frame();
            Assert.Equal("Blackbeard", Player.Name);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheProfilesGoogleLinkAnswersAFailedSignInAndTheNextFramesRun()
        {
            TestGame.Press(UIEnums.UIPlayerHeader_ShowProfile);
            // A new device's setting holds the account linked: the first press unlinks it.
            TestGame.Press(UIEnums.UIPlayerStats_Account);
            // The game asks once and answers the failed sign-in once, in a frame that ends.
            var answered = new List<int>();
            // The handler records the frame of each failure log. A second log in the same frame
            // trips DoesNotContain, and after three frames exactly one entry must exist.
            Application.LogCallback failed = (text, stack, type) =>
            {
                if (text != "Backend: Google Auth Failed") return;
                Assert.DoesNotContain(Engine.FrameCount, answered);
                answered.Add(Engine.FrameCount);
            };
            Application.logMessageReceived += failed;
            // The handler is removed in finally so it does not outlive this test, even when an
            // assertion inside it throws.
            try
            {
                TestGame.Press(UIEnums.UIPlayerStats_Account);
                for (var i = 0; i < 3; i++) Engine.Frame();
            }
            finally
            {
                Application.logMessageReceived -= failed;
            }
            Assert.Single(answered);
            // After the failed sign-in, the profile screen is still open.
            Assert.True(App.UI.PlayerStats.gameObject.activeInHierarchy);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheShipyardQueuesTwoItemsAndRefusesOneForTooLittleSilver()
        {
            // Opens the shipyard with argument 1. Settle waits for its first sync before any card
            // is pressed.
            TestGame.Press(UIEnums.UIMainMenu_ShipYard, 1);
            var yard = App.UI.NewUiShipYard;
            Settle(yard);
            // Pressing card 1 and then the trying frame's set button queues ship 1's part. Silver
            // must fall to 450 before the wood is added, which drops it to 440.
            PressCard(yard, 1);
            Set(yard);
            TestGame.Pump(() => Player.Money.Silver == 450, "the ship's part was not queued");
            Settle(yard);
            Click(yard, "addWoodToQueueSlot");
            Set(yard);
            TestGame.Pump(() => Player.Money.Silver == 440, "the wood was not queued");
            Settle(yard);

            // Card 2 costs more silver than the 440 left, so set opens the dialog. The silver
            // stays put, and the last response still lists only the two queued operations.
            PressCard(yard, 2);
            Set(yard);
            Assert.True(App.UI.DialogWindow.gameObject.activeInHierarchy);
            Settle(yard);
            Assert.Equal(440, Player.Money.Silver);
            Assert.Equal(2, yard.LastResponse.Operations.Count);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void APartInProductionIsSkippedForGold()
        {
            TestGame.Press(UIEnums.UIMainMenu_ShipYard, 1);
            var yard = App.UI.NewUiShipYard;
            Settle(yard);
            // A part is queued as in the previous test, then its production slot's skip button
            // spends gold, and the wait expects 15 gold to remain.
            PressCard(yard, 1);
            Set(yard);
            Settle(yard);
            Click(Production(yard).skipForGold);
            TestGame.Pump(() => Player.Money.Gold == 15, "the skip's gold was not spent");
            Settle(yard);

            // After the skip, the slot offers the take button and hides the skip one.
            Assert.True(Production(yard).take.gameObject.activeInHierarchy, "the skipped part cannot be taken");
            Assert.False(Production(yard).skipForGold.gameObject.activeInHierarchy);
            Assert.Equal(15, Player.Money.Gold);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>
        /// The Shop tab's row of the ship, its shards button and the ship's parts screen, with its price read. The list is
        /// made when its tab is chosen, which the menu does before the shipyard's static data comes: the tab is chosen again.
        /// </summary>
        internal static UIShipViewFromShipYard OpenParts(int ship)
        {
            TestGame.Pump(() => App.UI.NewUiShipYard.GetLobbyList() != null, "the shipyard's static data did not come");
            TestGame.Press(UIEnums.UIMainMenu_Tab, (int)MainMenuTabs.TabsIndex.Port);
            TestGame.Press(UIEnums.UIMainMenu_Tab, (int)MainMenuTabs.TabsIndex.Shop);
            // ShipRow returns null until the row exists, so this wait ends once the rebuilt list
            // holds the ship.
            TestGame.Pump(() => ShipRow(ship) != null, "the ship list has no row for ship " + ship);
            // Setting the toggle selects the row's ship. One frame lets the menu follow before the
            // shards button opens that ship's parts screen.
            ShipRow(ship).ItemToggle.isOn = true;
            Engine.Frame();
            TestGame.Press(UIEnums.UIMainMenu_takeShardsButton);
            var view = App.UI.ShipViewFromShipYard;
            // The buy-all button becoming interactable is taken as the sign that the prices were
            // read.
            TestGame.Pump(() => ((Button)Host.Get(view, "buyAllSparePartsForReal")).interactable, "the parts' prices did not come");
            return view;
        }

        /// <summary>The ship list's rows, shown in its container.</summary>
        private static UIMainMenuShipItem[] Rows() =>
            ((Component)Host.Get(App.UI.MainMenu.shipsPanel, "shipsContainerGroup")).GetComponentsInChildren<UIMainMenuShipItem>();

        private static int RowsShown() => Rows().Length;

        /// <summary>
        /// FirstOrDefault gives null when no row carries the id, which the waits use to see a row
        /// appear or vanish.
        /// </summary>
        private static UIMainMenuShipItem ShipRow(int ship) => Rows().FirstOrDefault(i => i.shipId == ship);

        /// <summary>A button that the screen's prefab or code wires itself, pressed when shown.</summary>
        internal static void Click(object screen, string button) => Click((Button)Host.Get(screen, button));

        private static void Click(Button button)
        {
            // A hidden button fails the test here instead of being pressed, since a user could not
            // reach it.
            Assert.True(button.gameObject.activeInHierarchy, button.name + " is not shown");
            button.OnPointerClick(null);
            // One frame after each press lets the handlers' results show before the next step.
            Engine.Frame();
        }

        /// <summary>A ship's card, pressed through its button.</summary>
        private static void PressCard(NewUIShipYard yard, int ship)
        {
            // Single throws unless exactly one card has the index, so a missing or duplicated card
            // fails the test.
            var button = (Button)Host.Get(yard.items.Single(c => c.shipIndex == ship), "click");
            Assert.True(button.gameObject.activeInHierarchy, "the card of ship " + ship + " is not shown");
            button.OnPointerClick(null);
            Engine.Frame();
        }

        /// <summary>The set button of the queue's trying frame.</summary>
        private static void Set(NewUIShipYard yard) =>
            Click(yard.parentForQueueSlots.GetComponentsInChildren<NewShipYardSlot>().Single(s => s.isTryingFrame).set);

        /// <summary>The production slot of ship 1's part.</summary>
        private static NewShipYardSlot Production(NewUIShipYard yard) =>
            yard.parentForProductionSlots.GetComponentsInChildren<NewShipYardSlot>().Single(s => s.shipId == 1);

        /// <summary>The shipyard syncs a few times after each change; a user waits for it to rest.</summary>
        private static void Settle(NewUIShipYard yard)
        {
            // Three rounds, each waiting until a response exists and no sync runs, then 20 frames
            // with 5 ms sleeps (at least 100 ms per round). A sync that starts after one rest is
            // then caught by the next round's wait.
            for (var i = 0; i < 3; i++)
            {
                TestGame.Pump(() => yard.LastResponse != null && !yard.isSyncing, "the shipyard did not sync");
                for (var f = 0; f < 20; f++) { Engine.Frame(); System.Threading.Thread.Sleep(5); }
            }
        }

        /// <summary>A user types into the field, then it loses focus.</summary>
        private static void Type(InputField field, string text)
        {
            // Setting text only changes the field. OnDeselect stands for the user leaving it, and
            // one frame lets the resulting save run.
            field.text = text;
            field.OnDeselect(null);
            Engine.Frame();
        }
    }
}
