/*
 * Turns on the camera's tutorial raycaster and the second look marker. When the TutorArea event
 * arrives, the handler switches the raycaster off, shows the move controls and completes the step.
 * The handler takes plain EventArgs, so the event's payload is never read.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep3 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.ShipCamera.tutorRayCasterIsActive = true;
            App.MapBattle.marker_2_for_look.gameObject.SetActive(true);
            App.EventsManager.Subscribe(EventLogic.TutorArea, LookAtTutorialArea);
        }

        private void LookAtTutorialArea(object sender, System.EventArgs e)
        {
            App.ShipCamera.tutorRayCasterIsActive = false;
            App.UI.Battle.ShowMoveControls(true);
            App.EventsManager.UnSubscribe(EventLogic.TutorArea, LookAtTutorialArea);
            Done();
        }

        public override void Release()
        {
            App.EventsManager.UnSubscribe(EventLogic.TutorArea, LookAtTutorialArea);
        }
    }
}
