/*
 * Serialized list of tutorial segments and their steps, plus lookup tables built from it on first
 * use. A lookup on empty tables calls Initialize, which maps each step type to its step data and
 * to the segment that contains it. Int lookups cast the value to TutorialEnums.
 * GetNextSegmentByStep uses the list order to find the segment after a step's own segment.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrataVia
{
    public class TutorialConfig : ScriptableObject, ITutorialConfig
    {
        [SerializeField]
        private List<TutorialSegment> _segments = new List<TutorialSegment>();


        private Dictionary<TutorialEnums, TutorialStepData> _steps = new Dictionary<TutorialEnums, TutorialStepData>();

        private Dictionary<TutorialEnums, TutorialSegment> _segmentsData = new Dictionary<TutorialEnums, TutorialSegment>();


        public TutorialStepData GetDataByStep(int step)
        {
            // Lazy build; if no segment has steps, the tables stay empty and every call rebuilds
            // them.
            if (_steps.Count == 0)
                Initialize();

            if (_steps.ContainsKey((TutorialEnums)step))
                return _steps[(TutorialEnums)step];
            
            return null;
        }

        public TutorialSegment GetSegmentByStep(int step)
        {
            if (_segmentsData.Count == 0)
                Initialize();
            if (_segmentsData.ContainsKey((TutorialEnums)step))
                return _segmentsData[(TutorialEnums)step];

            return null;
        }
        public TutorialSegment GetNextSegmentByStep(TutorialEnums step) 
        {
            if (_segmentsData.Count == 0)
                Initialize();

            TutorialSegment curSegment = null;
            if (_segmentsData.TryGetValue(step, out curSegment))
            {
                // Position of the step's segment in the serialized list; the last segment has no
                // successor, so null is returned.
                var curIndex = _segments.FindIndex(segment => segment == curSegment);
                if (curIndex < _segments.Count - 1)
                    return _segments[curIndex + 1];
                else
                    return null;
            }
            else
                return null;
        }

        private void Initialize()
        {
            _segmentsData.Clear();
            _steps.Clear();

            foreach (var segment in _segments)
            {
                // Runs before the segment's steps are read.
                segment.Initialize();
                foreach (var step in segment._steps)
                {
                    try
                    {
                        // A step type listed twice logs an error tagged ONE or TWO and keeps the
                        // first entry; the build then moves on to the next step.
                        _steps.Add(step._typeStep, step);
                    }

                    catch (System.ArgumentException e)
                    {
                        Debug.LogError(e + " " + "ONE" + " " + step._typeStep);
                    }
                    try
                    {
                        _segmentsData.Add(step._typeStep, segment);
                    }
                    catch (System.ArgumentException e)
                    {
                        Debug.LogError(e + "  " + "TWO" + " " + step._typeStep);
                    }
                }
            }
        }
    }
}
