/*
 * Completes when an upgrade is skipped or its timer ends, when a battle starts, or at once if the
 * step starts in a map battle. Skip and time-end both go through FinishStep, whose _isDone flag
 * lets only the first of them call Done. All three subscriptions stay until Release removes them.
 */
using System;
using UnityEngine;
using Warship.Models.Data.Ship;

namespace DrataVia
{
    public class TutorialStep21 : TutorialStep
    {
        private bool _isDone = false;
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);

            App.EventsManager.Subscribe(EventLogic.SkipUpgradeShipPart,OnSkipStaff);
            App.EventsManager.Subscribe(EventLogic.UpgradeTimeEnd, OnTimeEnd);
            App.EventsManager.Subscribe(EventLogic.StartBattle, OnStartBattle);
        }

        private void OnSkipStaff(object sender, EventArgs e)
        {
            FinishStep();
        }

        private void OnTimeEnd(object sender, EventArgs e)
        {
            FinishStep();
        }

        public override void OnStart()
        {
            if (App.IsMapBattle)
            {
                Done();
            }
        }

        private void OnStartBattle(object sender, EventArgsGeneric<object[]> e)
        {
            Done();
        }

        /// <summary>
        /// The flag is not set or checked on the OnStart or OnStartBattle paths, which call Done
        /// directly.
        /// </summary>
        private void FinishStep()
        {
            if (_isDone == false)
            {
                _isDone = true;
                Done();
            }
        }
        
        public override void Release()
        {
            App.EventsManager.UnSubscribe(EventLogic.SkipUpgradeShipPart,OnSkipStaff);
            App.EventsManager.UnSubscribe(EventLogic.UpgradeTimeEnd, OnTimeEnd);
            App.EventsManager.UnSubscribe(EventLogic.StartBattle, OnStartBattle);
        }
    }
}
