/*
 * Completes the first time the Speed event reports a positive value, then raises Speed again with
 * 2.0.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep4 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            
            App.EventsManager.Subscribe(EventLogic.Speed, OnSpeedChanged);
        }

        private void OnSpeedChanged(object sender, EventArgsGeneric<object[]> e)
        {
            // Object1[0] must be a boxed float. Zero or negative speeds leave the step waiting.
            if ((float) e.Object1[0] > 0)
            {
                // Removing the handler before raising keeps the new Speed event, whose value 2.0
                // is positive, from reaching this handler again.
                App.EventsManager.UnSubscribe(EventLogic.Speed, OnSpeedChanged);
                App.EventsManager.Raise(EventLogic.Speed, new EventArgsGeneric<object[]>(new object[] { 2.0f }));
                Done();
            }
        }

        public override void Release()
        {
            App.EventsManager.UnSubscribe(EventLogic.Speed, OnSpeedChanged);
        }
    }
}
