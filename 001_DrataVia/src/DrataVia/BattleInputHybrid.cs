/*
 * Same relay as the classic input: Initialize subscribes to the global Speed and Steer events,
 * Clear unsubscribes, and each received value is re-raised as a typed event. Enable and Disable do
 * nothing.
 */
using System;
using UnityEngine;

namespace DrataVia
{
    public class BattleInputHybrid : IBattleInput
    {
        public event EventHandler<EventArgsGeneric<float>> SpeedChanged;
        public event EventHandler<EventArgsGeneric<float, float>> Turn;
        public event EventHandler<EventArgsGeneric<bool>> Activate;

        private EventArgsGeneric<float> _turn = new EventArgsGeneric<float>(0f);
        private EventArgsGeneric<bool> _speed = new EventArgsGeneric<bool>(false);

        public void Enable()
        {
        }

        public void Disable()
        {
        }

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

        private void OnSpeedChanged(object sender, EventArgsGeneric<object[]> e)
        {
            // Expects an object[] whose first element is a boxed float delta, as MoveHelper raises
            // it.
            this.SpeedChanged.SafeRaise(this, new EventArgsGeneric<float>((float) e.Object1[0]));
        }

        private void OnTurnChanged(object sender, EventArgsGeneric<object[]> e)
        {
            // Only the first steer value is passed on; the second turn value is always 0, so
            // SteeringHelper does not rotate in this mode.
            this.Turn.SafeRaise(this, new EventArgsGeneric<float, float>((float) e.Object1[0], 0f));
        }
    }
}
