/*
 * Base for queued commands: a subclass does its work in DoCommand and reports completion by
 * raising DoneComand, either directly or through Release.
 */
using System;

namespace Common {
    public abstract class Command : ICommand {
        public event EventHandler DoneComand;
        public string CommandKey { get { return GetType().Name; } set { } }

        public abstract void DoCommand();

        protected virtual void OnDoneCommand() {
            EventHandlerExtensions.SafeRaise(DoneComand, this, EventArgs.Empty);
        }

        public virtual void Release() {
            OnDoneCommand();
        }
    }

    public class CommandCallM : Command {
        private Action<Action> action = (Action a) => { };
        public CommandCallM(string keyCommand, Action<Action> ac) {
            CommandKey = keyCommand;
            action = ac;
        }
        public override void DoCommand() {
            // The wrapped action gets a completion callback, and the command is reported done only
            // when the action calls it, so the work may finish later.
            action(() => {
                OnDoneCommand();
            });
        }
    }
}
