using System;

namespace Common {
    /// <summary>
    /// One step of a ProcCommands run: DoCommand starts it, DoneComand tells that it has ended.
    /// </summary>
    public interface ICommand {
        event EventHandler DoneComand;
        string CommandKey { get; set; }

        void DoCommand();
        void Release();
    }
}
