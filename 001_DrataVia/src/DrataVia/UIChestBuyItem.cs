/*
 * Chest slot that offers a paid buy button once _remain drops below 1, and the open button
 * otherwise. Init reads the chest's order price, binds the button and shows the price and currency
 * icon; BuyItem checks funds, buys through BuyController, logs analytics on success and refreshes
 * the chest view either way, while a shortfall leads to a silver exchange or the bank.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Models.Price;
using Warship.Rest.Contracts.Common;

namespace DrataVia
{
    public class UIChestBuyItem : UIChestItem
    {
        [SerializeField] private Button _buyBtn;
        [SerializeField] private Text _buyBtnTxt;
        [SerializeField] private Image _buyBtnImg;

        private MoneyPrice _price;
        /// <summary>
        /// Static and shared by all chest buy items, so each bound button gets its own id.
        /// </summary>
        private static int _counter;

        protected override void Init()
        {
            base.Init();
            InitBuyChest();
        }

        protected override void OnUpdateRemain()
        {
            base.OnUpdateRemain();
            if (_remain < 1)
            {
                _buyBtn.gameObject.SetActive(true);
                _openBtn.gameObject.SetActive(false);
            }
            else
            {
                _openBtn.gameObject.SetActive(true);
                _buyBtn.gameObject.SetActive(false);
            }
        }

        private void InitBuyChest()
        {
            _localization.OnChanged += UpdateLocalization;
            // The order key is 'chest_' plus _kind; _price is null if the order's price is not a
            // MoneyPrice.
            _price = App.Backend.Orders["chest_" + _kind].Price as MoneyPrice;
            App.UIManager.Bind(_buyBtn, UIEnums.UIChestBuyItem_Buy, () => BuyItem(), ++_counter);

            UpdateLocalization();
            _buyBtnTxt.text = _price.Value.ToString();
            _buyBtnImg.sprite = App.ViewData.GetNamedIcon((string) _price.Kind);
        }

        private void BuyItem()
        {
            var path = "buy/chest/" + _kind;
            if (_price.Check(App.Backend.PlayerData))
            {
                App.BuyController.BuyProductForVirtual("chest_" + _kind, result =>
                {
                    if (result.Success)
                    {
                        AnalyticsData.ChangeMoney(path,
                            "buy",
                            _price,
                            name);

                        foreach (var value in result.Result)
                        {
                            Debug.Log($"{name} buy chest result: key = {value.Key}, value = {value.Value}");
                        }
                    }

                    // Runs after failed purchases too, so the view always reloads.
                    App.UI.ChestView.Init(_type);

                });
            }
            else NotEnoughMoney();
        }

        protected virtual void NotEnoughMoney()
        {
            // Only silver shortfalls offer an exchange from gold; after a successful exchange
            // BuyItem runs again and re-checks the price.
            if (_price.Kind == "silver")
            {
                //обменять золото на серебро
                App.UI.ShowMoneyExchangePopup(_price.Value, ExchangePriceType.Gold, ExchangePriceType.Silver,
                    (result) =>
                    {
                        if (result)
                            BuyItem();
                    });
            }
            else
            {
                // Any other currency shows a message whose link opens the bank for that currency.
                App.UI.DialogWindow.ShowMessageLink(
                    _localization.Get("popup_nomoney_description"),
                    _localization.Get("popup_nomoney_ref"), () => App.UI.ShowBank(_price.Kind));
            }
        }

        private void UpdateLocalization()
        {
        }
    }
}
