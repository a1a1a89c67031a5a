/*
 * Movement control contract; its SpeedChanged carries a bool, not a float.
 */
using System;
using UnityEngine;

namespace DrataVia {
    public interface IControlMove {
        event EventHandler<EventArgsGeneric<bool>> SpeedChanged;
    }
}
