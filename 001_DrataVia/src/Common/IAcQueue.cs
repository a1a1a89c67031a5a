/*
 * A queue of Action callbacks: added, cleared, advanced, checked for emptiness.
 */
using System;

namespace Common {
    public interface IAcQueue {
        void AddAction(Action action);
        void ClearActions();
        void NextAction();
        bool IsEmptyActions();
    }
}
