/*
 * Hides the tutorial arrow and, 4 s later, starts polling input if the tutorial is still active.
 * The step completes on the first touch or left mouse click. Release stops the polling coroutine
 * only if it was started; touchCounter stays null until the delayed callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DrataVia
{
    public class TutorialStep14 : TutorialStep
    {
        private Coroutine touchCounter;
        
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);

            App.UI.TutorialWindow.HideArrow();

            Boot.WaitTime(4, () =>
            {
                if(App.TutorialHandler.IsActive)
                    touchCounter = Bootstrapper.Coroutine.StartCoroutine(TouchCounter());
            });
        }

        IEnumerator TouchCounter()
        {
            // The first yield puts off the first check by one frame. After that, any touch or a
            // mouse-down in any frame ends the loop.
            yield return null;
            while (Input.touchCount < 1 && !Input.GetMouseButtonDown(0))
            {
                yield return null;
            }

            Done();
        }

        public override void Release()
        {
            if (touchCounter != null)
            {
                Bootstrapper.Coroutine.StopCoroutine(touchCounter);
            }
        }
    }
}
