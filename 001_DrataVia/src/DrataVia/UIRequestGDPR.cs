/*
 * GDPR consent panel. On enable it reads the terms link from localization under termsUrlLocKey,
 * reads it again on every language change, and hooks up both buttons. The terms button opens the
 * link only when it is non-empty, and accept raises TermsAccepted. OnDisable removes the button
 * listeners, so re-enabling does not stack click handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIRequestGDPR : MonoBehaviour
    {
        [SerializeField] private Button termsOfUseButton;
        [SerializeField] private Button acceptButton;
        
        [SerializeField] private string termsUrlLocKey = "gdpr_link_href";

        private Localization localization;
        private string termsURL = "";

        private void OnEnable()
        {
            localization = Bootstrapper.Instance.loc;
            localization.OnChanged += UpdateURL;
            UpdateURL();
  
            termsOfUseButton.onClick.AddListener(OnTermsButtonClick);
            acceptButton.onClick.AddListener(OnAcceptButtonClick);
        }

        private void OnAcceptButtonClick()
        {
            TermsAccepted?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateURL()
        {
            termsURL = localization.Get(termsUrlLocKey);
        }

        private void OnTermsButtonClick()
        {
            if (string.IsNullOrEmpty(termsURL)) return;
            
            Application.OpenURL(termsURL);
        }

        private void OnDisable()
        {
            termsOfUseButton.onClick.RemoveAllListeners();
            acceptButton.onClick.RemoveAllListeners();
        }

        public event EventHandler TermsAccepted;
    }
}
