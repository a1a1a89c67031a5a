/*
 * Points the arrow at a queue slot in the new shipyard. The step completes when EnqueueFlore
 * fires, or on its own if no slot is in the trying state. If the backend already has ship 24, the
 * tutorial is closed before base.Initialize runs. The finished flag links the event handler with
 * the delayed SetArrow check: whichever completes first keeps the other from acting.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep27 : TutorialStep
    {
        
        public override void Initialize(TutorialStepData data)
        {            
            if (App.Backend.HasShip(24))
            {
                App.TutorialHandler.CloseAllTutorial();
                return;
            }
            App.UI.TutorialWindow.HideArrow();
            App.EventsManager.Subscribe(EventLogic.EnqueueFlore, EnqueueFlore);
            base.Initialize(data);
            SetArrow();
        }

        private bool finished;

        private void EnqueueFlore(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.EnqueueFlore, EnqueueFlore);
            finished = true;
            Done();
        }

        public override void Release()
        {
            base.Release();
            App.EventsManager.UnSubscribe(EventLogic.EnqueueFlore, EnqueueFlore);
        }

        private void SetArrow()
        {
            Boot.WaitTime(0.3f, () =>
            {
                if (finished)
                {
                    return;
                }
                bool isSet = false;
                // Each slot with isTryingFrame set moves the arrow, so when several are set, the
                // last child in order ends up holding it.
                foreach (Transform child in App.UI.NewUiShipYard.parentForQueueSlots.transform)
                {
                    if (child.GetComponent<NewShipYardSlot>().isTryingFrame)
                    {
                        App.UI.TutorialWindow.OverrideArrowPosition(child.GetComponent<NewShipYardSlot>().set.transform.position);
                        App.UI.TutorialWindow.ShowArrow();
                        isSet = true;
                    }
                }

                // With no trying slot there is nothing to point at, so the step unsubscribes and
                // completes itself.
                if (!isSet)
                {
                    App.EventsManager.UnSubscribe(EventLogic.EnqueueFlore, EnqueueFlore);
                    finished = true;
                    Done();
                }
            });
        }
    }
}
