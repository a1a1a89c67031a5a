/*
 * Timer contract with Initialize, Start and Stop, raising SecondTick and CheckMaintance.
 */
using System;

namespace DrataVia {
    public interface ITickable {
        event EventHandler SecondTick;
        event EventHandler CheckMaintance;
        void Initialize();
        void Start();
        void Stop();
    }
}
