/*
 * Update prompt: Awake binds one button to the store page and the other to a feedback window
 * tagged "[UpdatePopup]".
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UINewVersion : BaseUICloseable
    {
        [SerializeField] private Button update;
        [SerializeField] private Button feedbackButton;

        void Awake()
        {
            App.UIManager.Bind(update, UIEnums.UINewVersion_Update, App.OpenStoreAppPage);
            feedbackButton.onClick.AddListener(() => App.UI.OpenFeedbackWindow("[UpdatePopup]"));
        }

        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
        {
            // Claims the back press without closing, so the back button can't dismiss the prompt.
            if (e.flag) return;

            e.flag = true;
        }
    }
}
