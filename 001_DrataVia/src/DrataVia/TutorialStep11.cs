/*
 * Turns on the fire and zoom buttons and waits for the player's first shot. That shot reveals the
 * buffs and hull/sails UI, lets the player's ship move again, and 2 s later makes every other ship
 * fire at the player and stop shooting. The step completes on the first health change of the
 * player's ship, which also sets isFirstTutor on each other ship.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Warship.Models.Data.Ship;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep11 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.UI.Battle.ShowFireButton(true);
            App.UI.Battle.ShowZoomButton(true);
            
            App.EventsManager.Subscribe(EventLogic.Fire, Fired);
            App.PlayersHolder.SelfShip.HealthChanged += HPChanged;
        }

        private void Fired(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.Fire, Fired);
            App.UI.Battle.ShowBuffs(true);
            App.UI.HullSails.Show();
            App.PlayersHolder.SelfShip.StartShip();
            // Each non-self ship fires ten rounds from each broadside, 20 in all, aimed at where
            // the player's ship is when the delay ends.
            Boot.WaitTime(2.0f, () =>
            {
                foreach (var ship in App.PlayersHolder.AllShips)
                {
                    if (ship != App.PlayersHolder.SelfShip)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            ship.NetShootGunBall(ship.transform.position, App.PlayersHolder.SelfShip.transform.position,
                                99999, CannonballType.Normal, Broadside.Left);
                            ship.NetShootGunBall(ship.transform.position, App.PlayersHolder.SelfShip.transform.position,
                                99999, CannonballType.Normal, Broadside.Right);
                        }

                        ship.Player.SetState(BotState.StoppedShooting);
                    }
                }
            });
        }
        
        /// <summary>
        /// Only the first health change counts, because the handler removes itself before
        /// completing.
        /// </summary>
        private void HPChanged(object sender, System.EventArgs e)
        {
            App.PlayersHolder.SelfShip.HealthChanged -= HPChanged;
            foreach (var ship in App.PlayersHolder.AllShips)
            {
                if (ship != App.PlayersHolder.SelfShip)
                {
                    ship.isFirstTutor = true;
                }
            }
            Done();
        }

        public override void Release()
        {
            // The null checks let Release run after App parts are gone. Unlike most steps, it does
            // not call base.Release.
            App.EventsManager?.UnSubscribe(EventLogic.Fire,Fired);
            if (App.PlayersHolder != null && App.PlayersHolder.SelfShip != null)
            {
                App.PlayersHolder.SelfShip.HealthChanged -= HPChanged;
            }
        }
    }
}
