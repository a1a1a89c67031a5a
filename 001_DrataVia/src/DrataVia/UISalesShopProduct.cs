/*
 * Offer card for a sale bundle bought through an external store. It hides itself when the
 * product's condition fails, both at start and on every player data update. The bundle's AndReward
 * decides the layout. With several rewards, a ship reward fills the main name, rank and category
 * icon, and every other reward becomes a spawned side item. With a single reward, the card shrinks
 * to a fixed width and the reward's value goes into the localized title. Prices and the bonus
 * label are filled in the same pass.
 */
using Common.Models.Reward;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UISalesShopProduct : UIExternalBuyObject
    {
        [SerializeField]
        private bool _special;

        [SerializeField]
        private GameObject _specialBorder;
        [SerializeField]
        private GameObject _specialText;

        [SerializeField]
        private Image _mainImage;
        [SerializeField]
        private Text _mainName;

        [SerializeField]
        private Image _mainRangImage;
        [SerializeField]
        private Text _mainRang;

        [SerializeField]
        private GameObject _additional;
        [SerializeField]
        private Transform _additionalList;

        [SerializeField]
        private Text _price;
        [SerializeField]
        private Text _oldPrice;

        [SerializeField]
        private Text _bonusView;

        [SerializeField]
        private GameObject _shipInfo;
        [SerializeField]
        private GameObject _shipPremium;

        private bool _ship;
        void Start()
        {
            Init();
        }

        protected override void Init()
        {
            base.Init();
            if (!_product.GetConditionResult())
            {
                gameObject.SetActive(false);
                return;
            }
            App.Backend.PlayerData.OnUpdate += (path) => {
                if (!_product.GetConditionResult())
                {
                    // Unity's overloaded null check catches a card that was destroyed while this
                    // handler can still be called.
                    if (this!=null)
                        gameObject.SetActive(false);
                    return;
                }
            };

            _localization.OnChanged += UpdateLocalization;
            UpdateLocalization();
            _price.text = _product.localizedPriceString;
            // Shows the price before the bonus: 10 with a 50% bonus gives 10 × 1.5 = 15.
            _oldPrice.text = Math.Round((int)_product.localizedPrice * (1f+_product.GetBonus()*0.01f)).ToString();

            _shipInfo.SetActive(false);
            _shipPremium.SetActive(false);
            _specialBorder.SetActive(_special);
            _specialText.SetActive(_special);

            var reward = _product.GetReward() as IRewardView;

            var rList = reward as AndReward;
            _shipInfo.SetActive(true);
            if (rList.Rewards.Count > 1)
            {
                for (int i = 0; i < rList.Rewards.Count; i++)
                {
                    var rItem = rList.Rewards[i] as IRewardView;
                    // A reward whose kind is "ship" uses its value as the key into
                    // App.Backend.Ships. The rank text, category sprite and premium badge all come
                    // from that ship.
                    if (rItem.GetKind() == "ship") {
                        _ship = true;
                        var ship  = App.Backend.Ships[rItem.GetValue()];
                        _mainName.text = rItem.GetDescription();

                        _mainRang.text = Utils.GetRankText(ship.Rank);
                        _mainRangImage.sprite = App.ViewData.ShipType(ship.Category).left;
                        if (ship.Premium)
                        {
                            _shipPremium.SetActive(true);
                        }
                    } else
                    {
                        var item = Boot.Spawn<UIAdditionalSalesItem>(_additionalList);
                        item.Init(rItem.GetIcon(), rItem.GetValue(), rItem.GetKind());
                    }
                }
                // Without a ship reward, the title falls back to the "bank_sale_" key built from
                // the product id, and the rank widgets are hidden.
                if (!_ship)
                {
                    _mainName.text = _localization.Get("bank_sale_" + _product.id);
                    _localization.OnChanged += () =>
                    {
                        _mainName.text = _localization.Get("bank_sale_" + _product.id);
                    };

                    _mainRang.gameObject.SetActive(false);
                    _mainRangImage.gameObject.SetActive(false);
                }
            }
            else
            {
                reward = rList.Rewards[0] as IRewardView;

                _additional.SetActive(false);
                // With the additional-rewards panel hidden only the main block remains, so the
                // card is narrowed to a width of 412 and keeps its height.
                gameObject.GetComponent<RectTransform>().sizeDelta =new Vector2(412, gameObject.GetComponent<RectTransform>().sizeDelta.y);
                _mainName.text = string.Format(_localization.Get("bank_sale_" + _product.id), reward.GetValue().ToString());
                _localization.OnChanged += () =>
                {
                    _mainName.text = string.Format(_localization.Get("bank_sale_" + _product.id), reward.GetValue().ToString());
                };

                _mainRang.gameObject.SetActive(false);
                _mainRangImage.gameObject.SetActive(false);
            }

            // The card's order among its siblings follows the product's sort value.
            transform.SetSiblingIndex(_product.item.Sort);
        }

        private void UpdateLocalization()
        {
            // The bonus label format takes the bonus percentage as {0}.
            _bonusView.text = string.Format(_localization.Get("bank_sales_bonus"),_product.GetBonus());
        }
    }
}
