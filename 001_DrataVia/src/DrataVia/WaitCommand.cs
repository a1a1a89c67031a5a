/*
 * Finishes after a set number of seconds, waiting through Boot.WaitTime.
 */
using Common;

namespace DrataVia
{
    public class WaitCommand : Command
    {
        private float _seconds;

        public WaitCommand(float seconds)
        {
            _seconds = seconds;
        }

        public override void DoCommand()
        {
            // Zero or negative durations complete synchronously instead of scheduling a wait.
            if (_seconds > 0)
            {
                Boot.WaitTime(_seconds, OnDoneCommand);
            }
            else
            {
                OnDoneCommand();
            }
        }
    }
}
