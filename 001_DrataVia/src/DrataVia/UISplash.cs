/*
 * Loading splash shown on the way into battle or back to the hangar. It shows the version, drives
 * a progress animator, and can wait for the player to press a button before running a one-shot
 * callback. If the splash is still active 30 seconds after SetInitLoading, a feedback button
 * appears that opens the feedback window with a server-connect source tag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UISplash : BaseUIBehaviour
    {
        [SerializeField]
        private Sprite toBattleSplash;
        [SerializeField]
        private Sprite toHangarSplash;

        [SerializeField]
        private Image image;

        [SerializeField]
        private Text version;

        [SerializeField]
        private Text loading;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Image fullProgressbarImage;

        [SerializeField]
        private Animator progressFillerAnimator;

        [SerializeField]
        private Button feedbackButton;

        Action callback;

        void Awake()
        {
            version.text = Application.version;

            SetInitLoading();

            App.UIManager.Bind(button, UIEnums.UISplash_button, OnButton);

            App.UIManager.Bind(feedbackButton, UIEnums.UISplash_Feedback, () => 
            { 
                App.UI.OpenFeedbackWindow("[ServerConnect]");
            });
            
            feedbackButton?.gameObject.SetActive(false);
        }

        public void SetInitLoading()
        {
            callback = null;

            button.gameObject.SetActive(false);

            fullProgressbarImage?.gameObject.SetActive(false);

            // The feedback button is shown only if the splash is still active when the 30 seconds
            // end.
            Boot.WaitTime(30f, () => 
            {
                if (this.gameObject.activeSelf == true)
                {
                    feedbackButton?.gameObject.SetActive(true);
                }
            });
        }

        public void SetLoading()
        {
            callback = null;

            button.gameObject.SetActive(false);

            fullProgressbarImage?.gameObject.SetActive(false);

        }

        public void SetLoadingProgress(float progress , bool x2Divide = false)
        {
            // Progress fills only the first half of the animator's range: with x2Divide, 0.8 maps
            // to 0.4; without it, 0.8 is clamped to 0.5.
            float mappedFirstHalfValue = Mathf.Clamp(x2Divide ? (progress / 2.0f) : progress, 0.0f, 0.50f);

            progressFillerAnimator.SetFloat("ProgressManual", mappedFirstHalfValue);
        }

        public void SetWaitUser(Action _callback)
        {
            callback = _callback;
            button.gameObject.SetActive(true);
        }

        void OnButton()
        {
            if (callback == null) return;

            // The callback is cleared before it runs, so a second press, or one made during the
            // callback, does nothing.
            Action cb = callback;
            callback = null;
            cb();
        }

        public void SetShow(bool show, bool toBattle = false)
        {
            SetEnabled( show );

            if( show )
            {
                // Picks the splash image for the destination; hiding leaves the last image in
                // place.
                image.sprite = toBattle ? toBattleSplash : toHangarSplash;
            }
        }

        public void SetLoadingComplete()
        {
            fullProgressbarImage?.gameObject.SetActive(true);

            button.gameObject.SetActive(true);
        }
    }
}
