/*
 * Turns on the camera's tutorial raycaster, the third look marker and the second ship marker, then
 * waits for TutorArea. The handler removes itself, switches the raycaster off, shows the move
 * controls and completes the step. Neither marker is switched off by this class.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep6 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.ShipCamera.tutorRayCasterIsActive = true;
            App.MapBattle.marker_3_for_look.gameObject.SetActive(true);
            App.MapBattle.marker_2_for_ship.gameObject.SetActive(true);
            App.EventsManager.Subscribe(EventLogic.TutorArea, LookAtTutorArea);
        }

        private void LookAtTutorArea(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.TutorArea, LookAtTutorArea);
            App.ShipCamera.tutorRayCasterIsActive = false;
            App.UI.Battle.ShowMoveControls(true);
            Done();
        }

        public override void Release()
        {
            App.EventsManager.UnSubscribe(EventLogic.TutorArea, LookAtTutorArea);
        }
    }
}
