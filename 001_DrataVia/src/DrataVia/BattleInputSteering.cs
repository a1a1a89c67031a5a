/*
 * Turns drags on the rotate control into a steering value between -1 and 1 plus the raw horizontal
 * delta, and turns press and release into Activate true and false. Initialize hooks the control's
 * pointer events and the global Speed event; Clear must come after Initialize, since it reads
 * _controlRotate.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DrataVia
{
    public class BattleInputSteering : IBattleInput
    {
        public event EventHandler<EventArgsGeneric<float>> SpeedChanged;
        public event EventHandler<EventArgsGeneric<float, float>> Turn;
        public event EventHandler<EventArgsGeneric<bool>> Activate;

        private Vector2 _startPoint = Vector2.zero;

        private IControlRotate _controlRotate;
        /// <summary>
        /// Reused for every Turn raise, so a handler that keeps a reference to the args sees later
        /// values.
        /// </summary>
        private EventArgsGeneric<float, float> _turn = new EventArgsGeneric<float, float>(0f, 0f);
        private EventArgsGeneric<bool> _speed = new EventArgsGeneric<bool>(false);

        public void Initialize(IControlRotate controlRotate)
        {
            _controlRotate = controlRotate;
            _controlRotate.PointerDown += OnPointerDown;
            _controlRotate.PointerUp += OnPointerUp;
            _controlRotate.PointerDragg += OnPointerDragg;
            _controlRotate.PointerBeginDragg += OnPointerBeginDragg;
            _controlRotate.PointerEndDragg += OnPointerEndDragg;
            App.EventsManager.Subscribe(EventLogic.Speed, OnSpeedChanged);
        }

        public void Clear()
        {
            _controlRotate.PointerDown -= OnPointerDown;
            _controlRotate.PointerUp -= OnPointerUp;
            _controlRotate.PointerDragg -= OnPointerDragg;
            _controlRotate.PointerBeginDragg -= OnPointerBeginDragg;
            _controlRotate.PointerEndDragg -= OnPointerEndDragg;
            App.EventsManager.UnSubscribe(EventLogic.Speed, OnSpeedChanged);
        }

        private void OnPointerDragg(object sender, EventArgsGeneric<PointerEventData> e)
        {
            // Drag events with no movement raise nothing.
            if (e.Object1.delta.SqrMagnitude() != 0)
            {
                // Offset from the drag start divided by the control width: start x 100, pointer x
                // 250 and width 300 give 0.5; anything farther than one width clamps to 1 or -1.
                var value = Mathf.Clamp(((e.Object1.position.x - _startPoint.x) / _controlRotate.Rect.width), -1f, 1f);
                _turn.Initialize(value, e.Object1.delta.x);
                Turn.SafeRaise(this, _turn);
            }
        }

        private void OnPointerBeginDragg(object sender, EventArgsGeneric<PointerEventData> e)
        {
            // Offsets are measured from where the drag began, not from the control's center.
            _startPoint = e.Object1.position;
        }

        private void OnPointerEndDragg(object sender, EventArgsGeneric<PointerEventData> e)
        {
        }

        /// <summary>
        /// Release also sends a zero turn so that steering returns to center.
        /// </summary>
        private void OnPointerUp(object sender, EventArgs e)
        {
            this.Activate.SafeRaise(this, new EventArgsGeneric<bool>(false));
            _turn.Initialize(0f, 0f);
            Turn.SafeRaise(this, _turn);
        }

        private void OnPointerDown(object sender, EventArgs e)
        {
            this.Activate.SafeRaise(this, new EventArgsGeneric<bool>(true));
        }

        private void OnSpeedChanged(object sender, EventArgsGeneric<object[]> e)
        {
            // Speed passes through unchanged, as in the other modes.
            SpeedChanged.SafeRaise(this, new EventArgsGeneric<float>((float) e.Object1[0]));
        }
    }
}
