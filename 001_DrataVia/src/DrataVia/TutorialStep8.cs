/*
 * Tutorial step that completes when the TutorArea event fires. Before completing, it sets every
 * ship's speed to 0 and resets the battle input's movement control to 0.
 */
using System;
using UnityEngine;


namespace DrataVia
{
    public class TutorialStep8 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);

            App.EventsManager.Subscribe(EventLogic.TutorArea, OnTutorialArea);
        }

        void OnTutorialArea(object sender, EventArgs e)
        {
            // Unsubscribes at once so a repeated event cannot complete the step twice.
            App.EventsManager.UnSubscribe(EventLogic.TutorArea, OnTutorialArea);

            foreach (Ship sh in App.PlayersHolder.AllShips)
            {
                sh.Player._speed = 0;
                ((BattleInputCommon)App.BattleInput)._moveHelper.UpdateVisualAndSet(0);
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
