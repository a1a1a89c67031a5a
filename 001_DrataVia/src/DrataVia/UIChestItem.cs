/*
 * Shows one chest type's entry with a badge counting how many of that chest the player holds; its
 * preview and open buttons both bring up the chest view for that type, the open one in fast-open
 * mode. Awake adds the instance to a shared static count, loads the localized badge template, then
 * runs Init, and OnDestroy undoes the subscriptions and the count. The badge is refreshed from
 * player data whenever an update names this chest's path, and subclasses can react through the
 * OnUpdateRemain hook.
 */
using Common.Models;
using System;
using Common.Models.Results;
using UnityEngine;
using UnityEngine.UI;
using Warship.Models.Prices;

namespace DrataVia {
    public class UIChestItem : MonoBehaviour {
        /// <summary>
        /// Instances between Awake and OnDestroy, shared by all chest items; Init passes it as the
        /// last argument of each Bind.
        /// </summary>
        private static int _count;
        public static int Count {
            get {
                return _count;
            }
        }

        /// <summary>
        /// Empty hook run at the end of every UpdateRemian, after _remain and the badge are set.
        /// </summary>
        protected virtual void OnUpdateRemain() {
        }

        protected virtual void Init() {
            App.UIManager.Bind(_previewBtn, UIEnums.UIChestItem_PreviewInit, () => {
                App.UI.ChestView.Init(_type);
            }, Count);
            // Sets the name and player-data path for this type, e.g. gold gets "chests/gold",
            // which OnPlayerDataUpdate compares against.
            switch (_type) {
                case ChestsType.bronze:
                    _kind = "bronze";
                    _remainPath = "chests/bronze";
                    break;
                case ChestsType.silver:
                    _kind = "silver";
                    _remainPath = "chests/silver";
                    break;
                case ChestsType.gold:
                    _kind = "gold";
                    _remainPath = "chests/gold";
                    break;
                case ChestsType.vip:
                    _kind = "vip";
                    _remainPath = "chests/vip";
                    break;
                default:
                    _remain = 0;
                    break;
            }
            App.UIManager.Bind(_openBtn, UIEnums.UIChestItem_OpenInit, () => {
                App.UI.ChestView.Init(_type, true);
            }, Count);
            // Reads the count once now, since the subscription below fires only on later updates.
            UpdateRemian();
            App.Backend.PlayerData.OnUpdate += OnPlayerDataUpdate;
        }

        [SerializeField]
        protected ChestsType _type;
        [SerializeField]
        protected Button _openBtn;
        [SerializeField]
        private Button _previewBtn;
        [Space(5)]
        [SerializeField]
        private GameObject _remains;
        [SerializeField]
        private Text _remainsTxt;
        protected string _kind;
        protected int _remain;

        /// <summary>
        /// Player-data path whose updates refresh the badge.
        /// </summary>
        private string _remainPath;

        [SerializeField]
        private string _remainLocCode;
        protected Localization _localization;
        /// <summary>
        /// Localized badge template; {0} is filled with the count.
        /// </summary>
        private string _remianTxtLoc;

        private void Awake() {
            _count++;
            _localization = Boot.Localization;
            // UpdateLocalization runs before Init so the template is loaded before UpdateRemian
            // formats with it; _remain is still 0 here.
            _localization.OnChanged += new Action(UpdateLocalization);
            UpdateLocalization();
            Init();
        }

        private void OnDestroy() {
            App.Backend.PlayerData.OnUpdate -= OnPlayerDataUpdate;
            // Removing a new delegate works because delegates with the same target and method
            // compare equal.
            _localization.OnChanged -= new Action(UpdateLocalization);
            _count--;
        }

        private void OnPlayerDataUpdate(string path) {
            // Updates for other paths, such as another chest type's, are ignored.
            if (_remainPath != path) {
                return;
            }
            UpdateRemian();
        }

        private void UpdateRemian() {
            switch (_type) {
                case ChestsType.bronze:
                    _remain = App.Backend.PlayerData.Player.Chests.Bronze;
                    break;
                case ChestsType.silver:
                    _remain = App.Backend.PlayerData.Player.Chests.Silver;
                    break;
                case ChestsType.gold:
                    _remain = App.Backend.PlayerData.Player.Chests.Gold;
                    break;
                case ChestsType.vip:
                    _remain = App.Backend.PlayerData.Player.Chests.Vip;
                    break;
                default:
                    _remain = 0;
                    break;
            }
            // A count of 3 shows the badge with 3 placed in the template; zero or less hides it.
            if (_remain > 0) {
                _remains.SetActive(true);
                _remainsTxt.text = string.Format(_remianTxtLoc, _remain);
            } else {
                _remains.SetActive(false);
            }
            OnUpdateRemain();
        }

        private void UpdateLocalization() {
            // Re-formats with the last known count so a language change shows at once.
            _remianTxtLoc = _localization.Get(_remainLocCode);
            _remainsTxt.text = string.Format(_remianTxtLoc, _remain);
        }
    }
}
