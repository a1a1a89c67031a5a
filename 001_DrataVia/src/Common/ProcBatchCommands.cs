/*
 * Runs every queued command in one pass, then raises AllCommandsDone without waiting for
 * DoneComand from any of them.
 */
namespace Common {
    public class ProcBatchCommands : ProcCommands {
        protected override void ExecuteCommands() {
            for (ICommand cmd = Dequeue(); cmd != null; cmd = Dequeue())
                cmd.DoCommand();
            OnAllCommandsDone();
        }
    }
}
