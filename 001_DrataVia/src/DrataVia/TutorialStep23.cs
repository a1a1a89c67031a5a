/*
 * Completes the step when a battle starts. The handler stays subscribed until Release removes it,
 * and Release does not call base.Release.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep23 : TutorialStep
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
