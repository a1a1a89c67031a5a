/*
 * Tutorial step that hides the arrow and completes on the first touch or left mouse press, counted
 * from the next frame onward.
 */
using System.Collections;
using UnityEngine;

namespace DrataVia
{
    public class TutorialStep9 : TutorialStep
    {
        Coroutine touchCounter;


        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.UI.TutorialWindow.HideArrow();

            // The wait begins in Initialize, not Start, so it runs even while the base Start is
            // still waiting for its UI state; Release stops it.
            touchCounter = Bootstrapper.Coroutine.StartCoroutine(TouchCounter());
        }


        IEnumerator TouchCounter()
        {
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
