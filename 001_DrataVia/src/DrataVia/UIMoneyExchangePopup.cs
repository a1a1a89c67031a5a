/*
 * Popup that covers a shortfall in one currency by exchanging another through the backend. Init
 * works out how much of the target currency the player lacks and gets an exchanger for the
 * currency pair. It then shows a buy button with the source price, or a bank button when the
 * exchanger is missing or rejects the amount. Buttons are bound on each show and unbound on each
 * hide, so bindings exist only while the popup is visible. A successful exchange hides the popup
 * and tells the caller whether it was applied.
 */
namespace DrataVia
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Warship.Rest.Contracts.Common;
    using Warship.Rest.Contracts.Responses.Exchanges;
    using Warship.Rest.Contracts.Requests.Commands;
    using Warship.DataAccess.Contracts.Exchange;

    public class UIMoneyExchangePopup : BaseUICloseable
    {
        [SerializeField]
        private Button cancelButton;
        [SerializeField]
        private Button backgroundButton;
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private Button toBankButton;
        [SerializeField]
        private Text silverValueText;
        [SerializeField]
        private Text goldValueText;

        private ExchangePriceType priceSource;
        private ExchangePriceType priceTarget;

        /// <summary>
        /// Target amount still missing after counting what the player already holds.
        /// </summary>
        private int requiredAmountTarget;

        private UnityAction<bool> callback;

        private ExchangeResponse exchanger;

        protected override void OnShow()
        {
            App.UIManager.Bind(toBankButton, UIEnums.UIPopUpNoMoney_GoToBankButton, ToBankClick);
            App.UIManager.Bind(cancelButton, UIEnums.UIMoneyExchangePopup_Close, Hide);
            // The background button shares the close atom and uses id 1 for its own key; OnHide
            // unbinds both ids.
            App.UIManager.Bind(backgroundButton, UIEnums.UIMoneyExchangePopup_Close, Hide, 1);
            App.UIManager.Bind(buyButton, UIEnums.UIMoneyExchangePopup_Buy, ExchangeMoney);
        }

        protected override void OnHide()
        {
            App.UIManager.UnBind(UIEnums.UIPopUpNoMoney_GoToBankButton);
            App.UIManager.UnBind(UIEnums.UIMoneyExchangePopup_Close);
            App.UIManager.UnBind(UIEnums.UIMoneyExchangePopup_Close, 1);
            App.UIManager.UnBind(UIEnums.UIMoneyExchangePopup_Buy);
        }

        public void Init(int fullTargetValue, ExchangePriceType source, ExchangePriceType target, UnityAction<bool> callback = null)
        {
            this.priceSource = source;
            this.priceTarget = target;

            // The player data path is built from the lower-cased target enum name.
            var storedTargetMoney = App.Backend.PlayerData.Read<int>("money/" + target.ToString().ToLower());
            // Example: 500 needed with 320 stored gives 180. The value is not clamped, so a player
            // who already has enough gets zero or a negative amount.
            requiredAmountTarget = fullTargetValue - storedTargetMoney;
            this.callback = callback;

            exchanger = BackendEx.GetExchanger(priceSource, priceTarget);
                                    
            // A missing exchanger counts as unavailable, so the bank button shows instead of buy.
            var isExchangeAvailable = exchanger?.Check(requiredAmountTarget) ?? false;
            
            toBankButton.gameObject.SetActive(!isExchangeAvailable);
            buyButton.gameObject.SetActive(isExchangeAvailable);
            toBankButton.interactable = true;
            buyButton.interactable = true;

            silverValueText.text = requiredAmountTarget.ToString();
            goldValueText.text = exchanger?.GetSourceValue(requiredAmountTarget).ToString() ?? string.Empty;

            var rect = goldValueText.transform.parent as RectTransform;

            if (rect != null)
            {
                // Forces the layout to update at once so the parent fits the new price text.
                UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }
        }

        void ExchangeMoney()
        {
            var requestData = new ExchangeRequest
            {
                ExchangeId = exchanger.Id,
                Source = priceSource,
                Target = priceTarget,
                Value = requiredAmountTarget
            };

            // Both buttons are disabled while the request is pending to stop repeated exchanges.
            LockInterface();

            App.Backend.MakeExchange(requestData, HandleSuccess, HandleError);
        }

        void LockInterface(bool lockButtons = true)
        {
            toBankButton.interactable = !lockButtons;
            buyButton.interactable = !lockButtons;
        }

        void HandleError(string response)
        {
            Debug.LogError("Exchange request error = " + response);

            LockInterface(false);
            Hide();
        }

        void HandleSuccess(ExchangeRequestResponse response)
        {
            Hide();
            LockInterface(false);

            callback?.Invoke(response.ExchangeApplied);
        }

        void ToBankClick()
        {
            Hide();
            App.UI.ShowBank(priceTarget.ToString().ToLower());
        }

    }
}
