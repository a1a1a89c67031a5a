/*
 * Drives one reusable dialog in four modes: plain message, reward list, yes/no question and link.
 * Every Show* method calls Show, chooses its button set through a helper that hides all buttons
 * first, and adds its mode's listeners. OnShow clears closeAction and adds Hide to all four
 * buttons. OnHide removes every listener and clears the resource view, so listeners last for one
 * showing. closeAction is the cancel callback, run by the close button and the hardware back
 * button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Warship.Models.Data.Awards;

namespace DrataVia
{
    public class UIDialogWindow : BaseUICloseable {

        [SerializeField] private GameObject _textMessage;
        [SerializeField] private Text _descriptionTextMessage;

        [SerializeField] private GameObject _rewardMessage;
        [SerializeField] private Text _descriptionRewardMessage;
        [SerializeField] private UIResorceView _resources;

        [SerializeField] private Button _yesBtn;

        [SerializeField] private Button _linkBtn;
        [SerializeField] private Text _linkTxt;

        [SerializeField] private Button _closeBtn;
        [SerializeField] private Text _closeTxt;

        [SerializeField] private Button backgroudButton;

        private void OnEnable() {
            _textMessage.SetActive(false);
            _rewardMessage.SetActive(false);
        }

        protected override void OnShow() {
            closeAction = null;
            _yesBtn.onClick.AddListener(Hide);
            _closeBtn.onClick.AddListener(Hide);
            _linkBtn.onClick.AddListener(Hide);
            backgroudButton.onClick.AddListener(Hide);
        }

        /// <summary>
        /// Adds one resource entry per reward, showing the value as text with its icon. Without a
        /// callback, closing only hides the window.
        /// </summary>
        public void ShowRewardMessage(string description, List<IRewardView> rewardView) {
            Debug.Log("ShowRewardMessage " + description);
            Show();
            ShowMessageBtn();
            _textMessage.SetActive(false);
            _rewardMessage.SetActive(true);
            _descriptionRewardMessage.text = description;
            for (int i = 0; i < rewardView.Count; i++) {
                _resources.View(rewardView[i].GetValue().ToString(), rewardView[i].GetIcon());
            }
        }

        private UnityAction closeAction;

        /// <summary>
        /// closeAction is assigned after the inner call. The close button then runs the callback as
        /// well as the Hide that OnShow added.
        /// </summary>
        public void ShowRewardMessage(string description, List<IRewardView> rewardView, UnityAction closeCallback) {
            Debug.Log("ShowRewardMessage w callback " + description);
            ShowRewardMessage(description, rewardView);
            closeAction = closeCallback;
            _closeBtn.onClick.AddListener(() => { closeAction?.Invoke();  });
        }

        /// <summary>
        /// The yes button runs both Hide and yesCallback. The close button runs Hide and the
        /// optional cancel.
        /// </summary>
        public void ShowQuestion(string description, UnityAction yesCallback, UnityAction cancel = null) {
            Debug.Log("ShowQuestion " + description);
            Show();
            ShowQuestionBtn();
            closeAction = cancel;
            _textMessage.SetActive(true);
            _rewardMessage.SetActive(false);
            _yesBtn.onClick.AddListener(yesCallback);
            _closeBtn.onClick.AddListener(() => { closeAction?.Invoke(); });
            _descriptionTextMessage.text = description;
        }

        public void ShowMessage(string description) {
            Debug.Log("ShowMessage " + description);
            Show();
            ShowMessageBtn();
            _textMessage.SetActive(true);
            _rewardMessage.SetActive(false);
            _descriptionTextMessage.text = description;
        }

        public void ShowMessageLink(string description, string labelLinkBtn, UnityAction linkCallback) {
            Debug.Log("ShowMessageLink " + description);
            Show();
            ShowLinkBtn();
            _linkBtn.onClick.AddListener(linkCallback);
            _linkTxt.text = labelLinkBtn;
            _textMessage.SetActive(true);
            _rewardMessage.SetActive(false);
            _descriptionTextMessage.text = description;
        }

        protected override void OnHide() {
            _textMessage.SetActive(false);
            _rewardMessage.SetActive(false);
            _yesBtn.onClick.RemoveAllListeners();
            _linkBtn.onClick.RemoveAllListeners();
            _closeBtn.onClick.RemoveAllListeners();
            backgroudButton.onClick.RemoveAllListeners();
            _resources.DeInit();
            HideAllBtn();
        }

        private void ShowMessageBtn() {
            HideAllBtn();
            _closeBtn.gameObject.SetActive(true);
            // This label is a fixed "OK", while the other modes use localized labels.
            _closeTxt.text = "OK";
        }

        private void ShowLinkBtn() {
            HideAllBtn();
            _linkBtn.gameObject.SetActive(true);
            _closeBtn.gameObject.SetActive(true);
            _closeTxt.text = Boot.Localization.Get("dialog_window_close");
        }

        private void ShowQuestionBtn() {
            HideAllBtn();
            _yesBtn.gameObject.SetActive(true);
            _closeBtn.gameObject.SetActive(true);
            _closeTxt.text =  Boot.Localization.Get("dialog_window_no");
        }

        private void HideAllBtn() {
            _yesBtn.gameObject.SetActive(false);
            _linkBtn.gameObject.SetActive(false);
            _closeBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// Acts only when no earlier handler has set the flag. It sets the flag to mark the press
        /// as consumed, runs the cancel callback, and hides.
        /// </summary>
        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e) {
            if (e.flag == false) {
                e.flag = true;
                closeAction?.Invoke();
                HideAllBtn();
                Hide();
            }
        }
    }
}
