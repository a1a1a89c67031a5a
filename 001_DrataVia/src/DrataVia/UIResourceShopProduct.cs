/*
 * Shop entry for a resource pack bought through an external store. It shows the store's localized
 * price string and the resource amount. When the product carries a positive bonus, it also shows
 * the price scaled up by that percentage.
 */
using Common.Models.Reward;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIResourceShopProduct : UIExternalBuyObject
    {
        [SerializeField]
        private Text _priceTxt;
        [SerializeField]
        private Text _offerTxt;
        [SerializeField]
        private GameObject _bonusObj;
        [SerializeField]
        private Text _bonusTxt;

        private int _bonus;
        void Start()
        {
            Init();
        }


        protected override void Init()
        {
            base.Init();

            _bonusObj.SetActive(false);
            
            _bonus = _product.GetBonus();
            if (_bonus > 0)
            {
                _bonusObj.SetActive(true);
                // The price is truncated to an integer before scaling. For example, 4.99 with a
                // 20% bonus gives 4 × 1.2 = 4.8, which is shown as 5.
                _bonusTxt.text = Math.Round((int)_product.localizedPrice * (1f+_bonus*0.01f)).ToString();
            }
            else
            {
                _bonusObj.SetActive(false);
            }
            _priceTxt.text = _product.localizedPriceString;
            var rColdCounter = _product.GetReward() as ResourceReward;
            _offerTxt.text = rColdCounter.Value.ToString();
        }

        private void UpdateLocalization()
        {

        }
    }
}
