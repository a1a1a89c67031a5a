/*
 * Picks one of three input strategies by the saved control preference, relays their activate and
 * turn events, and turns their speed deltas into a running speed. InitInput first clears the
 * previous strategy, then initializes and hooks up the new one and syncs the slider to the current
 * speed; Reset only zeroes the speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrataVia
{
    public class BattleInputCommon : IBattleInputCommon
    {
        public event EventHandler<EventArgsGeneric<float>> SpeedChanged;
        public event EventHandler<EventArgsGeneric<float, float>> Turn;
        public event EventHandler<EventArgsGeneric<bool>> Activate;
        public event EventHandler<EventArgsGeneric<TypeControl, TypeControl>> InputModeChanged;
        public MoveHelper _moveHelper;

        /// <summary>
        /// Running total of all speed deltas, kept between 0 and 3; InitInput keeps it, and only
        /// Reset zeroes it.
        /// </summary>
        private float _currentSpeedValue;

        public float SpeedValue => _currentSpeedValue;

        private IBattleInput _currentInput = null;

        public TypeControl CurrentInput
        {
            // Read from PlayerPrefs on every access; Hybrid is used when nothing is saved yet.
            get { return (TypeControl) PlayerPrefs.GetInt("BATTLE_CONTROL", (int) TypeControl.Hybrid); }
            set
            {
                // Captured before SetInt so the event can report the previous mode; the setter
                // does not rewire _currentInput, so InitInput must run again for a new mode to
                // take effect.
                var oldValue = this.CurrentInput;
                var newValue = value;

                PlayerPrefs.SetInt("BATTLE_CONTROL", (int)value);
                PlayerPrefs.Save();

                InputModeChanged.SafeRaise(this, new EventArgsGeneric<TypeControl, TypeControl>(oldValue, newValue));
            }
        }

        /// <summary>
        /// One instance per mode, reused by every InitInput call, so each strategy must work again
        /// after Clear and a fresh Initialize.
        /// </summary>
        private Dictionary<TypeControl, IBattleInput> _inputs = new Dictionary<TypeControl, IBattleInput>()
        {
            {TypeControl.Classic, new BattleInputClassic()},
            {TypeControl.Hybrid, new BattleInputHybrid()},
            {TypeControl.Steering, new BattleInputSteering()}
        };

        private readonly IEventsManager<EventLogic> _eventsManager;

        public BattleInputCommon(IEventsManager<EventLogic> eventsManager)
        {
            _eventsManager = eventsManager;
        }

        public void InitInput(IControlRotate controlRotate, MoveHelper moveHelper)
        {
            _moveHelper = moveHelper;
           
            Clear();

            if (_inputs.ContainsKey(CurrentInput))
            {
               

                _currentInput = _inputs[CurrentInput];
                _currentInput.Initialize(controlRotate);
                _currentInput.Activate += OnActivate;
                _currentInput.Turn += OnTurn;
                _currentInput.SpeedChanged += OnSpeedChange;
                
                if (_moveHelper != null)
                {
                    _moveHelper.InitializeSpeed(_currentSpeedValue);
                }
            }
            else
            {
                Debug.LogError($"Unknown input type {this.CurrentInput}");
            }
        }

        public void Reset()
        {
            _currentSpeedValue = 0f;
        }

        private void OnActivate(object sender, EventArgsGeneric<bool> e)
        {
            Activate.SafeRaise(sender, e);
        }

        private void OnTurn(object sender, EventArgsGeneric<float, float> e)
        {
            // Turns pass on only while the tutorial allows clicks on the rotate button with id 0.
            if(App.TutorialHandler.CanClick(UIEnums.UIBattle_rotateBtn_tutor, 0))
                Turn.SafeRaise(sender, e);
        }

        private void OnSpeedChange(object sender, EventArgsGeneric<float> e)
        {
            // Example: speed 2.5 and delta +1 gives 3; speed 1 and delta -4 gives 0.
            _currentSpeedValue = Mathf.Clamp(_currentSpeedValue + e.Object1, 0f, 3f);
                
            // The same args object is rewritten with the total, so subscribers receive the
            // absolute speed, not the delta.
            e.Initialize(_currentSpeedValue);
            SpeedChanged.SafeRaise(sender, e);
        }

        private void Clear()
        {   
            if (_currentInput != null)
            {
                _currentInput.Clear();
                _currentInput.Activate -= OnActivate;
                _currentInput.Turn -= OnTurn;
                _currentInput.SpeedChanged -= OnSpeedChange;
            }
        }
    }
    
   
}
