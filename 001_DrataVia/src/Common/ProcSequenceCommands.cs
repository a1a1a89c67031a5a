namespace Common {
    public class ProcSequenceCommands : ProcCommands {
        /// <summary>
        /// Runs the commands one after another: each starts when the one before raises DoneComand.
        /// </summary>
        protected override void ExecuteCommands() {
            var cmd = Dequeue();
            if (cmd == null) {
                OnAllCommandsDone();
                return;
            }
            cmd.DoneComand += OnCommandDone;
            cmd.DoCommand();
        }

        private void OnCommandDone(object sender, System.EventArgs e) {
            ((ICommand)sender).DoneComand -= OnCommandDone;
            ExecuteCommands();
        }
    }
}
