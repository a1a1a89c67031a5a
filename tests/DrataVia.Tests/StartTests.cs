using System;
using System.Diagnostics;
using System.Threading;
using InProcessPhoton;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace DrataVia.Tests
{
    /// <summary>
    /// The start, as the host runs it: Bootstrapper (permission, terms, the "Start" scene), App (its services, the
    /// server's version, Backend against the server's stand-in) and the tutorial it goes to.
    /// </summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        private readonly GameServer.GameServer _server = new GameServer.GameServer().Start();

        public StartTests()
        {
            Engine.Reset();
            PhotonServer.Reset();
            PlayerPrefs.DeleteAll();
        }

        public void Dispose()
        {
            _server.Dispose();
            PhotonServer.Reset();
            Engine.Reset();
        }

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
        public void StartGoesFromTheTermsToTheTutorialAndRemembersTheTerms()
        {
            Host.TermsAsked = 0;
            Host.Start(_server);
            Pump(() => Object.FindObjectOfType<App>() && App.TutorialHandler?.IsActive == true);

            Assert.Equal(1, Host.TermsAsked);
            Assert.Equal("true", PlayerPrefs.GetString("terms_of_use_accepted"));
            Assert.Equal(_server.Url, App.BackendServer);
            Assert.False(string.IsNullOrEmpty(App.Backend.PlayerData.Player.Id));
            Assert.Equal(TutorialEnums.step_1, App.TutorialProgress.CurrentStep);
            // The tutorial's first step is a battle; its wait screen needs the screens that the blank UIKillIndicator
            // prefab kept UIRoot.LoadBattle from making.
            Assert.Contains("UIRoot.UpdateState", Host.Failed);

            Engine.Reset();
            Host.Start(_server);
            Pump(() => Object.FindObjectOfType<App>());
            Assert.Equal(1, Host.TermsAsked);
        }
    }
}
