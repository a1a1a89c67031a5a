/*
 * Completes the step when a battle starts. The handler stays subscribed until Release removes it,
 * and Release skips base.Release.
 */
using UnityEngine;

namespace DrataVia
{
    public class TutorialStep17 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.EventsManager.Subscribe(EventLogic.StartBattle, HandleStartBattle);
            
        }

        private void HandleStartBattle(object sender, EventArgsGeneric<object[]> e)
        {
            Done();
        }

        public override void Release()
        {
            App.EventsManager.UnSubscribe(EventLogic.StartBattle, HandleStartBattle);
        }
    }
}
