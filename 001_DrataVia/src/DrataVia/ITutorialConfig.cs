/*
 * Tutorial config lookups: step data and segment by int step, next segment by TutorialEnums.
 */
namespace DrataVia {
    public interface ITutorialConfig {
        TutorialStepData GetDataByStep(int step);
        TutorialSegment GetSegmentByStep(int step);
        TutorialSegment GetNextSegmentByStep(TutorialEnums step);
    }
}
