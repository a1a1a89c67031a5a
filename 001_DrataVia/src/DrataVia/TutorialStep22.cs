/*
 * Completes when the UI returns to the Main state or a battle starts, and at once if the step
 * starts during a map battle. Other UI states are ignored, and both subscriptions stay until
 * Release removes them.
 */
using System;
using UnityEngine;
using Warship.Models.Data.Ship;

namespace DrataVia
{
    public class TutorialStep22 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.UI.StateChanged += OnStateChanged;
            App.EventsManager.Subscribe(EventLogic.StartBattle, OnStartBattle);
        }

        private void OnStateChanged(object sender, EventArgsGeneric<UIRoot.UIState> e)
        {
            if (e.Object1  == UIRoot.UIState.Main)
            {
                Done();
            }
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

        public override void Release()
        {
            App.UI.StateChanged -= OnStateChanged;
            App.EventsManager.UnSubscribe(EventLogic.StartBattle, OnStartBattle);
        }
    }
}
