/*
 * Completes when the player repairs the hull, or at once when the backend reports fewer than one
 * plank.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep12 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.EventsManager.Subscribe(EventLogic.RepairHull, RepairHulls);

            // The subscription is made before this check, so an immediate Done still leaves a
            // handler for Release to remove.
            if (App.Backend.PlayerData.Player.Consumables.Plank < 1)
            {
                Done();
            }
            
        }

        private void RepairHulls(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.RepairHull,RepairHulls);
            Done();
        }

        public override void Release()
        {
            base.Release();
            App.EventsManager.UnSubscribe(EventLogic.RepairHull,RepairHulls);
        }
    }
}
