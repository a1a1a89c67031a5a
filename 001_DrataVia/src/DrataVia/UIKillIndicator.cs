/*
 * Shows destroyed ships one at a time. Callers queue victims with AddKill, and a polling coroutine
 * started in OnEnable checks the queue every half second. When a victim is waiting, StartShow
 * fills the name, player and icon widgets, plays the show animation and schedules EndShow three
 * seconds later. EndShow hides the indicator and starts polling again, so shows do not overlap.
 * Disabling stops polling and drops any queued kills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIKillIndicator : BaseUI
    {
        Queue<Ship> killQueue = new Queue<Ship>();

        [SerializeField]
        private Text shipNameText;
        [SerializeField]
        private Text playerNameText;
        
        [SerializeField]
        private Image shipIconImage;

        [SerializeField]
        private Animator showAnimator;
        [SerializeField]
        private CanvasGroup indicatorCanvasGroup;

        Coroutine checkRoutine;

        protected override void OnSpawn()
        {
            shipNameText.text = "";
            playerNameText.text = "";
            shipIconImage.sprite = null;

            indicatorCanvasGroup.alpha = 0.0f;

            killQueue.Clear();
        }

        public void StartShow()
        {
            // Dequeue throws on an empty queue; Check calls this only when the count is above
            // zero.
            Ship victim = killQueue.Dequeue();

            SetupWidgets(victim);

            if(showAnimator)
            {
                showAnimator.Play("ShowSequence");
            }

            Boot.WaitTime(3.0f, EndShow);
        }

        void SetupWidgets(Ship victim)
        {
            shipNameText.text = victim.ShipName;
            playerNameText.text = victim.PlayerName;
            shipIconImage.sprite = App.ViewData.ShipIcon(victim.Dummy.Id);
        }

        public void EndShow()
        {
            indicatorCanvasGroup.alpha = 0.0f;

            if (showAnimator)
            {
                showAnimator.Play("Empty");
            }

            // A coroutine cannot be started on an inactive object, so polling resumes here only
            // while the object is active; OnEnable starts it otherwise.
            if (gameObject.activeSelf == true)
            {
                checkRoutine = StartCoroutine(Check());
            }
        }

        IEnumerator Check()
        {
            while(true)
            {
                if(killQueue.Count > 0)
                {
                    Debug.Log($"{name} in Check(): killQueue have {killQueue.Count} victim(s), stop coroutine, launch show");

                    // Stops this poller before the show; EndShow starts a fresh one, so only one
                    // poller runs at a time.
                    if (checkRoutine != null)
                    {
                        StopCoroutine(checkRoutine);
                    }

                    StartShow();
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        void OnEnable()
        {
           checkRoutine = StartCoroutine(Check());
        }

        public override void OnDisable()
        {
            if (showAnimator)
            {
                showAnimator.Play("Empty");
            }

            if (checkRoutine != null)
            {
                StopCoroutine(checkRoutine);
            }

            // Kills queued before disabling are discarded, not shown later.
            killQueue.Clear();
        }

        public void AddKill(Ship ship)
        {
            killQueue.Enqueue(ship);
        }


    }
}
