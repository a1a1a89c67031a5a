/*
 * Buy button for real-money products looked up by _codeName in App.Purchaser.
 */
using System;
using UnityEngine;
using Warship.Models.Data.Market;

namespace DrataVia
{
    public class UIExternalBuyObject : UIBuyObject
    {
        protected ProductData _product;
        protected Localization _localization;

        protected override void Init()
        {
            _localization = Boot.Localization;
            _product = App.Purchaser.GetData(_codeName);
            // A missing product hides the object and throws before base.Init runs, so the button
            // is never bound.
            if (_product == null)
            {
                gameObject.SetActive(false);
                throw new Exception("Product " + _codeName + " not found in Purchaser. I'm Game object by name : " +
                                    gameObject.name);
            }

            base.Init();
        }

        protected override void Buy(Action onuy)
        {
            var buyController = App.BuyController;
            // The callback argument is neither passed on nor invoked here.
            buyController.BuyProductForReal(_product);
        }
    }
}
