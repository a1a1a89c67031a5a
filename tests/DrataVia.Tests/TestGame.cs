using System;
using System.Linq;
using System.Reflection;
using DrataVia;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace DrataVia.Tests
{
    /// <summary>
    /// A test of jobs that run from the host's start: the server's stand-in on a free port, the engine, Photon and the
    /// settings fresh; the input the test set and the store's start are let go when it ends, as in a new process.
    /// </summary>
    public abstract class HostedTest : IDisposable
    {
        protected readonly GameServer.GameServer Server = new GameServer.GameServer().Start();

        protected HostedTest()
        {
            Engine.Reset();
            InProcessPhoton.PhotonServer.Reset();
            PlayerPrefs.DeleteAll();
        }

        public virtual void Dispose()
        {
            CnControls.CnInputManager.Axes.Clear();
            CnControls.CnInputManager.ButtonsDown.Clear();
            Input.MouseButtonsDown.Clear();
            App.purchaserInitSuccess = false;
            Server.Dispose();
            InProcessPhoton.PhotonServer.Reset();
            Engine.Reset();
        }
    }

    /// <summary>
    /// The game as the host places it, for the tests of the jobs that run through App.
    /// </summary>
    public static class TestGame
    {
        /// <summary>
        /// One App a process, as in the game: the static events that an earlier test's App, Match and PlayersHolder
        /// joined are let go, and the store is not started yet.
        /// </summary>
        public static void NewProcess()
        {
            App.purchaserInitSuccess = false;
            Ship.ShipSpawned = null;
            PhotonNetwork.OnEventCall = null;
            foreach (var (type, name) in new[] { (typeof(Player), nameof(Player.SpawnedPlayer)), (typeof(MatchEvent), nameof(MatchEvent.SpawnedEvent)), (typeof(MatchEvent), nameof(MatchEvent.DespawnedEvent)) })
                type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>
        /// The start as the host runs it (its scenes and placeholders) for a returning player, whose terms are accepted and
        /// whose tutorial is finished, up to the main menu with its map.
        /// </summary>
        public static void StartMenu(GameServer.GameServer server)
        {
            NewProcess();
            PlayerPrefs.SetString("terms_of_use_accepted", "true");
            new TutorialProgress().CurrentStep = TutorialEnums.Finished;
            Host.Start(server);
            Pump(() => Object.FindObjectOfType<App>() && App.UI?.State == UIRoot.UIState.Main && App.IsMapMenu, "the main menu did not show");
            Host.Failed = null;
        }

        /// <summary>
        /// The start as StartMenu runs it, until the shipyard's syncs at the start (the first, and the one its level asks
        /// for) are answered: each answer writes the server's money into the player's document, so a late one would undo
        /// (or count twice) money that a job has just changed.
        /// </summary>
        public static void StartMenuSynced(GameServer.GameServer server)
        {
            int syncs = 0, synced = 0;
            Application.LogCallback count = (text, stack, type) =>
            {
                if (!text.Contains("api/Queue/sync")) return;
                if (text.StartsWith("HttpAdv SendPost")) syncs++;
                else if (text.Contains("RECEIVED")) synced++;
            };
            Application.logMessageReceived += count;
            try
            {
                StartMenu(server);
                Pump(() => synced >= 2 && synced == syncs, "the shipyard did not sync");
            }
            finally
            {
                Application.logMessageReceived -= count;
            }
        }

        /// <summary>Presses the control bound to the atom as a user does: only when it is shown.</summary>
        public static void Press(UIEnums atom, int id = 0)
        {
            var control = App.UIManager.GetButtonTransform(atom, id).GetComponent<UnityEngine.UI.Selectable>();
            Assert.True(control.gameObject.activeInHierarchy, atom + " is not shown");
            if (control is UnityEngine.UI.Toggle toggle) toggle.isOn = true;
            else ((UnityEngine.UI.Button)control).OnPointerClick(null);
            Engine.Frame();
        }

        /// <summary>
        /// Runs frames (the engine's, 5 ms apart, or the frame given) until done, for 20 seconds (or the seconds given) of
        /// game time, counted in frames, as a busy machine runs fewer of them a second; the server's answers, which come on
        /// the clock, get as many seconds on the clock. A wait that fails names the host's last exception as it stands then.
        /// </summary>
        public static void Pump(Func<bool> done, string what, double seconds = 20, Action frame = null)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (var frames = 0; !done(); frames++)
            {
                Assert.True(frames < seconds / Engine.FrameTime || clock.Elapsed < TimeSpan.FromSeconds(seconds), Host.Failed == null ? what : what + ": " + Host.Failed);
                if (frame != null) frame();
                else
                {
                    Engine.Frame();
                    System.Threading.Thread.Sleep(5);
                }
            }
        }
    }
}
