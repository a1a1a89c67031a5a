/*
 * Shop entry for a consumable picked by the serialized _type: hull planks, sailcloth, a speed buff
 * or bombs. Init reads the price and reward size and looks up the consumable's amount and duration
 * for the description. It then subscribes to localization changes. UpdateRemains maps _type to the
 * matching player counter and runs on init, on each re-enable and after a purchase.
 * UpdateLocalization rebuilds the name, the description and the remaining-count format.
 */
using Common.Models.Reward;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIConsumableShopItem : UIInternalBuyObject
    {
        [SerializeField]
        private Text _priceTxt;
        [SerializeField]
        private Text _offerNameTxt;
        [SerializeField]
        private Text _descriptionTxt;
        [SerializeField]
        private Text _remainsTxt;
        [SerializeField]
        private _consumableType _type;

        [Header("Localization")]
        [SerializeField]
        private string _descriptionLocCode;
        [SerializeField]
        private string _nameLocCode;
        [SerializeField]
        private string _remainLocCode;

        private IRewardView _reward;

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
            // Skips the first OnEnable, which Unity runs before Start, because the remaining-count
            // format is only loaded during Init.
            if (!_init)
                return;

            UpdateRemains();
        }

        void OnDestroy()
        {
            // The handler is only attached in Init, so an object destroyed before initializing has
            // nothing to detach.
            if (_init)
                _localization.OnChanged -= UpdateLocalization;
        }

        protected override void Init()
        {
            base.Init();

            _reward = _product.Reward as IRewardView;
            _priceTxt.text = _price.Value.ToString();
            _count = _reward.GetValue()  > 1 ? _reward.GetValue() .ToString() : "";

            if (_type != _consumableType.Bombs)
            {
                // Takes the first consumable whose name contains the reward kind. Bombs skip this
                // lookup and keep amount and duration at zero.
                var consumable = App.Backend.Resources.Consumables.Find(x => x.Name.Contains(_reward.GetKind()));
                _amount = consumable.Amount;
                _duration = consumable.Duration;
            }

            _localization.OnChanged += UpdateLocalization;
            UpdateLocalization();
            UpdateRemains();
            _init = true;
        }

        protected override void Buy(Action buyCompleteAction)
        {
            base.Buy(UpdateRemains);
        }

        private void UpdateRemains()
        {
            // Each type reads its own field of the player's data: planks, sailcloth and speed buff
            // from Consumables, bombs from Ammo.
            switch (_type)
            {
                case _consumableType.RepeatHull:
                    _remain = App.Backend.PlayerData.Player.Consumables.Plank;
                    break;
                case _consumableType.RepeatSail:
                    _remain = App.Backend.PlayerData.Player.Consumables.Sailcloth;
                    break;
                case _consumableType.SpeedBuff:
                    _remain = App.Backend.PlayerData.Player.Consumables.SpeedBuff;
                    break;
                case _consumableType.Bombs:
                    _remain = App.Backend.PlayerData.Player.Ammo.Bomb;
                    break;
                default:
                    // Any value outside the four listed cases shows zero remaining.
                    _remain = 0;
                    break;
            }
            _remainsTxt.text = string.Format(_remianTxtLoc, _remain);
        }

        private void UpdateLocalization()
        {
            var locDescription = _localization.Get(_descriptionLocCode);
            if (_type != _consumableType.Bombs)
            {
                // The description format receives amount as {0} and duration as {1}. The bombs
                // text is used unformatted.
                _descriptionTxt.text = string.Format(locDescription, _amount, _duration);
            }
            else
            {
                _descriptionTxt.text = locDescription;
            }

            _offerNameTxt.text = _count +" "+ _localization.Get(_nameLocCode);
            _remianTxtLoc = _localization.Get(_remainLocCode);
            _remainsTxt.text = string.Format(_remianTxtLoc, _remain);
        }

        private enum _consumableType
        {
            RepeatHull,
            RepeatSail,
            SpeedBuff,
            Bombs
        }
    }
}
