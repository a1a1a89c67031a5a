/*
 * Tutorial progress contract: CurrentStep is settable, passed steps can be marked and queried,
 * UpdateProgress takes a string, and ProgressChanged signals changes.
 */
using System;

namespace DrataVia {
    public interface ITutorialProgress {
        event EventHandler ProgressChanged;
        TutorialEnums CurrentStep { get; set; }
        void UpdateProgress(string data);
        void ResetProgress();
        void SetStepPassed(TutorialEnums step);
        bool IsStepPasssed(TutorialEnums step);
    }
}
