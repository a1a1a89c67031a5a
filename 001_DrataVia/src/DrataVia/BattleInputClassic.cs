/*
 * Adapts the global Speed and Steer events from App.EventsManager into this input's typed
 * SpeedChanged and Turn events. Initialize subscribes both handlers and Clear removes them, so
 * each Initialize needs a matching Clear before the object is initialized again.
 */
using System;
using UnityEngine;

namespace DrataVia
{
    public class BattleInputClassic : IBattleInput
    {
        private IControlRotate _controlRotate;
        private IControlMove _controlSpeed;

        public void Initialize(IControlRotate controlRotate)
        {
            App.EventsManager.Subscribe(EventLogic.Speed, OnSpeedChanged);
            App.EventsManager.Subscribe(EventLogic.Steer, OnTurnChanged);
        }

        public void Clear()
        {
            App.EventsManager.UnSubscribe(EventLogic.Speed, OnSpeedChanged);
            App.EventsManager.UnSubscribe(EventLogic.Steer, OnTurnChanged);
        }

        private void OnTurnChanged(object sender, EventArgsGeneric<object[]> e)
        {
            // The payload's first element must be a boxed float or the unboxing cast throws; the
            // second turn value is always 0 in this mode.
            Turn.SafeRaise(this, new EventArgsGeneric<float, float>((float) e.Object1[0], 0f));
        }

        private void OnSpeedChanged(object sender, EventArgsGeneric<object[]> e)
        {
            SpeedChanged.SafeRaise(this, new EventArgsGeneric<float>((float) e.Object1[0]));
        }

        public event EventHandler<EventArgsGeneric<float>> SpeedChanged;

        public event EventHandler<EventArgsGeneric<float, float>> Turn;

        public event EventHandler<EventArgsGeneric<bool>> Activate;
    }
}
