/*
 * Shows the first ship marker and waits for the TutorArea event. When it arrives, the handler
 * stops every ship and zeroes each player's speed. It also resets the move helper to 0, hides the
 * move controls and completes the step.
 */
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep5 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.MapBattle.marker_1_for_ship.gameObject.SetActive(true);
            App.EventsManager.Subscribe(EventLogic.TutorArea, OnTutorialArea);
        }

        private void OnTutorialArea(object sender, System.EventArgs e)
        {
            App.EventsManager.UnSubscribe(EventLogic.TutorArea, OnTutorialArea);
            // The move-helper reset and the control hiding act on shared input and UI, yet run
            // once per ship. BattleInput must be a BattleInputCommon, or the cast throws.
            foreach (var x in App.PlayersHolder.AllShips)
            {
               x.StopShip();
               x.Player._speed = 0;
               ((BattleInputCommon)(object)App.BattleInput)._moveHelper.UpdateVisualAndSet(0);
               App.UI.Battle.ShowMoveControls(false);
            }
            Done();
        }

        public override void Release()
        {
            base.Release();
            App.EventsManager.UnSubscribe(EventLogic.TutorArea, OnTutorialArea);
        }
    }
}
