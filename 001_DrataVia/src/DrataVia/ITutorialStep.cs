/*
 * Contract for one tutorial step: Initialize takes TutorialStepData and the step raises StepDone
 * when finished. It names its successor through NextStep and reports whether it ends a segment,
 * can be skipped or reverted, and which battle to launch; CanClick and CanBeActive gate UI input
 * and UI states.
 */
using System;
using System.Collections.Generic;

namespace DrataVia {
    public interface ITutorialStep {
        Dictionary<string, object> AdditionalData { get; set; }
        bool CanBeSkipped { get; }
        bool IsActiveButton { get; }
        int NextStep { get; }
        bool IsFinishSegment { get; }
        TutorialEnums TypeStep { get; }
        MapsBattle MapBattle { get; }
        int BattleMode { get; }
        int MaxPlayers { get; }
        bool StartBattle { get; }

        event EventHandler StepDone;

        void Initialize(TutorialStepData data);
        void Start();
        void OnStart();
        void Skip();
        void Done();
        bool CanClick(UIEnums e, int id);
        void Release();
        void AbortWait();
        void HandleDisconnect();
        bool CanBeActive(UIRoot.UIState object1);
        bool CanBeReverted();
    }
}
