/*
 * Popup that invites the player to join a community for a currency reward, using the backend's
 * first social popup entry. Showing it binds the enter and close buttons, fills in the reward,
 * title and text, and follows language changes until it hides. Enter opens the localized link, and
 * enter, background and the hardware back button all post a reward claim to the server. When the
 * award is applied, the stored join count read by SocialPopupHandler goes up by one before the
 * money is granted. The popup closes on success or error.
 */
using System;
using Common.Models.Reward;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Warship.Rest.Contracts.Responses.CommunityPopups;

namespace DrataVia
{
    public class UISocialPopup : BaseUICloseable
    {
        [SerializeField]
        private Button enterButton;

        [SerializeField]
        private Button backgroundButton;

        [SerializeField]
        private Text rewardValueText;

        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text messageText;
        
        private Localization localization;
        private PopupResponse popup;

        private void Start()
        {
        }

        protected override void OnShow()
        {
            localization = Boot.Localization;

            App.UIManager.Bind(enterButton, UIEnums.UISocialPopup_Enter, OnEnterClick);
            App.UIManager.Bind(backgroundButton, UIEnums.UISocialPopup_Close, OnBackgroundClick);

            popup = App.Backend.SocialPopupsData[0];

            // Shows XX when the entry or its award is missing.
            rewardValueText.text = popup?.Award?.Value.ToString() ?? "XX";

            UpdateLocalization();
            // Subscribed after the first update; OnHide removes it, so each show adds one
            // subscription and each hide drops it.
            localization.OnChanged += UpdateLocalization;
        }

        protected override void OnHide()
        {
            App.UIManager.UnBind(UIEnums.UISocialPopup_Enter);
            App.UIManager.UnBind(UIEnums.UISocialPopup_Close);
            localization.OnChanged -= UpdateLocalization;
        }

        private void OnEnterClick()
        {
            Application.OpenURL(localization.Get(popup.Href));

            GetReward();
        }

        void OnBackgroundClick()
        {
            GetReward();
        }

        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
        {
            GetReward();
            // The claim request is sent before the base class handles the back press.
            base.HandleHardwareBackButton(sender, e);
        }

        private void GetReward()
        {
            App.Backend._api.SendPost(App.Backend._api.PlayerUrl + "/new/join_community/" + popup.Id, string.Empty, success =>
            {
                Debug.Log(gameObject.name + " success = " + success);

                var response = JsonConvert.DeserializeObject<SocialAwardResponse>(success);

                Debug.Log($"reward response AwardApplied = {response.AwardApplied}");

                if (response.AwardApplied)
                {
                    int storedValue = App.Backend.PlayerData.Read<int>("joinCommunity");

                    // The reward is granted only if the view count update succeeds, so a failed
                    // update leaves the player without the money.
                    if( App.Backend.PlayerData.Update("joinCommunity", storedValue + 1).Success )
                    {
                        if (popup.Award == null)
                        {
                            throw new NullReferenceException("This popup's award is null, can not reward player!");
                        }

                        // The currency kind is the lower-cased award type name.
                        var reward = new MoneyReward()
                        {
                            Value = popup.Award.Value,
                            Kind = popup.Award.TypeResponse.ToString().ToLower()
                        };

                        reward.Award(App.Backend.PlayerData);
                    }
                }

                // The popup is hidden whether or not the award was applied.
                App.UI.HideSocialPopup();
            },
            error =>
            {
                Debug.LogError(gameObject.name + " server reply error = " + error);
                App.UI.HideSocialPopup();
            });
        }

        private void UpdateLocalization()
        {
            titleText.text = localization.Get(popup?.Title);
            messageText.text = localization.Get(popup?.Text);
        }

        internal class SocialAwardResponse
        {
            [JsonProperty("awardApplied")]
            public bool AwardApplied { get; set; }
        }

    }
}
