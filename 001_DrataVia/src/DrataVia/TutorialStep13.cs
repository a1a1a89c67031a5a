/*
 * Runs the duel with the bot. Other ships start at speed index 3 and switch to shooting after 3 s,
 * while a 200 s timer runs in the background. The step ends on the first ShipDeath raised by any
 * ship. If the timer expires first, the player's ship fires up to ten left-broadside shots at the
 * bot. Release then stores in AdditionalData either how long the kill took or that time ran out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrataVia
{
    public class TutorialStep13 : TutorialStep
    {
        private bool deathByTimer;
        private DateTime startTime;
        private Coroutine crt;

        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.UI.TableReward.waitForReward = true;
            Ship.ShipDeath += OnShipDeath;
            
            deathByTimer = false;

            startTime = App.Backend.PlayerData.Now;
            foreach (var ship in App.PlayersHolder.AllShips)
            {
                if (ship != App.PlayersHolder.SelfShip)
                {
                    ship.StartShip();
                    ship.SpeedIndex = 3;
                    Boot.WaitTime(3f, () =>
                    {
                        // The null check covers a ship whose Player is gone by the time the 3 s
                        // delay ends.
                        if (ship.Player != null)
                        {
                            ship.Player.SetState(BotState.GoShooting);
                        }
                    });
                }
            }
            crt = Bootstrapper.Instance.StartCoroutine(Timer());
        }

        private IEnumerator Timer()
        {
            yield return new WaitForSeconds(200);
            // Single throws unless exactly one non-self ship exists. A Ball is spawned only for
            // shots that the battle's Shoot accepts.
            var bot = App.PlayersHolder.AllShips.Single(x => !x.Player.IsSelf);
            var me = App.PlayersHolder.SelfPlayer;
            for (int i=0; i<10; i++)
            {
                if(App.Match.Battle.Actions.Shoot((byte)me.Id, Warship.PhotonPlugin.Client.Contracts.Enums.Broadside.Left, Warship.PhotonPlugin.Client.Contracts.Enums.CannonballType.Normal))
                    Boot.Spawn<Ball>().Fire(App.PlayersHolder.SelfShip, true, Warship.PhotonPlugin.Client.Contracts.Enums.CannonballType.Normal, bot.transform.position, bot.transform.position, 10);
            }

            // Set after all ten Shoot calls, so Release reports time_left for any end of the step
            // after this point.
            deathByTimer = true;
        }

        private void OnShipDeath(object sender, EventArgsGeneric<Ship> eventArgsGeneric)
        {
            KillCoroutine();
            Ship.ShipDeath -= OnShipDeath;
            Done();
        }

        public override void Release()
        {
            base.Release();
            KillCoroutine();
            if (deathByTimer)
            {
                AdditionalData.Add("time_left", null);
            }
            else
            {
                var time = App.Backend.PlayerData.Now - startTime;
                // Elapsed seconds are rounded up, so 42.3 s is stored as 43.
                AdditionalData.Add("kill_enemy", Mathf.CeilToInt((float)time.TotalSeconds));
            }

            Ship.ShipDeath -= OnShipDeath;
        }

        /// <summary>
        /// Stops the timer once and clears crt, so OnShipDeath and Release can both call it.
        /// </summary>
        private void KillCoroutine()
        {
            if (crt != null)
            {
                Bootstrapper.Instance.StopCoroutine(crt);
                crt = null;
            }
        }
    }
}
