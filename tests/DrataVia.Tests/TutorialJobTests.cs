using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace DrataVia.Tests
{
    /// <summary>
    /// A new player's tutorial as a user plays it, through the host's start: the first battle's steps on the player's
    /// own controls, the menu's steps from the progress a relaunch reads, its end and the menu.
    /// </summary>
    [Collection("Engine")]
    public class TutorialJobTests : HostedTest
    {
        public TutorialJobTests()
        {
            TestGame.NewProcess();
        }

        private static TutorialEnums Step => App.TutorialProgress.CurrentStep;

        /// <summary>Frames until the step is left; the step the tutorial went on to.</summary>
        private static TutorialEnums After(TutorialEnums step)
        {
            Pump(() => Step != step, step + " did not end");
            return Step;
        }

        /// <summary>
        /// The host's frames until done, as fast as they run, for 30 seconds (or the seconds given) of game time
        /// (TestGame.Pump).
        /// </summary>
        private static void Pump(Func<bool> done, string what, double seconds = 30) => TestGame.Pump(done, what, seconds, Host.Frame);

        /// <summary>The host's start with the progress a relaunch reads, up to the step shown.</summary>
        private void StartAt(TutorialEnums step)
        {
            PlayerPrefs.SetString("terms_of_use_accepted", "true");
            new TutorialProgress().CurrentStep = step;
            PlayerPrefs.SetInt("TutorialSavedStep", (int)step);
            Host.Start(Server);
            Pump(() => Object.FindObjectOfType<App>() && App.UI?.State == UIRoot.UIState.Main && App.UI.TutorialWindow.Showed, "the menu's step did not show");
        }

        /// <summary>A tap on the screen, one frame.</summary>
        private static void Tap()
        {
            Input.MouseButtonsDown.Add(0);
            Engine.Frame();
            Input.MouseButtonsDown.Clear();
        }

        /// <summary>The camera stick held to a side until the step is left.</summary>
        private static TutorialEnums LookAround(TutorialEnums step, float side)
        {
            CnControls.CnInputManager.Axes["CamX"] = side;
            var next = After(step);
            CnControls.CnInputManager.Axes.Clear();
            return next;
        }

        private static UnityEngine.UI.Slider SpeedControl() =>
            (UnityEngine.UI.Slider)Host.Get(((Transform)Host.Get(App.UI.Battle, "_currentControl")).GetComponent<MoveHelper>(), "_slider");

        [Fact]
        public void TheFirstBattleRunsOnThePlayersControlsToTheMenu()
        {
            // A first launch: the terms accepted as the host does, then the first battle's step 1 ends as the ships start.
            Host.Start(Server);
            Pump(() => Object.FindObjectOfType<App>() && App.TutorialHandler.IsActive && Step == TutorialEnums.step_2, "no step 2");
            var ship = App.PlayersHolder.SelfShip;

            // The camera turned onto the markers to look at.
            Assert.Equal(TutorialEnums.step_3, LookAround(TutorialEnums.step_2, -1));
            Assert.Equal(TutorialEnums.step_4, LookAround(TutorialEnums.step_3, 1));
            // The speed up, the ship sails into the marker ahead and stops.
            SpeedControl().value = 3;
            Assert.Equal(TutorialEnums.step_5, After(TutorialEnums.step_4));
            var start = ship.transform.position.z;
            Assert.Equal(TutorialEnums.step_6, After(TutorialEnums.step_5));
            Assert.True(ship.transform.position.z > start + 20);
            Assert.Equal(6, PlayerPrefs.GetInt("TutorialSavedStep"));
            Assert.Equal(TutorialEnums.step_7, LookAround(TutorialEnums.step_6, -1));
            SpeedControl().value = 3;
            Assert.Equal(TutorialEnums.step_8, After(TutorialEnums.step_7));
            Assert.Equal(TutorialEnums.step_9, After(TutorialEnums.step_8));
            // A tap anywhere, then the enemy's lock icon.
            Engine.Frame();
            Tap();
            Assert.Equal(TutorialEnums.step_10, After(TutorialEnums.step_9));
            Pump(() => ((System.Collections.IDictionary)Host.Get(App.UI.Battle, "targetsDict")).Count == 1, "no lock icon");
            var icon = ((System.Collections.IDictionary)Host.Get(App.UI.Battle, "targetsDict")).Values.Cast<UIBattleTargetButton>().Single();
            ((UnityEngine.UI.Toggle)Host.Get(icon, "toggle")).isOn = true;
            Assert.Equal(TutorialEnums.step_11, After(TutorialEnums.step_10));
            // A broadside at the enemy; it fires back.
            Fire(ship);
            Assert.Equal(TutorialEnums.step_12, After(TutorialEnums.step_11));
            var enemy = (Ship)Host.Get(icon, "ship");
            // Its balls meet the sails, which ends the step, then fly on into the hull.
            Pump(() => enemy.HullHealth < enemy.HullsHealthMax && ship.HullHealth < ship.HullsHealthMax, "the broadsides did not hit the hulls");
            App.UI.Battle.RepairHulls.Button.OnPointerClick(null);
            Assert.Equal(TutorialEnums.step_13, After(TutorialEnums.step_12));
            // The bot sails round the player, whose broadsides, led to meet it abeam, sink it (a broadside that leaves it
            // afloat waits for its next round, which takes it out past 300).
            Pump(() => { if (Step == TutorialEnums.step_13 && Abeam(ship, enemy)) Fire(ship); return Step != TutorialEnums.step_13; }, "the bot was not sunk", 240);
            Assert.Equal(TutorialEnums.step_14, Step);
            Assert.True(enemy.Dead && !ship.Dead);
            // The sinking counts as the player's kill.
            Assert.Equal(1, App.Match.ShipKills);
            // The battle ends on the reward, where a tap ends step 14 and the reward taken takes the player to the menu; it
            // shows the kill, as the game's world counted it on the server's hits.
            Pump(() => App.UI.State == UIRoot.UIState.Reward, "no reward: " + App.UI.State);
            Assert.Equal(1, App.Match.Kills);
            Assert.Equal("1", ((UnityEngine.UI.Text)Host.Get(App.UI.Reward, "kills")).text);
            Pump(() => { Tap(); return Step != TutorialEnums.step_14; }, "the tap did not end step 14");
            Assert.Equal(TutorialEnums.step_15, Step);
            TestGame.Press(UIEnums.UIReward_collectNormal);
            Assert.Equal(TutorialEnums.step_16, After(TutorialEnums.step_15));
            Pump(() => App.UI.State == UIRoot.UIState.Main && App.IsMapMenu, "no menu");
            Assert.Equal(16, PlayerPrefs.GetInt("TutorialSavedStep"));
        }

        [Fact]
        public void AConnectionLostInTheFirstBattleStartsItAgainOnTheReconnectAnswer()
        {
            Host.Start(Server);
            Pump(() => Object.FindObjectOfType<App>() && App.TutorialHandler.IsActive && Step == TutorialEnums.step_2, "no step 2");
            Assert.Equal(TutorialEnums.step_3, LookAround(TutorialEnums.step_2, -1));
            var room = PhotonNetwork.room.Name;

            // The connection drops: the battle is left for the menu, which asks whether to connect again.
            InProcessPhoton.PhotonServer.Instance.DropConnections(DisconnectCause.DisconnectByServerTimeout);
            Pump(() => App.UI.State == UIRoot.UIState.Main && App.UI.DialogWindow.gameObject.activeInHierarchy, "no question to connect again");
            Assert.False(App.UI.TutorialWindow.Showed);
            // Yes: the first battle's segment starts again from step 1, in a new tutorial room on the tutorial's map.
            ((UnityEngine.UI.Button)Host.Get(App.UI.DialogWindow, "_yesBtn")).OnPointerClick(null);
            Assert.Equal(TutorialEnums.step_1, Step);
            Pump(() => App.IsMapBattle && PhotonNetwork.inRoom && PhotonNetwork.room.Name != room && App.UI.State == UIRoot.UIState.Battle, "the first battle did not start again");
            Assert.Equal(MapsBattle.Map_Battle_Tutorial, (MapsBattle)(int)PhotonNetwork.room.CustomProperties["map"]);
            Assert.True(PhotonNetwork.room.CustomProperties.ContainsKey("tutorial"));
            // The lost room's ships are gone: the new battle holds the player and its one bot, and goes on to step 2.
            Pump(() => Step == TutorialEnums.step_2, "no step 2 again");
            Assert.Equal(2, App.PlayersHolder.AllShips.Count());
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>
        /// The enemy, under way, will be straight out of a side, in its guns' range, when a ball fired now gets there; the
        /// guns are loaded. The player leads the shot.
        /// </summary>
        private static bool Abeam(Ship ship, Ship enemy)
        {
            var distance = Vector3.Distance(ship.transform.position, enemy.transform.position);
            var ahead = ship.transform.InverseTransformPoint(enemy.transform.position + enemy.GetComponent<Rigidbody>().velocity * (distance / App.Backend.GetBallSpeed(Warship.PhotonPlugin.Client.Contracts.Enums.CannonballType.Normal)));
            return ship.Weapon.State == WeaponState.Ready && enemy.GetComponent<Rigidbody>().velocity.magnitude > 5 && Mathf.Abs(ahead.z) < 6 && Mathf.Abs(ahead.x) < ship.Dummy.Main.MaxRange - 20;
        }

        /// <summary>The camera turned, while the guns of no side bear, until a side's guns bear loaded; then the fire button, one frame.</summary>
        private static void Fire(Ship ship)
        {
            Pump(() =>
            {
                var bears = ship.Weapon.Sector is Warship.PhotonPlugin.Client.Contracts.Enums.Broadside.Left or Warship.PhotonPlugin.Client.Contracts.Enums.Broadside.Right;
                CnControls.CnInputManager.Axes["CamX"] = bears ? 0 : 1;
                return bears && ship.Weapon.State == WeaponState.Ready;
            }, "the guns do not bear");
            CnControls.CnInputManager.Axes.Clear();
            CnControls.CnInputManager.ButtonsDown.Add("Fire");
            Engine.Frame();
            CnControls.CnInputManager.ButtonsDown.Clear();
        }

        /// <summary>A battle from the menu's battle button, left by its pause button once it started.</summary>
        private static void BattleAndLeave(TutorialEnums step)
        {
            TestGame.Press(UIEnums.UIMainHeader_StartBattle);
            Assert.Equal(step + 1, After(step));
            Pump(() => App.IsMapBattle && App.Match.Started, "no battle");
            TestGame.Press(UIEnums.UIMatch_Menu);
            TestGame.Press(UIEnums.UISettingsBattle_leave);
        }

        [Fact]
        public void AClickOffALockedMenuStepIsRefusedAndTheBattleItAsksForLeadsBackToThePlayersShip()
        {
            StartAt(TutorialEnums.step_16);
            Engine.Frame();
            Tap();
            Assert.Equal(TutorialEnums.step_17, After(TutorialEnums.step_16));
            Pump(() => App.UI.TutorialWindow.Showed, "step 17 is not shown");

            // Step 17 points at the battle button: the ship's upgrade is refused, the battle button is not.
            TestGame.Press(UIEnums.UIMainMenu_upgradeButton);
            Assert.Equal(UIRoot.UIState.Main, App.UI.State);
            Assert.Equal(TutorialEnums.step_17, Step);
            // Step 18 welcomes the player back from that battle; step 19 shows the player's ship, Dover, on the Port tab.
            BattleAndLeave(TutorialEnums.step_17);
            Assert.Equal(TutorialEnums.step_19, After(TutorialEnums.step_18));
            Pump(() => App.UI.State == UIRoot.UIState.Main && App.UI.TutorialWindow.Showed, "step 19 is not shown");
            Engine.Frame();
            Assert.Equal(MainMenuTabs.TabsIndex.Port, App.UI.MainMenu.shipsPanel.CurrentTab);
            Assert.Equal(Boot.Localization.Get("tutor_step_19"), ((UnityEngine.UI.Text)Host.Get(App.UI.TutorialWindow, "description")).text);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheSecondBattleAndTheShipyardStepsLeadToTheLastStepsThatEndTheTutorialOnTheMenu()
        {
            StartAt(TutorialEnums.step_23);
            // The second battle, left by the pause button: back on the menu, step 24 ends.
            BattleAndLeave(TutorialEnums.step_23);
            Assert.Equal(TutorialEnums.step_25, After(TutorialEnums.step_24));
            // The shipyard's widget on the menu opens it; the tutorial's ship is picked and its part queued.
            Pump(() => App.UI.State == UIRoot.UIState.Main && App.UI.TutorialWindow.Showed, "step 25 is not shown");
            TestGame.Press(UIEnums.UIMainMenu_ShipYard);
            Assert.Equal((TutorialEnums.step_26, UIRoot.UIState.NewShipYard), (After(TutorialEnums.step_25), App.UI.State));
            var yard = App.UI.NewUiShipYard;
            Pump(() => yard.items.Any(c => c.isTutorialShip) && !yard.isSyncing, "no tutorial ship in the shipyard");
            var card = (UnityEngine.UI.Button)Host.Get(yard.items.Single(c => c.isTutorialShip), "click");
            Assert.True(card.gameObject.activeInHierarchy);
            card.OnPointerClick(null);
            Assert.Equal(TutorialEnums.step_27, After(TutorialEnums.step_26));
            var set = yard.parentForQueueSlots.GetComponentsInChildren<NewShipYardSlot>().Single(s => s.isTryingFrame).set;
            set.OnPointerClick(null);
            Assert.Equal(TutorialEnums.step_28, After(TutorialEnums.step_27));
            Pump(() => yard.LastResponse.Operations.Count == 1 && App.Backend.PlayerData.Player.Money.Silver == 450, "the part was not queued");
            // Step 28 asks for a battle while the part is built; the window's next button goes on.
            Pump(() => App.UI.TutorialWindow.Showed, "step 28 is not shown");
            ((UnityEngine.UI.Button)Host.Get(App.UI.TutorialWindow, "next")).OnPointerClick(null);
            Assert.Equal(TutorialEnums.step_29, After(TutorialEnums.step_28));
            ((UnityEngine.UI.Button)Host.Get(yard, "backButton")).OnPointerClick(null);
            var done = 0;
            App.TutorialHandler.TutorialDone += (s, e) => done++;

            // Steps 29-35 each end on a tap anywhere; after the last one the tutorial is done.
            for (var step = TutorialEnums.step_29; step <= TutorialEnums.step_35; step++)
            {
                Assert.Equal((step, 0), (Step, done));
                Pump(() => App.UI.TutorialWindow.Showed, step + " is not shown");
                Engine.Frame();
                Tap();
                After(step);
            }
            Assert.Equal(1, done);
            Assert.False(App.TutorialHandler.IsActive);
            Assert.Equal(TutorialEnums.Finished, new TutorialProgress().CurrentStep);
            for (var i = 0; i < 30; i++) Engine.Frame();
            Assert.Equal(UIRoot.UIState.Main, App.UI.State);
            Assert.False(App.UI.TutorialWindow.Showed);
        }

        [Fact]
        public void TheWorkshopStepsAdvanceOnTheirButtonsToTheSecondBattle()
        {
            StartAt(TutorialEnums.step_19);

            // The upgrade button opens the workshop, where the hull's upgrade is started and its time skipped.
            TestGame.Press(UIEnums.UIMainMenu_upgradeButton);
            Assert.Equal((TutorialEnums.step_20, UIRoot.UIState.Workshop), (After(TutorialEnums.step_19), App.UI.State));
            TestGame.Press(UIEnums.UIWorkshop_StartUpgradeButton);
            Assert.Equal(TutorialEnums.step_21, After(TutorialEnums.step_20));
            // The server's answer that the upgrade runs.
            for (var i = 0; i < 60; i++) Host.Frame();
            TestGame.Press(UIEnums.UIWorkshop_SkipUpgradeButton);
            Assert.Equal(TutorialEnums.step_22, After(TutorialEnums.step_21));
            Pump(() => App.Backend.PlayerData.Player.Ships[0].Hull.Level == 1, "the hull was not upgraded");
            // Back on the menu, the next segment points at the battle button.
            TestGame.Press(UIEnums.UIWorkshop_backbutton);
            Assert.Equal((TutorialEnums.step_23, UIRoot.UIState.Main), (After(TutorialEnums.step_22), App.UI.State));
            Assert.Equal(23, PlayerPrefs.GetInt("TutorialSavedStep"));
        }
    }
}
