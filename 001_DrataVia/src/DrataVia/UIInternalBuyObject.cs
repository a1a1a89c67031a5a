/*
 * Buy button for in-game-currency items: Init finds the market order by _codeName and keeps its
 * price; Buy checks funds, buys through BuyController, logs analytics and calls the completion
 * callback once the backend answers, or falls back to a silver exchange or the bank.
 */
using System;
using Common.Models.Price;
using UnityEngine;
using UnityEngine.Events;
using Warship.Models.Data.Market;
using Warship.Rest.Contracts.Common;

namespace DrataVia
{
    public class UIInternalBuyObject : UIBuyObject
    {
        protected ShopItem _product;
        protected GameObject _noMoneyPopUp;
        protected MoneyPrice _price;
        protected Localization _localization;

        protected override void Init()
        {
            _localization = Boot.Localization;
            try
            {
                // Any exception from the lookup hides the object and is replaced by one naming the
                // item, so base.Init is skipped and the button stays unbound.
                _product = App.Backend.Orders[_codeName];
            }
            catch
            {
                gameObject.SetActive(false);
                throw new Exception("Item " + _codeName + " not found in Market. I'm Game object by name : " +
                                    gameObject.name);
            }

            _price = _product.Price as MoneyPrice;
            base.Init();
        }

        protected override void Buy(Action buyCompleteAction)
        {
            if (_price.Check(App.Backend.PlayerData))
            {
                // This is a direct cast, so it throws if the reward does not implement
                // IRewardView.
                var rewardView = (IRewardView) _product.Reward;
                // Example: Type money with kind gold gives buy/money/gold.
                string path = "buy/" + _product.Reward.Type + "/" + rewardView?.GetKind();
                App.BuyController.BuyProductForVirtual(_codeName, result =>
                {
                    if (result.Success)
                    {
                        AnalyticsData.ChangeMoney(path,
                            _product.Reward.Type == "money" ? "convert" : "buy",
                            _price,
                            gameObject.name);

                        // Money rewards are logged as 'convert' for the spend and again as 'buy'
                        // with the received amount negated.
                        if (_product.Reward.Type == "money")
                        {
                            var newPrice = new MoneyPrice()
                            {
                                Kind = rewardView?.GetKind(),
                                Value = -rewardView.GetValue()
                            };

                            AnalyticsData.ChangeMoney(path,
                                "buy",
                                newPrice,
                                gameObject.name);
                        }
                    }

                    // Runs whether the purchase succeeded or not.
                    buyCompleteAction?.Invoke();
                });
            }
            else NotEnoughMoney(buyCompleteAction);
        }

        protected virtual void NotEnoughMoney(Action notEnoughMoneyCompleted)
        {
            // Only a silver shortfall offers a gold exchange, which then retries Buy with the same
            // callback; the bank path never invokes the callback.
            if (_price.Kind == "silver")
            {
                //обменять золото на серебро
                App.UI.ShowMoneyExchangePopup(_price.Value, ExchangePriceType.Gold, ExchangePriceType.Silver,
                    (result) =>
                    {
                        if (result)
                            Buy(notEnoughMoneyCompleted);
                    });
            }
            else
            {
                App.UI.DialogWindow.ShowMessageLink(
                    _localization.Get("popup_nomoney_description"),
                    _localization.Get("popup_nomoney_ref"), () => App.UI.ShowBank(_price.Kind));
            }
        }
    }
}
