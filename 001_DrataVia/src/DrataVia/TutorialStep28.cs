/*
 * Closes the tutorial if the backend already has ship 24. Otherwise it waits for a battle to
 * start, then hides the mentor and the arrow. Nothing in this class calls Done, and with no
 * Release override the StartBattle handler is removed only when it runs.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep28 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {            
            if (App.Backend.HasShip(24))
            {
                App.TutorialHandler.CloseAllTutorial();
                return;
            }
            App.EventsManager.Subscribe(EventLogic.StartBattle, CloseAll);
            base.Initialize(data);

            
        }

        private void CloseAll(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.StartBattle, CloseAll);
            App.UI.TutorialWindow.HideMentor();
            App.UI.TutorialWindow.HideArrow();
        }
    }
}
