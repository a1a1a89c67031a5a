/*
 * Shop entry for bomb ammo bought with in-game currency. Init fills in the price and the offer
 * name from the product, subscribes to localization changes and shows how many bombs the player
 * holds. That count is read again from player data whenever the item is re-enabled and after each
 * purchase, and it is re-formatted whenever the language changes.
 */
using Common.Models.Reward;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIAmmoShopItem : UIInternalBuyObject
    {
        [SerializeField]
        private Text _priceTxt;
        [SerializeField]
        private Text _offerNameTxt;
        [SerializeField]
        private Text _remainsTxt;

        [Header("Localization")]
        [SerializeField]
        private string _nameLocCode;
        [SerializeField]
        private string _remainLocCode;

        private Warship.Models.Rewards.AmmoReward _reward;

        private bool _init = false;

        private int _remain;
        private int _amount;
        private int _duration;
        private string _count;
        private string _remianTxtLoc;

        void Start()
        {
            Init();
        }

        void OnEnable()
        {
            // Unity runs OnEnable before the first Start, when _remianTxtLoc is still null and
            // string.Format would throw, so the flag skips that first call.
            if (!_init)
                return;
            UpdateRemains();
        }

        protected override void Init()
        {
            base.Init();

            _reward = _product.Reward as Warship.Models.Rewards.AmmoReward;
            _priceTxt.text = _price.Value.ToString();
            // A reward of 5 gives "5", so the name reads "5 <name>", while a single bomb gives an
            // empty prefix.
            _count = _reward.Value > 1 ? _reward.Value.ToString() : "";

            _localization.OnChanged += UpdateLocalization;
            UpdateLocalization();
            UpdateRemains();
            _init = true;
        }

        protected override void Buy(Action buyCompleteAction)
        {
            // UpdateRemains is passed as the completion callback so the bomb counter refreshes
            // once the purchase finishes.
            base.Buy(UpdateRemains);
        }

        private void UpdateRemains()
        {
            _remain = App.Backend.PlayerData.Player.Ammo.Bomb;
            _remainsTxt.text = string.Format(_remianTxtLoc, _remain);
        }

        private void UpdateLocalization()
        {
            _offerNameTxt.text = _count+" "+ _localization.Get(_nameLocCode);
            _remianTxtLoc = _localization.Get(_remainLocCode);
            _remainsTxt.text = string.Format(_remianTxtLoc, _remain);
        }
    }
}
