/*
 * Back-action contract with a Back event carrying FlagEventArgs and a NotHandled event.
 */
using System;

namespace DrataVia {
    public interface IBackEvent {
        event EventHandler<FlagEventArgs> Back;
        event EventHandler NotHandled;

        void Initialize();
    }
}
