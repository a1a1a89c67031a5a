/*
 * Popup offering two corsair packages, a 7-day one and a 21-day one. On show it reloads localized
 * strings, binds its four buttons through the UI manager and fills the labels from backend rewards
 * and purchaser products. On hide it unbinds the same keys. Choosing a package opens the corsair
 * offer screen with the matching product and reward, then closes this popup.
 */
using Common.Models.Reward;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class CorsairBuyPopUp : BaseUICloseable
    {
        [Header("Buttons")]
        public Tapper _7DaysBuy;
        public Tapper _21DaysBuy;
        public Text _7DaysBuyTxt;
        public Text _21DaysBuyTxt;

        [Header("Offer Text")]
        public Text _7DaysPeriod;
        public Text _21DaysPeriod;
        public Text _7DaysOffer;
        public Text _21DaysOffer;
        public Text firstPriceBonus;
        public Text secondPriceBonus;

        [Header("BackButton")]
        public Button backButton;
        public Button closeButton;

        private string daysLoc;
        private string descriptionLoc;
        private string headerLoc;
        private ProductData productData;

        private void Start()
        {
            // Subscribed once for the object's lifetime. Only the cached strings refresh on a
            // change; the labels pick them up on the next OnShow.
            Boot.Localization.OnChanged += UpdateLocalization;
        }

        protected override void OnShow()
        {
            // Must run before UpdateTxt so the labels use the current localized strings.
            UpdateLocalization();

            App.UIManager.Bind(_7DaysBuy, UIEnums.CorsairBuyPopUp_7DaysBuy, Buy7Days);
            App.UIManager.Bind(_21DaysBuy, UIEnums.CorsairBuyPopUp_Buy21Days, Buy21Days);
            App.UIManager.Bind(backButton, UIEnums.CorsairBuyPopUp_CleanPopUp, Hide);
            // Back and close share one UI key and are told apart by the trailing 1; OnHide unbinds
            // both forms.
            App.UIManager.Bind(closeButton, UIEnums.CorsairBuyPopUp_CleanPopUp, Hide, 1);
            UpdateTxt();
        }

        private void UpdateLocalization()
        {
            daysLoc = Boot.Localization.Get("popup_patent_time");
            descriptionLoc = Boot.Localization.Get("popup_patent_item_description");
        }

        protected override void OnHide()
        {
            App.UIManager.UnBind(UIEnums.CorsairBuyPopUp_7DaysBuy);
            App.UIManager.UnBind(UIEnums.CorsairBuyPopUp_Buy21Days);
            App.UIManager.UnBind(UIEnums.CorsairBuyPopUp_CleanPopUp);
            App.UIManager.UnBind(UIEnums.CorsairBuyPopUp_CleanPopUp,1);
        }

        private void Buy7Days()
        {
            var corsairOfferUI = App.UI.CorsairOffer;
            corsairOfferUI.Show();
            // Index 0 pairs with the 7-day reward and index 1 with the 21-day one. UpdateTxt uses
            // the same pairing, so the two must stay in step.
            corsairOfferUI.SetProduct(App.Purchaser.Corsairs[0], App.Backend.Awards.Corsair7.Reward as MoneyReward);

            Hide();
        }

        private void Buy21Days()
        {
            var corsairOfferUI = App.UI.CorsairOffer;
            corsairOfferUI.Show();
            corsairOfferUI.SetProduct(App.Purchaser.Corsairs[1], App.Backend.Awards.Corsair21.Reward as MoneyReward);

            Hide();
        }

        private void UpdateTxt()
        {
            // Each reward must be a MoneyReward; any other type makes the cast yield null and the
            // .Value access throw.
            _7DaysOffer.text = $"{(App.Backend.Awards.Corsair7.Reward as MoneyReward).Value} {descriptionLoc}";
            _21DaysOffer.text = $"{(App.Backend.Awards.Corsair21.Reward as MoneyReward).Value} {descriptionLoc}";
            _7DaysPeriod.text = $"{App.Purchaser.Corsairs[0].GetCounter()} {daysLoc}";
            _21DaysPeriod.text = $"{App.Purchaser.Corsairs[1].GetCounter()} {daysLoc}";
        }
    }
}
