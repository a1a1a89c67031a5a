/*
 * Points the player at the tutorial ship in the new shipyard and completes when the
 * ButtonFloreClicked event arrives. If the backend already has ship 24, the whole tutorial is
 * closed instead, after base.Initialize has already run. Otherwise the arrow stays hidden until
 * ShipyardInitialized fires, and then SetArrow places it 0.3 s later. Each handler removes itself,
 * and Release removes both in case either never fired.
 */
using Photon;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep26 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            if (App.Backend.HasShip(24))
            {
                App.TutorialHandler.CloseAllTutorial();
                return;
            }
            App.UI.TutorialWindow.HideArrow();
            App.EventsManager.Subscribe(EventLogic.ShipyardInitialized , Continue);
            App.EventsManager.Subscribe(EventLogic.ButtonFloreClicked , GetDone);
        }

        private void GetDone(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.ButtonFloreClicked , GetDone);
            Done();
        }

        private void Continue(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.ShipyardInitialized , Continue);
            SetArrow();
        }

        public override void Release()
        {
            base.Release();
            App.EventsManager.UnSubscribe(EventLogic.ShipyardInitialized , Continue);
            App.EventsManager.UnSubscribe(EventLogic.ButtonFloreClicked , GetDone);
        }

        private void SetArrow()
        {
            Boot.WaitTime(0.3f, () =>
            {
                // Single throws unless exactly one shipyard item has isTutorialShip set. The
                // item's position is read when the delay ends.
                App.UI.TutorialWindow.OverrideArrowPosition(App.UI.NewUiShipYard.items.Single(x=>x.isTutorialShip).transform.position);
                App.UI.TutorialWindow.ShowArrow();
            });
        }
    }
}
