/*
 * Completes the step when the InMenu event is raised. The handler is not removed until Release,
 * which skips base.Release.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep24 : TutorialStep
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
