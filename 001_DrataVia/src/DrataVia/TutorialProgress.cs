/*
 * Persists tutorial progress, meaning the current step and the list of passed steps, as one JSON
 * string in PlayerPrefs. Setting CurrentStep or marking a step passed rewrites the whole string
 * and flushes PlayerPrefs. The constructor restores both values, and ResetProgress clears them.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;


namespace DrataVia
{
    public class TutorialProgress : ITutorialProgress
    {
        private const string KEY_TUTORIAL_PROGRESS = "TUTORIAL_PROGRESS";

        public event EventHandler ProgressChanged;

        private TutorialEnums _currentStep;
        public TutorialEnums CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                Save();
            }
        }

        private List<int> _passedSteps = new List<int>();

        public TutorialProgress()
        {
            var progressStr = PlayerPrefs.GetString(KEY_TUTORIAL_PROGRESS, string.Empty);
            // With nothing stored, the property setter is used, so an Undefined entry is written
            // at once. Otherwise the fields are filled directly without saving, and a missing key
            // leaves its default.
            if (string.IsNullOrEmpty(progressStr))
            {
                CurrentStep = TutorialEnums.Undefined;
            }
            else
            {
                var progress = FromJson(progressStr);
                if (progress.ContainsKey("current"))
                {
                    // Parsed numbers are converted with Convert.ToInt32 rather than cast to int.
                    var current = Convert.ToInt32(progress["current"]);

                    _currentStep = (TutorialEnums)current;
                }
                if (progress.ContainsKey("passed"))
                {
                    _passedSteps.Clear();
                    var passed = (List<object>)progress["passed"];
                    foreach (var element in passed)
                    {
                        _passedSteps.Add(Convert.ToInt32(element));
                    }
                }
            }
        }


        public void UpdateProgress(string data)
        {
        }

        public void SetStepPassed(TutorialEnums step)
        {
            // Duplicates are not checked, so a step can be listed more than once; IsStepPasssed is
            // unaffected.
            _passedSteps.Add((int)step);
            Save();
            ProgressChanged.SafeRaise(this, EventArgs.Empty);
        }

        public void ResetProgress()
        {
            // Also resets TutorialSavedStep to the default of 1 that TryRevertStep uses. Unlike
            // the setters, this neither calls PlayerPrefs.Save nor raises ProgressChanged.
            PlayerPrefs.SetString(KEY_TUTORIAL_PROGRESS, string.Empty);
            PlayerPrefs.SetInt("TutorialSavedStep", 1);
            _currentStep = TutorialEnums.Undefined;
            _passedSteps.Clear();
        }

        public bool IsStepPasssed(TutorialEnums step)
        {
            return _passedSteps.Contains((int)step);
        }

        private void Save()
        {
            var progress = ToJson();
            PlayerPrefs.SetString(KEY_TUTORIAL_PROGRESS, progress);
            PlayerPrefs.Save();
        }


        private string ToJson()
        {
            var progress = new Dictionary<string, object>
            {
                { "current", (int)this.CurrentStep },
                { "passed", _passedSteps.ToArray() }
            };

            return Json.Serialize(progress);
        }

        private Dictionary<string, object> FromJson(string json)
        {
            return Json.Deserialize(json) as Dictionary<string, object>;
        }
    }
}
