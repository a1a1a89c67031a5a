/*
 * Tutorial step that starts the player's own ship when initialized and completes on the first
 * Speed event with a positive speed.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace DrataVia
{
    public class TutorialStep7 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);

            App.PlayersHolder.SelfShip.StartShip();
            App.EventsManager.Subscribe(EventLogic.Speed, OnSpeedChanged);
        }

        void OnSpeedChanged(object sender, EventArgsGeneric<object[]> e)
        {
            if ((float)e.Object1[0] > 0)
            {
                // Unsubscribing before raising Speed with 2f keeps this handler from reacting to
                // its own event. Release also removes the subscription if the step ends another
                // way.
                App.EventsManager.UnSubscribe(EventLogic.Speed, OnSpeedChanged);
                App.EventsManager.Raise(EventLogic.Speed, new EventArgsGeneric<object[]>(new object[] { 2f }));
                Done();
            }
        }

        public override void Release()
        {
            App.EventsManager.UnSubscribe(EventLogic.Speed, OnSpeedChanged);
        }
    }
}
