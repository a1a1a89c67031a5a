/*
 * Base for every tutorial step. Initialize stores the config data. Start either shows the tutorial
 * window and sets up mentor, text and arrow, or polls every frame while the UI state differs from
 * the required one or the handler is paused, then calls Start again. Done stops the click waits,
 * optionally saves progress, releases the step, hides the window and raises StepDone for
 * TutorialHandler. While active, the step decides through CanClick which UI clicks pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public abstract class TutorialStep : ITutorialStep
    {
        public event EventHandler StepDone;
        /// <summary>
        /// When false, the step stays in WaitStart even though CanStart passes.
        /// </summary>
        public bool canStartManually = true;

        protected TutorialStepData _Data;
        /// <summary>
        /// Becomes true only once Start has shown the step; until then CanClick lets every click
        /// through.
        /// </summary>
        private bool _isActive = false;
        private Coroutine _waitStartRoutine;
        private Coroutine _waitClickToDoneRoutine;
        private Coroutine _waitClickToHideRoutine;
        public bool IsActiveButton => _Data._activeButtonClickStepDone;
        public int NextStep => (int)_Data._nextStep;
        public bool IsFinishSegment => _Data._finishSegment;

        public bool CanBeSkipped => _Data.canBeSkipped;
        public Dictionary<string, object> AdditionalData { get; set; } = new Dictionary<string, object>();

        public TutorialEnums TypeStep
        {
            get
            {
                return _Data != null ? _Data._typeStep : TutorialEnums.Undefined;
            }
        }
        public MapsBattle MapBattle => _Data._mapBattle;
        public int BattleMode => (int)_Data._battleMode;
        public int MaxPlayers => _Data._maxPlayers;
        public bool StartBattle => _Data._startBattle;

        public virtual void Initialize(TutorialStepData data)
        {
            _Data = data;
        }

        public virtual void Start()
        {
            if (_Data._debugSkipStep)
            {
                Done();
                return;
            }
            // A Finished-type step releases itself and closes the whole tutorial through the
            // handler.
            if (_Data._typeStep == TutorialEnums.Finished)
            {
                Release();
                App.TutorialHandler.CloseAllTutorial();
            }

            if (CanStart() && canStartManually)
            {
                Debug.LogFormat($"<b>TutorialStep Started: Starting step {TypeStep}, _isActive = {_isActive}, UI State {App.UI.State} == {_Data._stateCondition}.</b>");
                _isActive = true;
                App.UI.TutorialWindow.Show();
                OnStart();
                App.UI.TutorialWindow.SetIgnoreLockInput(false);
                App.UI.TutorialWindow.SetMentorAlign(_Data._mentorAlign, _Data._showMentor);
                App.UI.TutorialWindow.SetDescription(Boot.Localization.Get(_Data._localeKey));

                App.UI.TutorialWindow.SetPosition(_Data._offsetDialog);

                if (_Data._showArrow)
                {
                    // After _waitBeforeShowArrow the arrow is rotated. With an active button it is
                    // hidden and placed over that button two frames later by ArrowCallback;
                    // otherwise it is shown at the fixed _offsetArrow.
                    Boot.WaitTime(_Data._waitBeforeShowArrow, () =>
                    {
                        App.UI.TutorialWindow.RotateArrow(_Data._rotateArrow);

                        if (_Data._activeButton != UIEnums.UNDEFINED)
                        {
                            App.UI.TutorialWindow.HideArrow();
                            Boot.WaitFrames(2, () => ArrowCallback(_Data.alternativeElementName));                            
                        }
                        else
                        {
                            App.UI.TutorialWindow.ShowArrow();
                            App.UI.TutorialWindow.SetArrowPosition(_Data._offsetArrow);
                        }

                        // The animation name's content is not used: any non-empty value selects
                        // swipe or swipeReverse by isReverse, and an empty one selects select.
                        if (!string.IsNullOrEmpty(_Data._arrowAnimationName))
                        {
                            App.UI.TutorialWindow.AnimateArrow(_Data.isReverse ? "swipeReverse" : "swipe");
                        }
                        else
                        {
                            App.UI.TutorialWindow.AnimateArrow("select");
                        }
                    });
                }
                else
                {
                    App.UI.TutorialWindow.HideArrow();
                }

                // With _anywhereClickStepDone any click completes the step; otherwise, outside the
                // Battle state, a click only hides the mentor and the arrow.
                if (_Data._anywhereClickStepDone)
                {
                    _waitClickToDoneRoutine = Bootstrapper.Coroutine.StartCoroutine(WaitClickToDone());
                }
                else if(_Data._stateCondition != UIRoot.UIState.Battle)
                {
                    _waitClickToHideRoutine = Bootstrapper.Coroutine.StartCoroutine(WaitClickToHide());
                }
            }
            else
            {
                Debug.Log($"TutorialStep Start: Can't start step {TypeStep} right now, {App.UI.State} != required {_Data._stateCondition} or Paused = {App.TutorialHandler.Paused}. Starting coroutine to wait...");
                // Marking the step inactive keeps input unlocked while it waits.
                _isActive = false;
                _waitStartRoutine = Bootstrapper.Coroutine.StartCoroutine(WaitStart());
            }
        }

        public virtual void OnStart() { }

        private void ArrowCallback(string alternativeElementName = "")
        {
            // The arrow is placed after a delay, so this rechecks that the data, UI, handler and
            // window are still live.
            if(_Data == null || App.UI == null || App.TutorialHandler.IsActive == false || App.UI.TutorialWindow.Showed == false)
            {
                Debug.LogError("TutorialStep ArrowCallback: something went wrong while we've been waiting! _Data or App.UI is null or tutorial is hidden! Aborting.");
                return;
            }

            var btnTransform = App.UIManager.GetButtonTransform(_Data._activeButton, _Data._activeButtonID);
            var buttonPos = btnTransform.position;
            // Moves from the pivot to the rect's centre: width 200 with pivot.x 0 adds 200 × 0.5 =
            // 100, while pivot.x 0.5 adds nothing.
            Vector3 buttonOffset = new Vector3(btnTransform.rect.width * (0.5f - btnTransform.pivot.x), btnTransform.rect.height * (0.5f - btnTransform.pivot.y), 0);
            buttonPos += buttonOffset;

            // A named alternative element replaces the button position entirely, including the
            // centring offset.
            if (alternativeElementName.Equals("") == false)
            {
                Debug.Log("Trying to find object " + alternativeElementName);
                buttonPos = GameObject.Find(alternativeElementName).transform.position;
            }

            // The world position is converted into the tutorial window's local space before
            // _offsetArrow is added.
            var buttonPosInLocal = App.UI.TutorialWindow.transform.InverseTransformPoint(buttonPos);
            App.UI.TutorialWindow.ShowArrow();
            App.UI.TutorialWindow.SetArrowPosition(buttonPosInLocal + _Data._offsetArrow);
        }

        private IEnumerator WaitStart()
        {
            while (!CanStart() || !canStartManually)
            {
                yield return null;
            }
            Debug.Log("Wait is over, proceeding with start...");
            _waitStartRoutine = null;
            Start();
        }

        private IEnumerator WaitClickToDone()
        {
            // Skips one frame so input from the frame the wait starts in is not counted; after
            // that, any touch or left mouse press ends the wait.
            yield return null;
            while (Input.touchCount < 1 && !Input.GetMouseButtonDown(0))
            {
                yield return null;
            }
            Done();
        }

        private IEnumerator WaitClickToHide()
        {
            yield return null;
            while (Input.touchCount < 1 && !Input.GetMouseButtonDown(0))
            {
                yield return null;
            }
            App.UI.TutorialWindow.HideMentor();
            App.UI.TutorialWindow.HideArrow();
        }

        /// <summary>
        /// Takes the field by ref, so it is cleared after stopping and a second call does nothing.
        /// </summary>
        private static void StopRoutine(ref Coroutine routine)
        {
            if (routine != null)
            {
                Bootstrapper.Coroutine.StopCoroutine(routine);
                routine = null;
            }
        }

        public void AbortWait()
        {
            StopRoutine(ref _waitStartRoutine);
            StopRoutine(ref _waitClickToDoneRoutine);
            StopRoutine(ref _waitClickToHideRoutine);
        }

        public virtual void Skip()
        {
            AbortWait();
            Done();
        }

        /// <summary>
        /// Only the click waits are stopped here; Skip also stops a pending WaitStart through
        /// AbortWait. TryRevertStep reads the saved step.
        /// </summary>
        public virtual void Done()
        {
            StopRoutine(ref _waitClickToDoneRoutine);
            StopRoutine(ref _waitClickToHideRoutine);

            if (_Data.saveProgress)
            {
                PlayerPrefs.SetInt("TutorialSavedStep", (int)(_Data._typeStep + 1));    //+1, чтоб не проигрывать анимацию клика по кнопке сейчас и заново при reconnect
            }
            OnStepDone();
        }

        /// <summary>
        /// Checks run in order: an inactive step or _dontLockInput allows everything, then any
        /// element type in _listOfAllowed passes, then only the exact active button does. For
        /// active button id 3, a click on the same element type with id 2 is refused.
        /// </summary>
        public bool CanClick(UIEnums e, int id)
        {
            if (!_isActive)
            {
                return true;
            }

            if (_Data._dontLockInput)
            {
                return true;
            }

            if (_Data._listOfAllowed.Contains(e))
            {
                return true;
            }
            else
            {
                return _Data._activeButton == e && id == _Data._activeButtonID;
            }
        }

        public virtual bool CanStart()
        {
            return App.UI.State == _Data._stateCondition && !App.TutorialHandler.Paused;
        }

        public virtual void Release()
        {
        }

        public virtual bool CanBeActive(UIRoot.UIState state)
        {
            return _Data._stateCondition == state;
        }

        public virtual bool CanBeReverted()
        {
            return _Data._canBeReverted;
        }

        protected void OnStepDone()
        {
            Debug.LogFormat($"<b>TutorialStep OnStepDone: Step {TypeStep}.</b> Releasing and hiding...");

            // Cleanup and hiding happen before StepDone because TutorialHandler reacts by starting
            // the next step at once.
            Release();
            App.UI.TutorialWindow.Hide();

            StepDone.SafeRaise(this, EventArgs.Empty);
        }

        public virtual void HandleDisconnect()
        {
            Debug.Log("TutorialStep base HandleDisconnect");
            if (_Data._closeWndIfDisconnect)
            {
                Debug.Log($"Hiding Tutorial on disconnect and _closeWndIfDisconnect = {_Data._closeWndIfDisconnect}");
                App.UI.TutorialWindow.Hide();
            }
        }
    }
}
