/*
 * Battle input contract: speed changes carry one float, turns two floats, activation a bool;
 * Initialize receives an IControlRotate.
 */
using System;

namespace DrataVia {
    public interface IBattleInput {
        event EventHandler<EventArgsGeneric<float>> SpeedChanged;
        event EventHandler<EventArgsGeneric<float, float>> Turn;
        event EventHandler<EventArgsGeneric<bool>> Activate;

        void Initialize(IControlRotate controlRotate);
        void Clear();
    }
}
