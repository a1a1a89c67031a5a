using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace DrataVia.Tests
{
    /// <summary>
    /// The start, as the host runs it: Bootstrapper (permission, terms, the "Start" scene), App (its services, the
    /// server's version, Backend against the server's stand-in), the menu's screens over the placeholders, then the
    /// tutorial for a new player and the main menu for a returning one.
    /// </summary>
    [Collection("Engine")]
    public class StartTests : HostedTest
    {
        /// <summary>The data folder that an earlier start and its relaunch share, deleted at the end.</summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public override void Dispose()
        {
            base.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>The host's frames, 5 ms apart, until done, for 30 seconds of game time (TestGame.Pump).</summary>
        private static void Pump(Func<bool> done) => TestGame.Pump(done, "the start stalled", 30, () =>
        {
            Host.Frame();
            Thread.Sleep(5);
        });

        [Fact]
        public void FirstLaunchAsksTheTermsOnceAndStartsTheTutorial()
        {
            Host.TermsAsked = 0;
            Host.Start(Server);
            // A new player: App starts the tutorial's first step, whose battle is made next.
            Pump(() => Object.FindObjectOfType<App>() && App.TutorialHandler.IsActive);

            Assert.Equal(TutorialEnums.step_1, App.TutorialProgress.CurrentStep);
            Assert.Equal(1, Host.TermsAsked);
            Assert.Equal("true", PlayerPrefs.GetString("terms_of_use_accepted"));
            Assert.Equal(Server.Url, App.BackendServer);
            Assert.False(string.IsNullOrEmpty(App.Backend.PlayerData.Player.Id));

            Engine.Reset();
            Host.Start(Server);
            Pump(() => Object.FindObjectOfType<App>());
            Assert.Equal(1, Host.TermsAsked);
        }

        [Fact]
        public void ARelaunchInTheFirstBattleStartsItsSegmentAgain()
        {
            // What a first launch stopped after step 10 of the first battle leaves in the settings.
            PlayerPrefs.SetString("terms_of_use_accepted", "true");
            new TutorialProgress().CurrentStep = TutorialEnums.step_11;
            PlayerPrefs.SetInt("TutorialSavedStep", (int)TutorialEnums.step_11);
            Host.Start(Server);
            Pump(() => Object.FindObjectOfType<App>() && App.TutorialHandler.IsActive);

            // The first battle's segment restarts after a relaunch: its first step, and its battle.
            Assert.Equal(TutorialEnums.step_1, App.TutorialProgress.CurrentStep);
            Assert.True(App.TutorialHandler.StartBattle);
        }

        /// <summary>The relaunch, a new process: a new server on the same folder, the store not started yet, up to the menu.</summary>
        private static GameServer.GameServer Relaunch(string folder)
        {
            Engine.Reset();
            TestGame.NewProcess();
            var relaunch = new GameServer.GameServer(0, folder).Start();
            Host.Start(relaunch);
            Pump(() => Object.FindObjectOfType<App>() && App.UI?.State == UIRoot.UIState.Main && App.IsMapMenu);
            return relaunch;
        }

        [Fact]
        public void ARelaunchAfterABattleSignsThePlayerInWithTheBattleCountedAndWhatItSpent()
        {
            int bombs, planks;
            using (var earlier = new GameServer.GameServer(0, _folder).Start())
            {
                TestGame.StartMenu(earlier);
                // Bombs picked, a plank once the bots hit the hull, broadsides until one hits; then the pause button's leave.
                var ship = BattleJobTests.SailInTheSteeringScheme();
                BattleJobTests.PickAmmo("_bombSlot");
                var actor = App.PlayersHolder.SelfPlayer.ActorEntity;
                (bombs, planks) = (actor.Ammo.Bomb, actor.Consumables.Plank);
                TestGame.Pump(() => { BattleJobTests.Engage(ship); return ship.HullHealth < ship.HullsHealthMax; }, "the bots did not hit the hull", 40);
                App.UI.Battle.RepairHulls.Button.OnPointerClick(null);
                TestGame.Pump(() => { BattleJobTests.Engage(ship); return ship.Damage > 0; }, "the broadsides missed", 40);
                Assert.True(actor.Ammo.Bomb < bombs && actor.Consumables.Plank == planks - 1);
                (bombs, planks) = (actor.Ammo.Bomb, actor.Consumables.Plank);
                TestGame.Press(UIEnums.UIMatch_Menu);
                TestGame.Press(UIEnums.UISettingsBattle_leave);
                TestGame.Pump(() => App.UI.State == UIRoot.UIState.Main && App.IsMapMenu, "the menu did not show");
            }

            using var relaunch = Relaunch(_folder);
            Assert.True(Host.Failed == null, Host.Failed);
            Assert.Equal(1, App.Backend.Battles);
            Assert.Equal(bombs, App.Backend.PlayerData.Player.Ammo.Bomb);
            Assert.Equal(planks, App.Backend.PlayerData.Player.Consumables.Plank);
        }

        [Fact]
        public void AReturningPlayerRestsOnTheMainMenuWithTheMapAndTheMoney()
        {
            // An earlier start in the same folder, whose player took the daily gift.
            string id;
            int silver;
            using (var earlier = new GameServer.GameServer(0, _folder).Start())
            {
                TestGame.StartMenuSynced(earlier);
                TestGame.Press(UIEnums.UIDailyPanel_OnTake);
                TestGame.Pump(() => App.Backend.PlayerData.Player.Money.Silver > 500, "the daily gift did not come");
                (id, silver) = (App.Backend.PlayerData.Player.Id, App.Backend.PlayerData.Player.Money.Silver);
            }

            using var relaunch = Relaunch(_folder);
            for (var i = 0; i < 100; i++) Host.Frame();

            Assert.True(Host.Failed == null, Host.Failed);
            Assert.False(App.TutorialHandler.IsActive);
            Assert.Equal(id, App.Backend.PlayerData.Player.Id);
            var money = App.UI.UIMoneyMain;
            Assert.True(money.gameObject.activeInHierarchy);
            Assert.Equal(silver.ToString(), ((UnityEngine.UI.Text)Host.Get(money, "_silverCount")).text);
            Assert.False(App.UI.DailyPanel.gameObject.activeInHierarchy);
        }
    }
}
