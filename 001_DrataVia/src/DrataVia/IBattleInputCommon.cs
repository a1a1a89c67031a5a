/*
 * Same speed, turn and activate events as IBattleInput, plus TypeControl input modes:
 * InputModeChanged carries two TypeControl values and CurrentInput is settable. InitInput takes an
 * IControlRotate and a MoveHelper.
 */
using System;

namespace DrataVia {
    public interface IBattleInputCommon {
        event EventHandler<EventArgsGeneric<float>> SpeedChanged;
        event EventHandler<EventArgsGeneric<float, float>> Turn;
        event EventHandler<EventArgsGeneric<bool>> Activate;
        event EventHandler<EventArgsGeneric<TypeControl, TypeControl>> InputModeChanged;

        TypeControl CurrentInput { get; set; }
        float SpeedValue { get; }

        void InitInput(IControlRotate draggHandler, MoveHelper moveHelper);
        void Reset();
    }
}
