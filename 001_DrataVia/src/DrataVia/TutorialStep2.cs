/*
 * Turns on the camera's tutorial raycaster and the first look marker, then waits for the TutorArea
 * event. That event removes the handler, switches the raycaster off and completes the step. The
 * marker is not switched off by this class.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep2 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.ShipCamera.tutorRayCasterIsActive = true;
            App.MapBattle.marker_1_for_look.gameObject.SetActive(true);
            App.EventsManager.Subscribe(EventLogic.TutorArea, LookAtTutorArea);
        }

        private void LookAtTutorArea(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.TutorArea, LookAtTutorArea);
            App.ShipCamera.tutorRayCasterIsActive = false;
            Done();
        }

        public override void Release()
        {
            App.EventsManager.UnSubscribe(EventLogic.TutorArea, LookAtTutorArea);
        }
    }
}
