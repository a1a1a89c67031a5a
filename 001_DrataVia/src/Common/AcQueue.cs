/*
 * Holds a first-in, first-out list of parameterless actions that run one per NextAction call. Each
 * action is removed before it runs, so it can queue more actions or call NextAction without
 * running twice.
 */
using System;
using System.Collections.Generic;

namespace Common {
    public class AcQueue : IAcQueue {
        private List<Action> _actionsQueue = new List<Action>();

        public void AddAction(Action action) {
            _actionsQueue.Add(action);
        }

        public void ClearActions() {
            _actionsQueue.Clear();
        }

        public void NextAction() {
            if (_actionsQueue.Count > 0) {
                var action = _actionsQueue[0];
                _actionsQueue.RemoveAt(0);
                action();
            }
        }

        public bool IsEmptyActions() {
            return _actionsQueue.Count == 0;
        }
    }
}
