/*
 * Collects ICommand objects, runs them, and raises AllCommandsDone when done.
 */
using System;

namespace Common {
    public interface IProcCommands {
        event EventHandler AllCommandsDone;
        int Count { get; }

        void AddCommand(ICommand cmd);
        void Clear();
        void StartExecute();
    }
}
