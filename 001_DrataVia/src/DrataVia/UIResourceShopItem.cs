/*
 * Shop entry for a resource pack priced in in-game currency. After base initialization it shows
 * the price and the resource amount taken from the product's ResourceReward.
 */
using Common.Models.Reward;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIResourceShopItem : UIInternalBuyObject
    {
        [SerializeField]
        private Text _priceTxt;
        [SerializeField]
        private Text _offerTxt;

        void Start()
        {
            Init();
        }

        protected override void Init()
        {
            base.Init();

            _priceTxt.text = _price.Value.ToString();
            var rColdCounter = _product.Reward as ResourceReward;
            _offerTxt.text = rColdCounter.Value.ToString();
        }
    }
}
