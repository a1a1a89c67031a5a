/*
 * Runs the tutorial as a chain of steps. Start looks up a step's data in a config loaded from
 * Resources, builds the step through a factory, hooks its StepDone event, and initializes and
 * starts it. Each finished step's NextStep goes back into Start until an index with no config data
 * closes the tutorial. Initialize connects a UI click gate (CanClick), the skip and next events
 * and Photon network events. A Photon connection failure hides the tutorial, counts the error and
 * asks the player whether to revert the current step or skip it, or its whole segment. Progress is
 * mirrored into App.TutorialProgress as steps start, segments end and the tutorial closes.
 */
using System;
using Photon;
using UnityEngine;
using UnityEngine.Events;

namespace DrataVia
{
    public class TutorialHandler : ITutorialHandler
    {
        #region SEvents
        public event EventHandler TutorialDone;
        public event EventHandler<EventArgsGeneric<ITutorialStep>> StepChanged;
        #endregion


        #region Photon connection failure handling
        /// <summary>
        /// Counts Photon connection failures since the last reset. It is cleared on reaching the
        /// master server and after a skip. CheckStartBattle only uses it to choose which analytics
        /// event goes with a battle restart.
        /// </summary>
        private int photonConnectionErrors = 0;

        public void ResetConnectionErrors()
        {
            photonConnectionErrors = 0;
        }
        #endregion


        public bool IsActive { get; private set; }
        public bool Paused { get; set; }

        public MapsBattle MapBattle
        {
            get
            {
                if (_currentStep != null)
                {
                    Debug.LogError($"{_currentStep} {_currentStep.MapBattle}");
                    return _currentStep.MapBattle;
                }
                // With no current step this returns MapsBattle.Count instead of a map from step
                // data.
                return MapsBattle.Count;
            }
        }
        /// <summary>
        /// Reads the current step without a null check, so it may only be used while a step exists.
        /// </summary>
        public int Mode => _currentStep.BattleMode;
        public int MaxPlayers
        {
            get
            {
                // Outside the tutorial the player limit falls back to 2.
                return IsActive ? _currentStep.MaxPlayers : 2;
            }
        }
        public bool StartBattle => _currentStep != null && _currentStep.StartBattle;

        private int _currentStepIndex;
        private ITutorialStep _currentStep;

        private readonly ITutorialConfig _config;
        private TutorialStepFactory _factory = new TutorialStepFactory();

        public TutorialHandler()
        {
            Debug.Log("TutorialHandler Constructor: Loading config resource");
            _config = Resources.Load<TutorialConfig>("tutorial_config");
        }

        public override string ToString()
        {
            if (_currentStep != null)
            {
                return "Active tutor step=" + _currentStep.TypeStep;
            }
            return base.ToString();
        }

        /// <summary>
        /// Must run once before the tutorial starts. It wires the UI click gate, the skip and next
        /// events and four Photon events, and nothing here removes them, so a second call attaches
        /// every handler again.
        /// </summary>
        public void Initialize()
        {
            Debug.Log("TutorialHandler Initialize...");
            App.UIManager.BeforeClick += OnBeforeClick;

            App.EventsManager.Subscribe(EventLogic.TutorialSkip, OnSkipStep);
            App.EventsManager.Subscribe(EventLogic.TutorialNext, OnNextStep);
            App.Net.DisconnectedFromPhoton += OnDisconnectedFromPhoton;
            App.Net.FailedToConnectToPhoton += OnFailedToConnectToPhoton;
            App.Net.ConnectionFail += OnPhotonConnectionFailed;
            App.Net.ConnectToMaster += OnPhotonConnectToMaster;
        }
        void OnPhotonConnectToMaster(object sender, EventArgs e)
        {
            Debug.LogFormat("<b><color=green>TutorialHandler: Succesfully connected to master!</color></b> Resetting connection errors num.");
            ResetConnectionErrors();
        }

        /// <summary>
        /// Step indexes and TutorialEnums values are used interchangeably here; TryRevertStep
        /// passes a step type as the index. The current step is cleared first, so lookups and a
        /// possible CloseAllTutorial never see the previous step.
        /// </summary>
        public void Start(int stepIndex)
        {
            Debug.Log($"TutorialHandler: Starting step = {stepIndex}, photonConnectionErrors = {photonConnectionErrors}");

            _currentStep = null;
            var data = _config.GetDataByStep(stepIndex);

            // A debug-flagged step is never built: control jumps straight to its configured next
            // step, recursively through any chain of such steps.
            if (data != null && data._debugSkipStep)
            {
                Debug.Log($"<b>DEBUG</b> Skip to next step = {data._nextStep}");
                Start((int)data._nextStep);
                return;
            }

            if (data != null)
            {
                Debug.Log("<b>STARTING STEP</b>  = " + data._typeStep);

                App.TutorialProgress.CurrentStep = data._typeStep;


                IsActive = true;
                // StepDone is hooked before Initialize so a step that completes during Initialize
                // still reaches OnStepDone.
                _currentStep = _factory.Create(data._typeStep);
    Debug.LogError($"{_currentStep} CUR STEP");
                var createdStep = _currentStep;
                if (_currentStep != null)
                    _currentStep.StepDone += OnStepDone;
                _currentStep?.Initialize(data);
                // If Initialize already completed the step, OnStepDone has re-entered Start and
                // replaced _currentStep. Returning here keeps this outer call from raising
                // StepChanged for, or starting, the stale step.
                if (_currentStep != createdStep)
                {
                    return;
                }
                _currentStepIndex = stepIndex;

                StepChanged.SafeRaise(this, new EventArgsGeneric<ITutorialStep>(_currentStep));
                _currentStep?.Start();
            }
            else
            {
                // A step index with no config data ends the tutorial, which is how the last
                // NextStep ends the chain.
                CloseAllTutorial();
            }
        }

        public bool CanClick(UIEnums e, int id)
        {
            // With no current step every click is allowed; otherwise the step decides.
            return _currentStep == null || _currentStep.CanClick(e, id);
        }

        #region Photon error handling
        private void OnDisconnectedFromPhoton(object sender, EventArgs e)
        {
            Debug.LogFormat("<b>TutorialHandler OnDisconnectedFromPhoton</b>");
            _currentStep?.HandleDisconnect();
        }

        /// <summary>
        /// Both connection-failure handlers behave the same way: they hide the tutorial, count the
        /// error and show a question. One answer reverts the current step, the other tries to skip
        /// it.
        /// </summary>
        private void OnFailedToConnectToPhoton(object sender, EventArgsGeneric<DisconnectCause> cause)
        {
            Debug.LogWarningFormat($"<color=red>TutorialHandler OnFailedToConnectToPhoton:</color> sender = {sender}, cause = {cause.Object1}");
            Debug.Log("Hiding tutorial");
            App.UI.TutorialWindow.Hide();
            photonConnectionErrors++;
            App.UI.DialogWindow.ShowQuestion(Boot.Localization.Get("reconnect_popup_text"), () => { TryRevertStep(); }, () => { TrySkip(); });
        }

        private void OnPhotonConnectionFailed(object sender, EventArgsGeneric<DisconnectCause> cause)
        {
            Debug.LogWarningFormat($"<color=red>TutorialHandler OnPhotonConnectionFailed:</color> sender = {sender}, cause = {cause.Object1}");
            photonConnectionErrors++;
            Debug.Log("Hiding tutorial");
            App.UI.TutorialWindow.Hide();
            App.UI.DialogWindow.ShowQuestion(Boot.Localization.Get("reconnect_popup_text"), () => { TryRevertStep(); }, () => { TrySkip(); });
        }

        /// <summary>
        /// Jumps to the first step of the segment that follows the current step's segment. The old
        /// step's waits are stopped, and it is released and cleared before Start, so none of its
        /// coroutines can complete it later.
        /// </summary>
        private void SkipSegment()
        {
            if (_currentStep != null)
            {
                var seg = _config.GetNextSegmentByStep(_currentStep.TypeStep);
                if (seg != null)
                {
                    Debug.Log("TutorialHandler SkipSegment: Next segment = " + seg?.description);
                    _currentStep.AbortWait();
                    _currentStep.Release();
                    _currentStep = null;
                    App.UI.TutorialWindow.HideArrow();
                    App.UI.TutorialWindow.Hide();
                    Start((int)seg._startStep);
                }
                else
                {
                    Debug.LogError("TutorialHandler SkipSegment: No next segment!");
                    Start(41);
                }
            }
        }

        /// <summary>
        /// A segment flagged skipIfBadConnection is dropped as a whole. Otherwise a skippable step
        /// is skipped alone, which runs Done and advances through OnStepDone. If neither holds,
        /// nothing happens. In both branches analytics come first because they read _currentStep,
        /// which SkipSegment clears, and the error count is reset afterwards.
        /// </summary>
        private void TrySkip()
        {
            if (_currentStep == null)
            {
                return;
            }

            var tutorialSegment = _config.GetSegmentByStep((int)_currentStep.TypeStep);

            Debug.Log($"TutorialHandler TrySkip: tutorialSegment = {tutorialSegment}");
            if (tutorialSegment.skipIfBadConnection)
            {
                Debug.LogFormat($"<b><color=red>TutorialHandler TrySkip: photonConnectionErrors = {photonConnectionErrors}, aborting and skipping the whole section!</color></b>");
                AnalyticsData.SkippedTutorialStep(_currentStep.TypeStep,
                  _config.GetDataByStep((int)_currentStep.TypeStep)._descripton,
                  _config.GetSegmentByStep((int)_currentStep.TypeStep).description);

                App.Analytics?.DebugEvent("Tutorial_SKIP__BAD_PHOTON_CONNECTION");
                App.Analytics?.ForceSend();
                SkipSegment();
                ResetConnectionErrors();
            }
            else if (_currentStep.CanBeSkipped)
            {
                Debug.LogFormat("<b><color=red>TutorialHandler TrySkip: photonConnectionErrors = " + photonConnectionErrors + ", skipping step " + _currentStep.TypeStep + "!</color></b>");
                AnalyticsData.SkippedTutorialStep(_currentStep.TypeStep,
                    _config.GetDataByStep((int)_currentStep.TypeStep)._descripton,
                    _config.GetSegmentByStep((int)_currentStep.TypeStep).description);

                App.Analytics?.DebugEvent("Tutorial_SKIP__BAD_PHOTON_CONNECTION");
                App.Analytics?.ForceSend();
                _currentStep.Skip();
                ResetConnectionErrors();
            }
        }

        /// <summary>
        /// Restarts progress after a connection failure. The step type is kept as an int before the
        /// step is released, because _currentStep is null afterwards. A segment with
        /// _resetIfDisconnect resumes from the saved step in PlayerPrefs; other segments rerun the
        /// same step. Returns true only on the reset path.
        /// </summary>
        private bool TryRevertStep()
        {
            Debug.Log($"TutorialHandler Revert(): _currentStep = {_currentStep}");
            if (_currentStep == null)
            {
                return false;
            }

            var tutorialSegment = _config.GetSegmentByStep((int)_currentStep.TypeStep);
            Debug.Log($"TutorialHandler Revert: Step {_currentStep.TypeStep} can be reverted => Reverting");
            int saveLastStep = (int)_currentStep.TypeStep;
            _currentStep.AbortWait();
            _currentStep.Release();
            _currentStep = null;

            App.UI.TutorialWindow.HideArrow();
            Debug.Log("TutorialHandler Revert: Hiding TutorialWindow");
            App.UI.TutorialWindow.Hide();

            if (tutorialSegment._resetIfDisconnect) //в случае дисконнекта произошла перезагрузка
            {
                Debug.Log($"TutorialHandler Revert: Segment _resetIfDisconnect = {tutorialSegment._resetIfDisconnect} => Resetting to step = {tutorialSegment._startStep}");
                // TutorialSavedStep is written by TutorialStep.Done as the finished step's value
                // plus one and defaults to 1. For example, a saved 12 becomes its segment's start
                // step if that segment resets on disconnect, and otherwise stays step 12.
                var loadedStep = PlayerPrefs.GetInt("TutorialSavedStep", 1);
                Debug.Log($"Trying to load last saved step. loadedStep = {(TutorialEnums)loadedStep}");
                if (loadedStep == (int)TutorialEnums.Undefined)
                {
                    Debug.Log($"Loaded step is Undefined, loading segment's startStep");
                    Start((int)tutorialSegment._startStep);
                }
                else
                {
                    Start((int)GetSegmentStartingStep((TutorialEnums)loadedStep));
                }

                // CheckStartBattle runs after Start, so it inspects the newly started step.
                CheckStartBattle();
                return true;
            }
            else
            {
                Start(saveLastStep);
                CheckStartBattle();
                return false;
            }
        }

        /// <summary>
        /// Whenever the step now current needs a battle, this re-enters the battle with that step's
        /// mode; the error count only picks the analytics event.
        /// </summary>
        private void CheckStartBattle()
        {
            Debug.Log($"TutorialHandler Revert: StartBattle = {StartBattle}, photonConnectionErrors = {photonConnectionErrors}");
            if (StartBattle && photonConnectionErrors > 0)
            {
                Debug.Log($"TutorialHandler Revert: Restarting battle due to connection failure");
                App.Analytics?.DebugEvent("Tutorial_RESTART_BATTLE__CONNECTION_FAILED", "step", _currentStep.TypeStep.ToString());
                App.Analytics?.ForceSend();
                App.GoToBattle(_currentStep.BattleMode);
            }
            else if (StartBattle)
            {
                //Сделано из-за того, что isHiden в PoolWrapPlayer ставится в true после Release, соотв
                //игроки не будут заспавнены до входа в батл,
                //поэтому нужно перезайти
                App.Analytics?.DebugEvent("Tutorial_FORCE_RESTART_BATTLE_ON_STEP_REVERT", "step", _currentStep.TypeStep.ToString());
                App.Analytics?.ForceSend();
                App.GoToBattle(_currentStep.BattleMode);
            }
        }
        #endregion

        /// <summary>
        /// Passes the UI element type and id from the click key on to CanClick.
        /// </summary>
        private bool OnBeforeClick(ComplexKey<UIEnums, int> e)
        {
            return CanClick(e.key, e.val);
        }

        /// <summary>
        /// Records analytics, then unhooks the step so it cannot call back again. At a segment end
        /// it hides the window and persists the next step and the passed step. NextStep is read as
        /// Start's argument before Start replaces _currentStep.
        /// </summary>
        private void OnStepDone(object sender, EventArgs e)
        {
            if (_currentStep != null)
            {
                AnalyticsData.FinishedTutorialStep(_currentStep.TypeStep,
                    _config.GetDataByStep((int)_currentStep.TypeStep).stepEndName,
                    _currentStep.AdditionalData);

                _currentStep.StepDone -= OnStepDone;
                if (_currentStep.IsFinishSegment)
                {
                    App.UI.TutorialWindow.HideArrow();
                    App.UI.TutorialWindow.Hide();
                    App.TutorialProgress.CurrentStep = (TutorialEnums)_currentStep.NextStep;
                    App.TutorialProgress.SetStepPassed(_currentStep.TypeStep);
                }

                Start(_currentStep.NextStep);
            }
        }

        /// <summary>
        /// Driven by the TutorialSkip and TutorialNext events; both handlers assume a step is
        /// current.
        /// </summary>
        private void OnSkipStep(object sender, EventArgs e)
        {
            _currentStep.Skip();
        }

        private void OnNextStep(object sender, EventArgs e)
        {
            _currentStep.Done();
        }

        /// <summary>
        /// Stores Finished as the progress step, marks the current step passed and releases it if
        /// there is one, reports completion to the Facebook SDK and raises TutorialDone.
        /// TutorialStep.Start also calls this for a step of type Finished.
        /// </summary>
        public void CloseAllTutorial()
        {
            Debug.LogFormat("<b>CloseAllTutorial</b>");
            IsActive = false;

            App.TutorialProgress.CurrentStep = TutorialEnums.Finished;
            if (_currentStep != null)
            {
                App.TutorialProgress.SetStepPassed(_currentStep.TypeStep);
                _currentStep.Release();
            }
            _currentStep = null;
            FacebookSDK.TutorialCompleted();
            TutorialDone.SafeRaise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps a step to where a reconnect should resume: the start of its segment if that segment
        /// resets on disconnect, otherwise the step itself.
        /// </summary>
        public TutorialEnums GetSegmentStartingStep(TutorialEnums stepIndex)
        {
            var seg = _config.GetSegmentByStep((int)stepIndex);
            if (seg._resetIfDisconnect)
            {
                return seg._startStep;
            }

            return stepIndex;
        }
    }
}
