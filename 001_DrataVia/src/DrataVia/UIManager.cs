/*
 * Registry that wires Unity buttons and toggles to handlers under a key made of a UI atom and an
 * integer id. Each Bind adds one listener that runs the handler only if the click-interval gate,
 * the optional predicate and every BeforeClick subscriber agree, and it records the click time.
 * Screens can UnBind by key, look up a control's RectTransform, or fire a control from code with
 * TestClick. A key can be bound only once; binding it again logs an error or throws, depending on
 * the overload.
 */
using System;
using System.Collections.Generic;

namespace DrataVia
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Per-key record of the bound control and whether the click-interval gate applies to it.
    /// </summary>
    public class BindData<LogicAtom> where LogicAtom : struct
    {
        public LogicAtom atom;
        public Selectable selectableObject;
        public bool waitHandle;
    }

    public class UIManager : IUIManager<UIEnums>
    {
        /// <summary>
        /// Starts with a subscriber that returns true; any added subscriber can veto a click by
        /// returning false, as checked in AllowClick.
        /// </summary>
        public event Func<ComplexKey<UIEnums, int>, bool> BeforeClick = ( ComplexKey<UIEnums, int> a ) => true;

        /// <summary>
        /// Minimum seconds between gated clicks. At 0, a second click in the same frame (same
        /// Time.time) is refused, but later clicks pass.
        /// </summary>
        private const float MIN_TIME = 0f;
        
        /// <summary>
        /// The ComplexKey comparer makes equal atom and id pairs match as the same key.
        /// </summary>
        private Dictionary<ComplexKey<UIEnums, int>, BindData<UIEnums>> _buttons
            = new Dictionary<ComplexKey<UIEnums, int>, BindData<UIEnums>>(new ComplexKeyComparer<UIEnums, int>());
        private float _lastTimeClick;

        public void Bind(Button button, UIEnums atom, UnityAction action, int id = 0, Func<bool> predicate = null, bool waitHandle = true)
        {
            var key = new ComplexKey<UIEnums, int>(atom, id);

            // A duplicate key only logs an error here and keeps the first binding; the other two
            // overloads throw.
            if (!_buttons.ContainsKey(key))
            {
                predicate = predicate ?? (() => true);
                // Null handlers become no-ops, so the listener can call them without checks.
                action = action ?? (() => { });

                var data = new BindData<UIEnums>
                {
                    selectableObject = button,
                    atom = atom,
                    waitHandle = waitHandle,
                };

                // The conditions short-circuit in order, so BeforeClick subscribers are not asked
                // when the gate or the predicate already refuses.
                button.onClick.AddListener(() =>
                {
                    if (CanClick(data) &&
                       predicate() &&
                       AllowClick(key))
                    {
                        // The time is recorded before the handler runs, so a gated click that the
                        // handler itself triggers in the same frame is refused.
                        _lastTimeClick = Time.time;
                        action.Invoke();
                    }

                });

                _buttons.Add(key, data);
            }
            else
            {
                Debug.LogError($"_buttons already contains element with atom == {atom}, id = {id} ");
            }
        }

        public void Bind(Button button, UIEnums atom, Action<ComplexKey<UIEnums, int>> action, int id = 0, Func<bool> predicate = null, bool waitHandle = true)
        {
            var key = new ComplexKey<UIEnums, int>(atom, id);

            if (!_buttons.ContainsKey(key))
            {
                predicate = predicate ?? (() => true);
                action = action ?? ((a) => { });

                var data = new BindData<UIEnums>
                {
                    selectableObject = button,
                    atom = atom,
                    waitHandle = waitHandle,
                };

                button.onClick.AddListener(() =>
                {
                    if (CanClick(data) &&
                       predicate() &&
                       AllowClick(key))
                    {
                        _lastTimeClick = Time.time;
                        // This overload passes the key, so one handler can tell its controls apart
                        // by key.val.
                        action.Invoke(key);
                    }

                });

                _buttons.Add(key, data);
            }
            else
            {
                throw new Exception($"Error _buttons contains atom = {atom}, id = {id}");
            }
        }

        public void Bind(Toggle toggle, UIEnums atom, Action<ComplexKey<UIEnums, int>> action, int id = 0, Func<bool> predicate = null, bool waitHandle = true)
        {
            var key = new ComplexKey<UIEnums, int>(atom, id);

            if (!_buttons.ContainsKey(key))
            {
                predicate = predicate ?? (() => true);
                action = action ?? ((a) => { });

                var data = new BindData<UIEnums>
                {
                    selectableObject = toggle,
                    atom = atom,
                    waitHandle = waitHandle,
                };

                toggle.onValueChanged.AddListener((bool selected) =>
                {
                    // Only switching a toggle on counts; turning it off never calls the handler.
                    if (selected &&
                        CanClick(data) &&
                        predicate() &&
                        AllowClick(key))
                    {
                        _lastTimeClick = Time.time;
                        action.Invoke(key);
                    }
                });

                _buttons.Add(key, data);
            }
            else
            {
                throw new Exception($"_buttons already contains element with atom == {atom}, id = {id} ");
            }
        }

        private bool CanClick(BindData<UIEnums> data)
        {
            if (!data.waitHandle)
                return true;

            // Example: last click at 10.0 s and now 10.0 s gives 0, which is refused; at 10.02 s
            // the click passes.
            return (Time.time - _lastTimeClick) > MIN_TIME;
        }

        private bool AllowClick(ComplexKey<UIEnums, int> key)
        {
            var handler = BeforeClick;
            if (handler == null)
                return true;

            // Calls the subscribers one by one and stops at the first false, because invoking the
            // delegate directly would return only the last result.
            foreach (Func<ComplexKey<UIEnums, int>, bool> subscriber in handler.GetInvocationList())
            {
                if (!subscriber(key))
                    return false;
            }

            return true;
        }

        public void UnBind(UIEnums atom, int id = 0)
        {
            var key = new ComplexKey<UIEnums, int>(atom, id);

            // Unknown keys are ignored, so repeated UnBind calls do nothing.
            if (_buttons.ContainsKey(key))
            {
                // RemoveAllListeners also removes any listeners added to the same control outside
                // this manager.
                if (_buttons[key].selectableObject is Button)
                {
                    ((Button) _buttons[key].selectableObject).onClick.RemoveAllListeners();
                }
                else
                if (_buttons[key].selectableObject is Toggle)
                {
                    ((Toggle)_buttons[key].selectableObject).onValueChanged.RemoveAllListeners();
                }
                else
                {
                    throw new InvalidOperationException($"Unknown type of Selectable by key = {atom},{id}");
                }

                _buttons.Remove(key);
            }
        }

        public RectTransform GetButtonTransform(UIEnums atom, int id = 0)
        {
            var key = new ComplexKey<UIEnums, int>(atom, id);

            if (_buttons.ContainsKey(key))
            {
                return (RectTransform)_buttons[key].selectableObject.transform;
            }
            else
            {
                throw new Exception("Error not found " + atom);
            }
        }

        public void TestClick( UIEnums atom, int id = 0 )
        {
            var key = new ComplexKey<UIEnums, int>(atom, id);

            if (_buttons.ContainsKey(key))
            {
                // Goes through the same listeners as a real click, so the gate, predicate and
                // BeforeClick checks still apply.
                if (_buttons[key].selectableObject is Button)
                {
                    ((Button)_buttons[key].selectableObject).onClick.Invoke();
                }
                else
                if (_buttons[key].selectableObject is Toggle)
                {
                    ((Toggle)_buttons[key].selectableObject).onValueChanged.Invoke(true);
                }
            }
            else
            {
                throw new Exception($"Error: atom not found {atom} , id = {id}");
            }
        }
    }
}
