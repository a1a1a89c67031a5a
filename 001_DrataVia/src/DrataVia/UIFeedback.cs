/*
 * Runs a feedback form: the player picks one of six subjects with toggles, types a message and
 * submits it through the mail sender. OnSpawn binds the toggles, buttons and text field once, and
 * OnShow resets the form each time it opens. Submitting needs a chosen subject, at least 10
 * characters and no send in the last five minutes, measured from the send time stored in settings.
 * While that cooldown runs, a coroutine updates a countdown once per second and then brings the
 * submit button back.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIFeedback : BaseUICloseable
    {
        const int WAIT_TIME_MINUTES = 5;

        private string source = "";
        /// <summary>
        /// Indexed by the toggle ids 0 to 5 bound in OnSpawn, so the order here must match those
        /// binds.
        /// </summary>
        private readonly string[] subjects = new string[]
        {
            "Payment problem",
            "Game progress lost",
            "Connection problem",
            "Gameplay error",
            "Report player",
            "Suggestion"
        };

        private String subject = "";
        
        [SerializeField]
        private Toggle paymentsToggle;
        [SerializeField]
        private Toggle progressToggle;
        [SerializeField]
        private Toggle connectToggle;
        [SerializeField]
        private Toggle errorToggle;        
        [SerializeField]
        private Toggle reportToggle;
        [SerializeField]
        private Toggle suggestionToggle;
        [SerializeField]
        private ToggleGroup toggleGroup;
        
        [SerializeField]
        [Space]
        private Button submitButton;

        [SerializeField]
        private Button cancelButton;

        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Image waitForTimer;

        [SerializeField]
        private Text timerText;

        [SerializeField]
        [Space]
        private InputField inputField;

        protected override void OnSpawn()
        {
            // TOGGLE GROUP BINDS
            App.UIManager.Bind(paymentsToggle, UIEnums.UIFeedback_SubjectChange, this.OnSubjectToggle, 0, this.IsVisible);
            App.UIManager.Bind(progressToggle, UIEnums.UIFeedback_SubjectChange, this.OnSubjectToggle, 1, this.IsVisible);
            App.UIManager.Bind(connectToggle, UIEnums.UIFeedback_SubjectChange, this.OnSubjectToggle, 2, this.IsVisible);
            App.UIManager.Bind(errorToggle, UIEnums.UIFeedback_SubjectChange, this.OnSubjectToggle, 3, this.IsVisible);
            App.UIManager.Bind(reportToggle, UIEnums.UIFeedback_SubjectChange, this.OnSubjectToggle, 4, this.IsVisible);
            App.UIManager.Bind(suggestionToggle, UIEnums.UIFeedback_SubjectChange, this.OnSubjectToggle, 5, this.IsVisible);


            // BUTTONS BINDS
            App.UIManager.Bind(submitButton, UIEnums.UIFeedback_Submit, this.OnSubmitButton);
            App.UIManager.Bind(cancelButton, UIEnums.UIFeedback_Cancel, this.OnCancelButton);
            // The back button shares the cancel atom, so it needs id 1 to get its own key in the
            // UI manager.
            App.UIManager.Bind(backButton, UIEnums.UIFeedback_Cancel, this.OnCancelButton, 1);


            // INPUT BIND
            inputField.onValueChanged.AddListener(OnInputFieldChange);
        }

        public void SetSource(string fromSource)
        { 
            source = fromSource;
        }

        protected override void OnShow()
        {
            // Clearing the toggles and the subject on each show means a reopened form never keeps
            // an earlier choice.
            toggleGroup.SetAllTogglesOff();
            subject = "";
            inputField.text = "";
            SetupButtons();

            // Starts the countdown only if the last send was under five minutes ago; otherwise
            // SetupButtons has already shown the submit button.
            if ((DateTime.UtcNow - Settings.Inst.LastMailSentDateTime.DateTimeUTC).TotalMinutes < WAIT_TIME_MINUTES)
            {
                StartCoroutine(Timer());
            }
        }

        protected override void OnHide()
        {
            toggleGroup.SetAllTogglesOff();

            // Stops the countdown so it does not keep running while the form is hidden; OnShow
            // starts it again if needed.
            StopAllCoroutines();
        }

        /// <summary>
        /// Used as the toggle predicate, so subject changes are ignored unless the form is showing.
        /// </summary>
        private bool IsVisible()
        {
            return Showed;
        }

        private void OnInputFieldChange(string inputText)
        {
            SetupButtons();
        }

        private void OnCancelButton()
        { 
            Hide();
        }

        private void OnSubmitButton()
        {
            MailMessageSender.Send(subject, inputField.text, source);
            // Recording the send time starts the five-minute cooldown that OnShow and SetupButtons
            // check.
            Settings.Inst.LastMailSentDateTime.SetDateTime(DateTime.UtcNow);
            Hide();
        }

        private void OnSubjectToggle(ComplexKey<UIEnums, Int32> obj)
        {
            // Ids outside the subjects array are ignored instead of throwing.
            if (obj.val < 0 || subjects.Length <= obj.val)
                return;

            subject = subjects[obj.val];
            SetupButtons();
        }
        
        private void SetupButtons()
        {
            // Example: a last send 2.5 minutes ago makes isTimer true, so the timer image shows
            // and the submit button is hidden and disabled.
            bool isTimer = (DateTime.UtcNow - Settings.Inst.LastMailSentDateTime.DateTimeUTC).TotalMinutes < WAIT_TIME_MINUTES;
            submitButton.interactable = inputField.text.Length >= 10 && !string.IsNullOrEmpty(subject) && !isTimer;

            waitForTimer.gameObject.SetActive(isTimer);
            submitButton.gameObject.SetActive(!isTimer);
        }

        IEnumerator Timer()
        {
            while ((DateTime.UtcNow - Settings.Inst.LastMailSentDateTime.DateTimeUTC).TotalMinutes < WAIT_TIME_MINUTES)
            {
                // Remaining time as minutes and seconds; for example, 1.5 minutes after a send it
                // shows 03:30.
                timerText.text = (TimeSpan.FromMinutes(WAIT_TIME_MINUTES) - (DateTime.UtcNow - Settings.Inst.LastMailSentDateTime.DateTimeUTC)).ToString(@"mm\:ss");

                yield return new WaitForSeconds(1f);
            }

            // Once the cooldown ends, the timer image is swapped back for the submit button.
            SetupButtons();
        }


    }
}
