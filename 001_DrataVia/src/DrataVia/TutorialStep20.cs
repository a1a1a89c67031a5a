/*
 * Forces the workshop into Hull mode when the step starts. The step completes when a ship part is
 * upgraded or a battle starts, and at once if the game is already in a map battle at start. Both
 * handlers stay subscribed until Release removes them.
 */
using System;
using UnityEngine;
using Warship.Models.Data.Ship;

namespace DrataVia
{
    public class TutorialStep20 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.EventsManager.Subscribe(EventLogic.UpgradeShipPart, OnUpStaff);
            App.EventsManager.Subscribe(EventLogic.StartBattle, OnStartBattle);
        }

        private void OnStartBattle(object sender, EventArgsGeneric<object[]> e)
        {
            Done();
        }

        public override void OnStart()
        {    
            App.UI.Workshop.ForceOpenState(UIWorkshop.Mode.Hull);
            
            if (App.IsMapBattle)
            {
                Done();
            }
        }

        /// <summary>
        /// Takes plain EventArgs, so the payload that UpgradeShipPart carries is never read.
        /// </summary>
        private void OnUpStaff(object sender, EventArgs e)
        {
            Done();
        }
        
        public override void Release()
        {
            App.EventsManager.UnSubscribe(EventLogic.UpgradeShipPart, OnUpStaff);
            App.EventsManager.UnSubscribe(EventLogic.StartBattle, OnStartBattle);
        }
    }
}
