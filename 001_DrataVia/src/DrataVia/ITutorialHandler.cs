/*
 * Contract for running the tutorial: Start begins at an int step, StepChanged passes the new
 * ITutorialStep and TutorialDone marks the end. It exposes battle settings (map, mode, max
 * players, whether to start a battle), and CanClick gates UI elements by UIEnums and id.
 */
using System;

namespace DrataVia {
    public interface ITutorialHandler {
        event EventHandler TutorialDone;
        event EventHandler<EventArgsGeneric<ITutorialStep>> StepChanged;
        bool IsActive { get; }

        void ResetConnectionErrors();
        MapsBattle MapBattle { get; }
        int Mode { get; }
        int MaxPlayers { get; }
        bool StartBattle { get; }
        void Initialize();
        void Start(int step);
        bool CanClick(UIEnums uIBattle_rotateBtn_tutor, int id);
        void CloseAllTutorial();
        TutorialEnums GetSegmentStartingStep(TutorialEnums step);
        bool Paused { get; set; }
    }
}
