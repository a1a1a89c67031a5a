/*
 * Match contract exposing the BattleResult and whether a game is running, with lifecycle events;
 * ApplyReward treats commercial as false when it is omitted.
 */
using System;

namespace DrataVia {
    public interface IMatch {
        BattleResult Result { get; }
        bool InGame { get; }

        event EventHandler StartMatch;
        event EventHandler FinishMatch;
        event EventHandler SelfPlayerDeath;
        event EventHandler SelfPlayerVictory;
        event EventHandler SelfPlayerDefeat;
        event EventHandler BattleStarted;

        void ApplyReward(bool commercial = false);
    }
}
