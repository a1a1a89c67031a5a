/*
 * Base for command processors: commands are queued in arrival order, and a subclass decides how to
 * run them by overriding ExecuteCommands, which StartExecute calls. The base ExecuteCommands does
 * nothing.
 */
using System;
using System.Collections.Generic;

namespace Common {
    public abstract class ProcCommands : IProcCommands {
        public event EventHandler AllCommandsDone;
        private Queue<ICommand> _queue = new Queue<ICommand>();
        public int Count { get { return _queue.Count; } }

        public void AddCommand(ICommand cmd) {
            // Null commands are dropped, so a null from Dequeue can only mean the queue is empty.
            if (cmd != null) {
                _queue.Enqueue(cmd);
            }
        }

        public virtual void Clear() {
            _queue.Clear();
        }

        protected ICommand Dequeue() {
            return _queue.Count > 0 ? _queue.Dequeue() : null;
        }

        protected virtual void OnAllCommandsDone() {
            if (AllCommandsDone != null)
                AllCommandsDone(this, new EventArgs());
        }

        protected virtual void ExecuteCommands() {

        }

        public virtual void StartExecute() {
            ExecuteCommands();
        }
    }
}
