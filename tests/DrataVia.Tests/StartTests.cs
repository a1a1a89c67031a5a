using System;
using System.Diagnostics;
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

        private static void Pump(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "the start stalled: " + Host.Failed);
                Host.Frame();
                Thread.Sleep(5);
            }
        }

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

        [Fact]
        public void AReturningPlayerRestsOnTheMainMenuWithTheMapAndTheMoney()
        {
            // What a finished tutorial leaves in the settings.
            new TutorialProgress().CurrentStep = TutorialEnums.Finished;
            Host.Start(Server);
            Pump(() => Object.FindObjectOfType<App>() && App.UI?.State == UIRoot.UIState.Main && App.IsMapMenu);
            for (var i = 0; i < 100; i++) Host.Frame();

            Assert.True(Host.Failed == null, Host.Failed);
            Assert.False(App.TutorialHandler.IsActive);
            var money = App.UI.UIMoneyMain;
            Assert.True(money.gameObject.activeInHierarchy);
            // The silver the server holds for a new player.
            Assert.Equal("500", ((UnityEngine.UI.Text)Host.Get(money, "_silverCount")).text);
        }
    }
}
