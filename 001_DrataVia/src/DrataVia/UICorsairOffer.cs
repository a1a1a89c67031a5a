/*
 * Popup that shows a single purchasable offer. SetProduct stores a product and a money reward and
 * fills the texts; the buy button starts a real-money purchase and, on success, reports the
 * counter to analytics and closes. Localized format strings are loaded in OnSpawn and refreshed on
 * language change, and SetupWidgets formats them, so SetProduct must come after spawning for the
 * texts to use them. OnDespawn undoes the bindings and the language subscription made in OnSpawn.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Warship.Models.Rewards;

namespace DrataVia
{
    public class UICorsairOffer : BaseUICloseable
    {
        private string totalTimeLoc = "";
        private string profitTimeLeftLoc = "";

        // textFields
        [Header("Text Fields")] [FormerlySerializedAs("offerTimeLeftTxt")] [SerializeField]
        private Text offerProfitTimeLeftTxt;

        [SerializeField] private Text priceTxt;
        [SerializeField] private Text oldPriceTxt;

        //Buttons
        [Header("Buttons")] [SerializeField] private Button buyButton;
        [SerializeField] private Button backButton;
        [SerializeField] private Button closeButton;

        //Awarded Elements
        [Header("Awards")] [SerializeField] private UIOfferAward goldAward;

        //This product data info is the source of the shopItem info
        private ProductData productData;

        //Source of rewardItems
        private Common.Models.Reward.MoneyReward backendReward;

        private Localization localization;

        protected override void OnSpawn()
        {
            App.UIManager.Bind(buyButton, UIEnums.UICorsairOffer_Buy, BuyProduct);
            App.UIManager.Bind(closeButton, UIEnums.UICorsairOffer_Close, CloseWindow);
            // The back button is a second binding of the same close id in slot 1, which OnDespawn
            // releases using the same slot.
            App.UIManager.Bind(backButton, UIEnums.UICorsairOffer_Close, CloseWindow, 1);
            
            localization = Boot.Localization;
            localization.OnChanged += UpdateLocalization;
            UpdateLocalization();
        }

        protected override void OnDespawn()
        {
            App.UIManager.UnBind(UIEnums.UICorsairOffer_Buy);
            App.UIManager.UnBind(UIEnums.UICorsairOffer_Close);
            App.UIManager.UnBind(UIEnums.UICorsairOffer_Close, 1);
            
            localization.OnChanged -= UpdateLocalization;
        }

        private void CloseWindow()
        {
            Hide();
        }

        /// <summary>
        /// Only refreshes the stored format strings; texts already filled stay as they are until
        /// SetProduct runs again.
        /// </summary>
        private void UpdateLocalization()
        {
            totalTimeLoc = localization.Get("popup_patent_total_time");
            profitTimeLeftLoc = localization.Get("tutor_step_12");
        }

        /// <summary>
        /// Set product data
        /// </summary>
        /// <param name="product"></param>
        /// <param name="reward"></param>
        /// <exception cref="System.InvalidOperationException"></exception>
        public void SetProduct(ProductData product, Common.Models.Reward.MoneyReward reward)
        {
            productData = product;
            backendReward = reward;
            SetupWidgets();
        }

        /// <summary>
        /// Fills the offer widgets from the product data and reward
        /// </summary>
        /// <exception cref="System.InvalidOperationException"></exception>
        private void SetupWidgets()
        {
            if (productData == null)
            {
                throw new System.InvalidOperationException("Product data is not set!");
            }

            if (backendReward == null)
            {
                throw new System.InvalidOperationException("Reward is not set!");
            }

            offerProfitTimeLeftTxt.text = string.Format(profitTimeLeftLoc, productData.GetBonus().ToString());

            //голд
            int newAmount = productData.GetCounter() * backendReward.Value;
            // The gold shown is the product counter times the reward value: a counter of 7 and a
            // value of 50 give x350.
            goldAward.AwardValueText = "x" + newAmount.ToString();
            goldAward.AwardTimeText = string.Format(totalTimeLoc, productData.GetCounter().ToString());

            //Price part
            oldPriceTxt.text = ((int) productData.localizedPrice).CalculateBonus(productData.GetBonus()).ToString();
            // The old price above is the float price truncated to int, so 4.99 becomes 4, before
            // CalculateBonus is applied; the current price shows the store's formatted string as
            // it is.
            priceTxt.text = productData.localizedPriceString;
        }

        /// <summary>
        /// Buy current product
        /// </summary>
        /// <exception cref="System.InvalidOperationException"></exception>
        private void BuyProduct()
        {
            if (productData == null)
            {
                throw new System.InvalidOperationException("Product Data has not been set!");
            }

            // Only a success callback is passed, so the window closes here only through
            // BuySuccess.
            App.Purchaser.Buy(productData, BuySuccess);
        }

        /// <summary>
        /// Callback when item bought. Close the window
        /// </summary>
        private void BuySuccess()
        {
            // Reports the product counter, not the gold total shown in the window.
            AnalyticsData.CorsairPatentAdd(productData.GetCounter());
            CloseWindow();
        }
    }
}
