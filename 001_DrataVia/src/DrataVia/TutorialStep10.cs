/*
 * Lines up every other ship beside the player's ship, then waits for the player to tap a target's
 * lock icon. For each non-self ship, Initialize measures free water with GetSafeRange, then moves
 * and aligns that ship. It then subscribes two handlers and stops the player's ship. IconSpawned
 * points the tutorial arrow at the first icon that appears, and ClickOnShipIcon hides the arrow
 * and completes the step; Release removes both subscriptions.
 */
using System;
using ExitGames.Client.Photon;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using static DrataVia.Player;

namespace DrataVia
{
    public class TutorialStep10 : TutorialStep
    {
        TutorialStepData _data = new TutorialStepData();

        /// <summary>
        /// GetSafeRange is called once for each non-self ship, and the player's ship does not move
        /// inside the loop, so every bot gets the same spot. res[1] true means the left side had
        /// more room, so the ship goes along -right. The distance is capped at 200, so a clearance
        /// result of 290 places the ship 200 units away.
        /// </summary>
        public override void Initialize(TutorialStepData data)
        {
            _data = data;
            foreach (var ship in App.PlayersHolder.AllShips)
            {
                if (!ship.Player.IsSelf)
                {
                    var res = GetSafeRange();
                    if ((bool)res[1])
                    {
                        ship.transform.position = App.PlayersHolder.SelfShip.transform.position -
                                              App.PlayersHolder.SelfShip.transform.right * Mathf.Min(200, (float)res[0]);
                        ship.transform.rotation = App.PlayersHolder.SelfShip.transform.rotation;
                    }
                    else
                    {
                        ship.transform.position = App.PlayersHolder.SelfShip.transform.position +
                                                  App.PlayersHolder.SelfShip.transform.right * Mathf.Min(200f, (float)res[0]);
                        ship.transform.rotation = App.PlayersHolder.SelfShip.transform.rotation;
                    }
                }
            }
            
            base.Initialize(_data);
            App.EventsManager.Subscribe(EventLogic.IconShipLockSpawned, IconSpawned);
            App.EventsManager.Subscribe(EventLogic.ClickLockShipInBattle, ClickOnShipIcon);
            App.PlayersHolder.SelfShip.StopShip();
        }

        /// <summary>
        /// Returns {distance (float), putOnLeft (bool)}. Three parallel rays, from the ship's
        /// centre and from 10 units ahead and behind, are cast to the right with layer 2 excluded.
        /// A miss counts as 9999, and the shortest hit is the right-side clearance. The same three
        /// rays are cast to the left only when that clearance is under 100.
        /// </summary>
        private object[] GetSafeRange()
        {
            var self = App.PlayersHolder.SelfShip;
            List<RaycastHit> rays = new List<RaycastHit>();

            RaycastHit rr;
            Physics.Raycast(self.transform.position, self.transform.right, out rr, 9999, -1 - (1 << 2));
            rays.Add(rr);
            Physics.Raycast(self.transform.position + self.transform.forward * 10, self.transform.right, out rr, 9999, -1 - (1 << 2));
            rays.Add(rr);
            Physics.Raycast(self.transform.position - self.transform.forward * 10, self.transform.right, out rr, 9999, -1 - (1 << 2));
            rays.Add(rr);
            var max = rays.Min(x => x.collider == null ? 9999f : x.distance);

            var v1  = max;
            var v2 = 0f;
            if (max < 100)
            {
                rays.Clear();
                Physics.Raycast(self.transform.position, -self.transform.right, out rr, 9999, -1 - (1 << 2));
                rays.Add(rr);
                Physics.Raycast(self.transform.position + self.transform.forward * 10, -self.transform.right, out rr, 9999,
                    -1 - (1 << 2));
                rays.Add(rr);
                Physics.Raycast(self.transform.position - self.transform.forward * 10, -self.transform.right, out rr, 9999,
                    -1 - (1 << 2));
                rays.Add(rr);
                v2 =  rays.Min(x => x.collider == null ? 9999f : x.distance);
            }

            // The left side wins only when it has strictly more room. When the right clearance is
            // 100 or more, v2 stays 0, so the right side is used.
            bool putOnLeft = v2 > v1;
            var val = putOnLeft ? v2:v1;
            var eps = 10;
            // With min 10 and max val - 10, Unity's Clamp returns val - 10 for any val of 10 or
            // more, and 10 below that. For example, right 60 and left 300 gives 290 on the left,
            // and no right hit gives 9989 on the right.
            var overall = Mathf.Clamp(val, eps, val - eps);
            return new object[]
            {
                overall, putOnLeft
            };
        }


        private void IconSpawned(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.IconShipLockSpawned, IconSpawned);

            // The first payload element must be the UIBattleTargetButton. The handler unsubscribes
            // before this, so only the first icon gets the arrow.
            var i = (UIBattleTargetButton)e.Object1[0];
            
            // The button's position is read when the 0.5 s delay ends, not when the icon spawns.
            Boot.WaitTime(0.5f, () =>
            {
                App.UI.TutorialWindow.OverrideArrowPosition(i.transform.position);
                App.UI.TutorialWindow.ShowArrow();
            });
        }

        private void ClickOnShipIcon(object sender, EventArgsGeneric<object[]> e)
        {
            // Clicking a lock icon hides the arrow and ends the step. Release also unsubscribes,
            // which covers the case where the step ends another way.
            App.EventsManager.UnSubscribe(EventLogic.ClickLockShipInBattle, ClickOnShipIcon);
            App.UI.TutorialWindow.HideArrow();
            Done();
        }

        public override void Release()
        {
            base.Release();
            App.EventsManager.UnSubscribe(EventLogic.IconShipLockSpawned, IconSpawned);
            App.EventsManager.UnSubscribe(EventLogic.ClickLockShipInBattle, ClickOnShipIcon);
        }
    }
}
