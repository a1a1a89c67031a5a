/*
 * Completes the step when the InMenu event is raised. The handler stays subscribed until Release
 * removes it.
 */
using UnityEngine;

namespace DrataVia
{
    public class TutorialStep18 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.EventsManager.Subscribe(EventLogic.InMenu,InMenu);
        }

        private void InMenu(object sender, EventArgsGeneric<object[]> e)
        {
            Done();
        }

        public override void Release()
        {
            App.EventsManager.UnSubscribe(EventLogic.InMenu,InMenu);
        }
    }
}
