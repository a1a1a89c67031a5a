/*
 * Waits for a DequeueFlore event to finish the step and, after a one second wait, points the
 * tutorial arrow at ship 24's take control in the shipyard; if ship 24 is already owned, the
 * tutorial closes instead.
 */
using UnityEngine;
using DrataVia;
using Warship;

public class TutorialStep32 : TutorialStep
{
    public override void Initialize(TutorialStepData data)
    {
        if (App.Backend.HasShip(24))
        {
            App.TutorialHandler.CloseAllTutorial();
            return;
        }
        App.EventsManager.Subscribe(EventLogic.DequeueFlore, DequeueFlore);
        
        base.Initialize(data);

        SetArrow();
    }

    private void DequeueFlore(object sender, EventArgsGeneric<object[]> e)
    {
        // Unsubscribed first so the step finishes only once even if the event fires again.
        App.EventsManager.UnSubscribe(EventLogic.DequeueFlore, DequeueFlore);
        Done();
    }

    void SetArrow()
    {
        Boot.WaitTime(1f, () =>
        {
            foreach (Transform item in App.UI.NewUiShipYard.parentForProductionSlots.transform)
            {
                if (item.GetComponent<NewShipYardSlot>().shipId == 24)
                {
                    App.UI.TutorialWindow.OverrideArrowPosition(item.GetComponent<NewShipYardSlot>().take.transform.position);
                    App.UI.TutorialWindow.ShowArrow();
                }
            }
        }
        );
    }
}
