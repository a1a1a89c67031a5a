using System;
using System.Linq;
using InProcessPhoton;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using UnityEngine;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// A battle as a user plays it: from the menu's battle button that the host's start shows a returning player, in
    /// the battle map the host's registry holds, against the battle plug-in's stand-in and its bots.
    /// </summary>
    [Collection("Engine")]
    public class BattleJobTests : IDisposable
    {
        private readonly GameServer.GameServer _server = new GameServer.GameServer().Start();

        public BattleJobTests()
        {
            Engine.Reset();
            PhotonServer.Reset();
            PlayerPrefs.DeleteAll();
            TestGame.StartMenu(_server);
        }

        public void Dispose()
        {
            CnControls.CnInputManager.Axes.Clear();
            _server.Dispose();
            PhotonServer.Reset();
            Engine.Reset();
        }

        /// <summary>The battle button, then frames until the player's own ship sails in the battle map.</summary>
        private static Ship EnterBattle()
        {
            TestGame.Press(UIEnums.UIMainHeader_StartBattle);
            TestGame.Pump(() => App.IsMapBattle && App.PlayersHolder?.SelfShip != null, "no battle: " + Host.Failed);
            return App.PlayersHolder.SelfShip;
        }

        /// <summary>The speed control of the control scheme shown, as a user slides it.</summary>
        private static UnityEngine.UI.Slider SpeedControl() =>
            (UnityEngine.UI.Slider)Host.Get(((Transform)Host.Get(App.UI.Battle, "_currentControl")).GetComponent<MoveHelper>(), "_slider");

        [Fact]
        public void TheSpeedControlSailsTheShipForward()
        {
            var ship = EnterBattle();
            TestGame.Pump(() => App.Match.Started, "the match did not start");
            var start = ship.transform.position;

            SpeedControl().value = 3;
            TestGame.Pump(() => Vector3.Distance(ship.transform.position, start) > 10, "the ship stayed");
            Assert.True(Vector3.Dot(ship.transform.position - start, ship.transform.forward) > 0);
            Assert.True(Host.Failed == null, Host.Failed);
        }
    }
}
