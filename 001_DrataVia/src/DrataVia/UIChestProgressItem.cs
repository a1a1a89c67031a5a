/*
 * Shows progress toward the VIP chest: a slider and a "count/price" label compare the player's VIP
 * chest count with the VIP chest price, and the open button appears only once the count reaches
 * that price. The open button buys the product "chest_" plus this item's kind with virtual
 * currency and, on success, brings up the chest view in fast-open mode; the preview button opens
 * the normal view. Start wires localization and then Init, which sets the slider range before the
 * first UpdateProgress and refreshes on every player-data update.
 */
using Common.Models;
using Common.Models.Results;
using Warship.Models.Prices;
using System;
using UnityEngine;
using UnityEngine.UI;
using UIEnums = DrataVia.UIEnums;

namespace DrataVia {
    public class UIChestProgressItem : MonoBehaviour {
        [SerializeField]
        protected ChestsType _type;
        [SerializeField]
        protected Button _openBtn;
        [SerializeField]
        private Button _previewBtn;
        [SerializeField]
        private GameObject _unactiveBtn;
        [SerializeField]
        private Slider _progress;
        [SerializeField]
        private Text _progressTxt;
        protected string _kind;

        protected Localization _localization;
        /// <summary>
        /// VIP chest price, read once in Init; it is both the slider maximum and the threshold for
        /// the open button.
        /// </summary>
        private int progressPrice;

        private void Start() {
            _localization = Boot.Localization;
            _localization.OnChanged += new Action(UpdateLocalization);
            UpdateLocalization();
            Init();
        }

        protected virtual void Init() {
            App.UIManager.Bind(_previewBtn, UIEnums.UIChestProgressItem_PreviewInit, () => {
                App.UI.ChestView.Init(_type);
            });
            switch (_type) {
                case ChestsType.bronze:
                    _kind = "bronze";
                    break;
                case ChestsType.silver:
                    _kind = "silver";
                    break;
                case ChestsType.gold:
                    _kind = "gold";
                    break;
                case ChestsType.vip:
                    _kind = "vip";
                    break;
            }
            App.UIManager.Bind(_openBtn, UIEnums.UIChestProgressItem_OpenInit, () => {
                App.BuyController.BuyProductForVirtual("chest_" + _kind,
                    (result) => {
                        if (result.Success) {
                            App.UI.ChestView.Init(_type, true);
                        } else {
                            Debug.LogError("Could not buy Chest " + _kind + ", reason = " + result.Message);
                        }
                    });
            });

            // The price always comes from the "vip" chest whatever _type is, and must be a
            // ChestPrice since its Value is read without a null check.
            ChestPrice chestPrice = (App.Backend.Chests["vip"].Price as ChestPrice);
            progressPrice = chestPrice.Value;

            _progress.maxValue = progressPrice;

            UpdateProgress();
            // Runs on every player-data update, whatever the path. The this != null test uses
            // Unity's overloaded equality, which is false for a destroyed component, so events
            // after destruction do nothing.
            App.Backend.PlayerData.OnUpdate += (remain) => {
                if (this != null) {
                    UpdateProgress();
                }
            };
        }

        private void UpdateProgress() {
            int count = App.Backend.PlayerData.Player.Chests.Vip;
            // At or above the price the label is capped, e.g. price 100 and count 130 shows
            // "100/100".
            if (count >= progressPrice) {
                _progressTxt.text = progressPrice + "/" + progressPrice;
                _unactiveBtn.SetActive(false);
                _openBtn.gameObject.SetActive(true);
            } else {
                _progressTxt.text = count + "/" + progressPrice;
                _unactiveBtn.SetActive(true);
                _openBtn.gameObject.SetActive(false);
            }
            // A nonzero count under 45 is drawn as 45, e.g. 3 puts the slider at 45 while the
            // label reads 3/price; 0 stays empty.
            _progress.value = count < 45 && count != 0 ? 45 : count;
        }

        private void UpdateLocalization() {
        }
    }
}
