/*
 * Serializable group of tutorial steps with two flags that TutorialHandler reads on connection
 * trouble: restart from the segment's start, or skip the whole segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DrataVia;

namespace DrataVia
{
    [Serializable]
    public class TutorialSegment
    {

        public string description;
        [Header("сброс прогресса в случае дисконнекта")]
        public bool _resetIfDisconnect;
        [Header("пропуск сегмента при плохом коннекте к фотону")]
        public bool skipIfBadConnection;
        [HideInInspector]
        public TutorialEnums _startStep;

        public void Initialize()
        {
            // Requires at least one step in _steps.
            _startStep = _steps[0]._typeStep;            
        }

        public List<TutorialStepData> _steps = new List<TutorialStepData>();
    }
}
