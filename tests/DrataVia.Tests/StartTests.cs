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
    /// server's version, Backend against the server's stand-in) and the menu's screens it loads, up to the art that is not shipped.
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
        public void StartGoesFromTheTermsToTheGameAndRemembersTheTerms()
        {
            Host.TermsAsked = 0;
            Host.Start(_server);
            // With Backend and the purchases set up, App loads the menu's screens; the first piece of art they show
            // (a rank icon) is not in this repository, and the run ends there.
            Pump(() => Host.Failed?.Contains("ViewData.RankIcon") == true);

            Assert.Equal(1, Host.TermsAsked);
            Assert.Equal("true", PlayerPrefs.GetString("terms_of_use_accepted"));
            Assert.Equal(_server.Url, App.BackendServer);
            Assert.False(string.IsNullOrEmpty(App.Backend.PlayerData.Player.Id));

            Engine.Reset();
            Host.Start(_server);
            Pump(() => Object.FindObjectOfType<App>());
            Assert.Equal(1, Host.TermsAsked);
        }
    }
}
