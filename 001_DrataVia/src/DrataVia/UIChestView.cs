/*
 * Runs the chest-opening popup. Init resets the widgets, loads the chest's sprites and roulette
 * reward, builds a reward strip and, for a normal open, a preview list through ViewReward, shows
 * the popup, then either opens at once or sets up buttons by chest type in InitNormalOpen. Opening
 * fires the animator's "OpenChestFast" trigger; Spin, called from StartSpinAnimationEvent, asks
 * the backend to open the chest, and SpinCallback shows the won reward and starts Spiner, which
 * slides the strip to the won item before the "Reward" trigger. OnHide clears the per-open state
 * so the next Init can run.
 */
using Common.Models;
using Common.Models.Price;
using Common.Models.Reward;
using Common.Models.Results;
using System;
using System.Collections;
using System.Collections.Generic;
using UIEnums = DrataVia.UIEnums;
using UnityEngine;
using UnityEngine.UI;
using Warship.Models.Prices;
using Warship.Models.Rewards;
using Warship.Rest.Contracts.Common;

namespace DrataVia {
    public class UIChestView : BaseUICloseable {
        [SerializeField]
        private Vector2 _showAdditionalMinMax = Vector2.zero;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private Button _backButton;
        [SerializeField]
        private Button _buyButton;
        [SerializeField]
        private Button _getButton;
        [SerializeField]
        private Text _header;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Button _openButton;
        [SerializeField]
        private Image _openStage1;
        [SerializeField]
        private Image _openStage2;
        [SerializeField]
        private Image _openStage3;
        [SerializeField]
        private GameObject _openUnactiveButton;
        [SerializeField]
        private Text _openUnactiveButtonText;
        [SerializeField]
        private GameObject _pointInfo;
        [SerializeField]
        private Text _pointInfoTxt;
        [SerializeField]
        private Transform _previewContent;
        [SerializeField]
        private Text _price;
        [SerializeField]
        private Image _priceIcon;
        [SerializeField]
        private Slider _progress;
        [SerializeField]
        private Text _progressTxt;
        [SerializeField]
        private GameObject _resultResources;
        [SerializeField]
        private Text _resultResourcesTypeTxt;
        [SerializeField]
        private Text _resultResourcesValueTxt;
        [SerializeField]
        private GameObject _resultSpecial;
        [SerializeField]
        private Text _resultSpecialValueTxt;
        [SerializeField]
        private Image _rewardImage;
        [SerializeField]
        private Transform _rewardLine;
        [SerializeField]
        private Button _skipButton;
        /// <summary>
        /// The ship reward's target copy in the strip, set by ViewReward and moved by SpinCallback.
        /// </summary>
        private RectTransform _additionalItem;
        /// <summary>
        /// Set by Init and cleared only in OnHide, so further Init calls while the popup is open
        /// are ignored.
        /// </summary>
        private bool _init;
        private Localization _localization;
        /// <summary>
        /// Threshold drawn from _showAdditionalMinMax; _showCnt counts spins toward it and resets
        /// when it is reached.
        /// </summary>
        private int _showAdditionalCnt;
        private RectTransform _rtRewardLine;
        private int _showCnt;
        private Coroutine _coroutine;
        /// <summary>
        /// Keyed by full type id: icon, sizes and the value range; filled by ViewReward and looked
        /// up by SpinCallback with the ids the backend returns.
        /// </summary>
        private Dictionary<string, ResourceViewData> _resorceViewData = new Dictionary<string, ResourceViewData>();
        private bool _fastOpen;

        /// <summary>
        /// For each reward id, the fourth of its five strip copies, where the spin stops.
        /// </summary>
        private Dictionary<string, UIChestContentPrfb> _rewardItemList = new Dictionary<string, UIChestContentPrfb>();
        private List<UIChestContentPreviewPrfb> _rewardsPreviewsViews = new List<UIChestContentPreviewPrfb>();
        /// <summary>
        /// The other strip copies, kept only for despawning.
        /// </summary>
        private List<UIChestContentPrfb> _rewardLineCopies = new List<UIChestContentPrfb>();
        private ChestsType _type;
        private string _kind;

        private RouletteReward _rouletteData;

        /// <summary>
        /// Rewards spawned into the strip so far; SpawnRewardItem uses it to space the copies.
        /// </summary>
        private int _viewCount;

        /// <summary>
        /// Passed to the backend OpenChest call and set back to false by every SpinCallback.
        /// </summary>
        public bool force = false;

        public void Init(ChestsType type, bool fastOpen = false, bool _force = false) {
            if (_init) {
                return;
            }
            _init = true;
            _type = type;
            _fastOpen = fastOpen;
            force = _force;
            // FullReset hides all buttons; the fast path or InitNormalOpen then decides which
            // reappear.
            FullReset();
            int remain = 0;
            switch (_type) {
                case ChestsType.bronze:
                    _kind = "bronze";
                    remain = App.Backend.PlayerData.Player.Chests.Bronze;
                    break;
                case ChestsType.gold:
                    _kind = "gold";
                    remain = App.Backend.PlayerData.Player.Chests.Gold;
                    break;
                case ChestsType.silver:
                    _kind = "silver";
                    remain = App.Backend.PlayerData.Player.Chests.Silver;
                    break;
                case ChestsType.vip:
                    _kind = "vip";
                    remain = App.Backend.PlayerData.Player.Chests.Vip;
                    break;
            }
            _header.text = _localization.Get("popup_open_chest_" + _kind);
            // At least four sprites are needed: index 0 for the icon and 1 to 3 for the opening
            // stages.
            SetupStates(App.ViewData.GetChestUIStates("chest_" + _kind));
            _rouletteData = App.Backend.Chests[_kind].Reward as RouletteReward;
            ViewReward(_rouletteData, !fastOpen);
            Show();
            // Fast open follows the open button's steps: a bronze chest first claims the
            // commercial reward with an empty callback, then OpenChest starts the animation.
            if (fastOpen) {
                if (_type == ChestsType.bronze) {
                    App.Backend.RewardForCommercial(
                        _ =>  { }
                    );
                }
                OpenChest();
            } else {
                InitNormalOpen(remain);
            }
            // The strip returns to its origin so Spiner's target is measured from zero.
            _rtRewardLine.anchoredPosition = Vector2.zero;
        }

        protected override void OnHide() {
            // Strip and preview items are despawned by the Get, back and no-money handlers; here
            // only the lookups are emptied, and _viewCount restarts so a new strip is spaced
            // afresh.
            _coroutine = null;
            _rouletteData = null;
            Boot.OnSecondTick -= UpdateTimer;
            App.UIManager.UnBind(UIEnums.UIChestView_RewardForCommercial);
            App.UIManager.UnBind(UIEnums.UIChestView_BuyButton);
            _buyButton.onClick.RemoveAllListeners();
            _resorceViewData.Clear();
            _rewardItemList.Clear();
            _viewCount = 0;
            _init = false;
        }

        protected override void OnShow() {
            // The back button is offered only when App.MapBattle is null.
            _backButton.gameObject.SetActive(App.MapBattle == null);
        }

        protected override void OnSpawn() {
            _localization = Boot.Localization;
            // Bindings are made once per spawn, so their handlers read whatever _type and _kind
            // the latest Init set.
            if (_backButton != null) {
                App.UIManager.Bind(_backButton, UIEnums.UIChestView_BackHide, () => {
                    HandleBackButton();
                    Hide();
                });
            }
            App.UIManager.Bind(_getButton, UIEnums.UIChestView_Get, () => {
                // Money display updates, paused by Spin, resume once the reward is taken.
                App.UI.PauseMoneyUpdate = false;
                DespawnItems();
                Hide();
            });
            App.UIManager.Bind(_skipButton, UIEnums.UIChestView_Skip, () => {
                // Skip jumps the animator to the fast reward state and stops the spin, so Spiner's
                // own "Reward" trigger never fires.
                _animator.SetTrigger("RewardFast");
                if (_coroutine != null) {
                    StopCoroutine(_coroutine);
                }
            });
            App.UIManager.Bind(_openButton, UIEnums.UIChestView_OpenButton, OpenChestAction);
            _rtRewardLine = _rewardLine.GetComponent<RectTransform>();
            // First threshold; SpinCallback redraws it each time it moves the ship item.
            _showAdditionalCnt = (int)UnityEngine.Random.Range(_showAdditionalMinMax.x, _showAdditionalMinMax.y + 1f);
        }

        private void HandleBackButton() {
            App.UI.PauseMoneyUpdate = false;
            DespawnItems();
        }

        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e) {
            // Items are despawned before the base class handles the hardware back press.
            HandleBackButton();
            base.HandleHardwareBackButton(sender, e);
        }

        private void SetupStates(Sprite[] states) {
            _icon.sprite = states[0];
            _openStage1.sprite = states[1];
            _openStage2.sprite = states[2];
            _openStage3.sprite = states[3];
        }

        private void OpenChestAction() {
            if (_type == ChestsType.bronze) {
                App.Backend.RewardForCommercial(
                    _ => { }
                );
            }
            // The button is made non-interactable so a second tap is ignored; FullReset re-enables
            // it on the next Init.
            _openButton.interactable = false;
            OpenChest();
        }

        private void BuyChest(MoneyPrice price) {
            // With enough money the buy button is locked and the chest is bought from the "orders"
            // market; only a successful result logs the spend and opens the chest.
            if (price.Check(App.Backend.PlayerData)) {
                _buyButton.interactable = false;
                App.Backend.Actions.Market.BuyItem(App.Backend.PlayerData, "orders", "chest_" + _kind, result => {
                    if (result.Success) {
                        AnalyticsData.ChangeMoney("buy/chest/" + _kind, "buy", price, name);
                        OpenChest();
                    }
                });
            } else if (price.Kind == "silver") {
                // Short on silver: the exchange popup turns gold into silver for the price, and on
                // success BuyChest runs again, checking the balance anew.
                App.UI.ShowMoneyExchangePopup(price.Value, ExchangePriceType.Gold, ExchangePriceType.Silver, (result) => {
                    if (result) {
                        BuyChest(price);
                    }
                });
            } else {
                // Any other currency: a no-money message links to the bank for that currency, and
                // the popup closes.
                App.UI.DialogWindow.ShowMessageLink(_localization.Get("popup_nomoney_description"),
                    _localization.Get("popup_nomoney_ref"),
                    () => {
                        App.UI.ShowBank(price.Kind);
                    });
                DespawnItems();
                Hide();
            }
        }

        private void FullReset() {
            _previewContent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            _rewardLine.gameObject.SetActive(true);
            _buyButton.interactable = true;
            _openButton.interactable = true;
            _buyButton.gameObject.SetActive(false);
            _openButton.gameObject.SetActive(false);
            _getButton.gameObject.SetActive(false);

            _resultSpecial.SetActive(false);
            _resultResources.SetActive(false);
            _progress.gameObject.SetActive(false);
            _pointInfo.SetActive(false);

            _openUnactiveButton.SetActive(false);
        }

        private void DespawnItems() {
            // Target copies, other strip copies and previews are each despawned, then their list
            // is emptied.
            foreach (var item in _rewardItemList) {
                item.Value.Despawn();
            }

            _rewardItemList.Clear();
            foreach (var item in _rewardLineCopies) {
                item.Despawn();
            }

            _rewardLineCopies.Clear();
            foreach (var item in _rewardsPreviewsViews) {
                item.Despawn();
            }

            _rewardsPreviewsViews.Clear();
        }

        private void InitNormalOpen(int remain) {
            switch (_type) {
                case ChestsType.bronze:
                    _openUnactiveButton.SetActive(true);
                    IRewardView bonus = App.Backend.Chests[_kind].Bonus as IRewardView;
                    if (bonus != null && bonus.GetValue() > 0) {
                        SetPointInfo(bonus);
                    }
                    // A cooldown under one second shows the open button at once; otherwise the
                    // text shows hours, minutes and seconds, e.g. 1 h 5 min 9 s as "01:05:09", and
                    // UpdateTimer keeps it current.
                    TimeSpan timeSpan = BackendEx.GetBronzeChestCommercialTimeLeft();
                    if (timeSpan.TotalSeconds < 1) {
                        _openButton.gameObject.SetActive(true);
                        _openUnactiveButton.SetActive(false);
                    } else {
                        _openUnactiveButtonText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                        Boot.OnSecondTick += UpdateTimer;
                    }
                    // Chests already held override the cooldown and show the open button.
                    if (remain > 0) {
                        _openButton.gameObject.SetActive(true);
                        _openUnactiveButton.SetActive(false);
                    }
                    break;
                case ChestsType.vip:
                    _progress.gameObject.SetActive(true);
                    // The goal is the VIP chest price, or 0 when that price isn't a ChestPrice.
                    int max = (App.Backend.Chests["vip"].Price as ChestPrice)?.Value ?? 0;
                    int pr = App.Backend.PlayerData.Player.Chests.Vip;
                    _openUnactiveButtonText.text = _localization.Get("popup_open_chest_open");
                    // At or above the goal the label is capped at max/max and the open button
                    // shows; below it the greyed button stays.
                    if (pr >= max) {
                        _progressTxt.text = max + "/" + max;
                        _openButton.gameObject.SetActive(true);
                        _openUnactiveButton.SetActive(false);
                    } else {
                        _progressTxt.text = pr + "/" + max;
                        _openButton.gameObject.SetActive(false);
                        _openUnactiveButton.SetActive(true);
                    }
                    _progress.maxValue = max;
                    // A nonzero count under 20 is drawn as 20, e.g. 5 puts the slider at 20 while
                    // the label reads 5/max.
                    _progress.value = pr < 20 && pr != 0 ? 20 : pr;
                    break;
                // Other chests show bonus points, then a buy button priced from the "chest_" order
                // when none are held, or the open button when at least one is.
                default:
                    IRewardView bonusReward  = App.Backend.Chests[_kind].Bonus as IRewardView;
                    if (bonusReward != null && bonusReward.GetValue() > 0) {
                        SetPointInfo(bonusReward);
                    }
                    if (remain < 1) {
                        MoneyPrice price = App.Backend.Orders["chest_" + _kind].Price as MoneyPrice;
                        _price.text = price?.Value.ToString();
                        _priceIcon.sprite = App.ViewData.GetNamedIcon(price?.Kind);
                        App.UIManager.Bind(_buyButton, UIEnums.UIChestView_BuyButton, () => {
                            BuyChest(price);
                        });
                        _buyButton.gameObject.SetActive(true);
                    } else {
                        _openButton.gameObject.SetActive(true);
                    }
                    break;
            }
        }

        private void SetPointInfo(IRewardView bonus) {
            _pointInfo.SetActive(true);
            // The postfix chosen from the bonus value picks the localized word form; the number
            // sits in a rich-text colour tag.
            string postfix = UIAssistent.GetMultiPrefix(bonus.GetValue());
            _pointInfoTxt.text = "<color=#ffc54f>+" + bonus.GetValue() + "</color> " + Boot.Localization.Get("popup_open_chest_vip_points" + postfix);
        }

        private void OnEnable() {
            // Uses the _fastOpen stored by the latest Init; a fast open skips the reset animation.
            if (!_fastOpen) {
                _animator.SetTrigger("ResetChest");
            }
        }

        private void OpenChest() {
            // Only starts the animation; the backend call comes later in Spin.
            _animator.SetTrigger("OpenChestFast");
            _progress.gameObject.SetActive(false);
            _pointInfo.SetActive(false);
        }

        private UIChestContentPrfb SpawnAdditionalItem(Sprite icon, float width) {
            var item = Boot.Spawn<UIChestContentPrfb>(_rewardLine);
            item.Init(icon, width);
            return item;
        }

        private void SpawnPreviewItem(Sprite icon, string description, float width) {
            var item = Boot.Spawn<UIChestContentPreviewPrfb>(_previewContent);
            item.Init(icon, description, width);
            _rewardsPreviewsViews.Add(item);
        }

        private void SpawnRewardItem(Sprite icon, string key, float width) {
            _viewCount++;
            // Five copies per reward; copy i goes to sibling index i times _viewCount, e.g. 0, 2,
            // 4, 6 and 8 for the second reward, spreading it among earlier copies. Copy 3 is
            // stored as the target under the key.
            for (int i = 0; i <= 5 - 1; i++) {
                var item = Boot.Spawn<UIChestContentPrfb>(_rewardLine);
                item.Init(icon, width);
                item.transform.SetSiblingIndex(i * (_viewCount));
                if (i == 3) {
                    _rewardItemList.Add(key, item);
                } else {
                    _rewardLineCopies.Add(item);
                }
            }
        }

        private void StartSpinAnimationEvent() {
            Spin();
        }

        private void Spin() {
            // Money display updates pause until the Get or back button clears this flag.
            App.UI.PauseMoneyUpdate = true;
            App.Backend.Actions.Chests.OpenChest(App.Backend.PlayerData, _kind, force, SpinCallback);
        }

        private void SpinCallback(ITransactionResult r) {
            // r.Result lists the granted items by id; r.Info holds "reward", the index of the won
            // variant in the roulette.
            var bonus = r.Result;
            Debug.Log(string.Format("SpinCallback result = {0}", r));
            var result = r.Info;
            force = false;
            // Without info or a "reward" entry only an error is logged and no spin starts.
            if (result == null) {
                Debug.LogError("Lags. Try open chest again!");
                return;
            }

            if (!result.ContainsKey("reward")) {
                Debug.LogError("DOESNT CONTAINS REWARD, SORRY(");
                return;
            }

            var rewardVar = (int)Convert.ChangeType(result["reward"], typeof(int));
            var distance = Vector2.zero;

            // Ids containing "chest" are skipped; every other id must be a key ViewReward stored,
            // or the lookups below throw. If several remain, the last sets the spin distance.
            foreach (KeyValuePair<string, object> item in bonus) {
                if (item.Key.Contains("chest")) {
                    continue;
                }

                _rewardImage.sprite = _resorceViewData[item.Key].icon;
                IRewardView value = _rouletteData.GetVariants(App.Backend.PlayerData)[rewardVar].Reward as IRewardView;

                AnalyticsData.ChestOpen(_kind, value.GetFullType() + "/" + value.GetValue());
                if (value.GetType() == "money") {
                    // Money rewards are logged as a spend with the value negated, e.g. a 500
                    // reward as -500.
                    MoneyReward reward = (MoneyReward)value;
                    MoneyPrice moneyPrice = new MoneyPrice {
                        Kind = reward.Kind,
                        Value = -reward.Value,
                        Type = reward.Type
                    };
                    AnalyticsData.ChangeMoney("open_chest/" + _kind, "open_chest", moneyPrice, gameObject.name);
                }

                switch (_resorceViewData[item.Key].kind) {
                    case "ship":
                        _resultSpecial.SetActive(true);
                        _resultSpecialValueTxt.text = _resorceViewData[item.Key].description;
                        break;
                    case "premium":
                        // Premium is a count of seconds: shown as a time, with whole minutes sent
                        // to analytics, e.g. 150 gives 2.
                        int min2 = value.GetValue();
                        string time = UIAssistent.ConvertSecondsToTimeReduction(min2);
                        _resultSpecial.SetActive(true);
                        _resultSpecialValueTxt.text = time;
                        AnalyticsData.PremiumAdd(min2/60);
                        break;
                    default:
                        string postfix = string.Empty;
                        if (value.GetMultiContains()) {
                            postfix = UIAssistent.GetMultiPrefix(value.GetValue());
                        }
                        _resultSpecial.SetActive(true);
                        _resultSpecialValueTxt.text = value.GetValue() + " " + _localization.Get("popup_open_chest_reward_" + value.GetDescription() + postfix);
                        break;
                }

                RectTransform rt = _rewardItemList[item.Key].GetComponent<RectTransform>();
                // Random landing range of half the item's width less 10 either way, e.g. 300 wide
                // gives plus or minus 140, so the stop stays inside the item.
                float offset = rt.sizeDelta.x / 2 - 10;
                distance = rt.anchoredPosition;
                _showCnt++;
                // On the threshold spin, with a ship item present and a non-ship win, the ship
                // item moves beside the target; placed before it, the target shifts right, so the
                // ship's width plus 20 is added to the distance read before the move.
                if (_showCnt == _showAdditionalCnt && _additionalItem != null) {
                    _showCnt = 0;
                    string kind = _resorceViewData[item.Key].kind;
                    if (kind != "ship") {
                        _showAdditionalCnt = (int)UnityEngine.Random.Range(_showAdditionalMinMax.x, _showAdditionalMinMax.y + 1f);
                        if (UnityEngine.Random.Range(0, 2) == 0) {
                            _additionalItem.SetSiblingIndex(rt.GetSiblingIndex());
                            distance.x = distance.x + _additionalItem.sizeDelta.x + 20;
                        } else {
                            _additionalItem.SetSiblingIndex(rt.GetSiblingIndex() + 1);
                        }
                    }
                }
                distance.x += UnityEngine.Random.Range(-offset, offset);
            }
            // The strip moves to minus the target's x, bringing the target to where the strip's
            // origin was.
            _coroutine = StartCoroutine(Spiner(-distance.x));
        }

        private IEnumerator Spiner(float xPos) {
            WaitForEndOfFrame frame = new WaitForEndOfFrame();
            Vector2 bais = new Vector2(xPos, _rtRewardLine.anchoredPosition.y);
            while (Vector2.Distance(_rtRewardLine.anchoredPosition, bais) > 1f) {
                // Each frame covers 1.5 times deltaTime of the remaining gap, about 2.5% at 60
                // fps, so the strip slows as it nears and stops within 1 unit.
                _rtRewardLine.anchoredPosition = Vector2.Lerp(_rtRewardLine.anchoredPosition, bais, 1.5f * Time.deltaTime);
                yield return frame;
            }
            // Reached only when the spin finishes; Skip stops the coroutine first.
            _animator.SetTrigger("Reward");
            _animator.SetBool("AnimBG", true);
            yield return frame;
        }

        /// <summary>
        /// Ticks the cooldown text each second; when it reaches zero, the tick stops and the open
        /// button shows (OpenChestAction claims the ad reward).
        /// </summary>
        private void UpdateTimer(int second) {
            // Time left is re-read from the backend each tick, not counted down here.
            TimeSpan timeSpan = BackendEx.GetBronzeChestCommercialTimeLeft();
            if (timeSpan.TotalSeconds > 0) {
                _openUnactiveButtonText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            } else {
                Boot.OnSecondTick -= UpdateTimer;
                _openButton.gameObject.SetActive(true);
                _openUnactiveButton.SetActive(false);
            }
        }

        private void ViewReward(RouletteReward data, bool preview = false) {
            // A ship reward is moved to the front of data.Rewards, changing that list in place, so
            // it is read first.
            Reward shipReward = data.Rewards.Find((x) => x.Type == "ship");
            if (shipReward != null) {
                data.Rewards.Remove(shipReward);
                data.Rewards.Insert(0, shipReward);
            }

            for (int i = 0; i < data.Rewards.Count; i++) {
                // Each entry must be a WeightReward whose Reward implements IRewardView.
                WeightReward jewel = data.Rewards[i] as WeightReward;
                IRewardView view = jewel.Reward as IRewardView;
                
                string tid = view.GetFullType();
                string resourceKind = view.GetKind();
                int resourceValue = view.GetValue();
                Sprite icon = view.GetIcon();
                string description = view.GetDescription();

                // Rewards sharing a full type id merge into one entry: non-ship values widen its
                // range, e.g. gold 100 and 500 read "100 - 500" in the preview.
                if (_resorceViewData.ContainsKey(tid)) {
                    if (jewel.Reward.Type != "ship") {
                        _resorceViewData[tid].AddValue(resourceValue);
                    }
                } else {
                    // A ship the player already owns, matched by the reward value in Ships, is
                    // left out of the strip and previews.
                    bool containsShip = jewel.Reward.Type == "ship" && App.Backend.PlayerData.Player.Ships.ContainsKey(resourceValue);
                    if (!containsShip) {
                        var res = new ResourceViewData {
                            icon = icon,
                            type = jewel.Reward.Type,
                            kind = resourceKind,
                            description = description,
                            previewSize = 200,
                            rewardSize = 300
                        };
                        _resorceViewData.Add(tid, res);
                        if (jewel.Reward.Type == "ship") {
                            res.previewSize = 200;
                            res.rewardSize = 300;
                        } else {
                            res.previewSize = 100;
                            res.rewardSize = 150;
                            res.AddValue(resourceValue);
                        }
                    }
                }
            }

            foreach (var item in _resorceViewData) {
                SpawnRewardItem(item.Value.icon, item.Key, item.Value.rewardSize);
                if (item.Value.type == "ship") {
                    // This ship copy becomes the item SpinCallback can move.
                    _additionalItem = _rewardItemList[item.Key].GetComponent<RectTransform>();
                }
                if (preview) {
                    SpawnPreviewItem(item.Value.icon, item.Value.GetDescription(), item.Value.previewSize);
                }
            }
        }

        private class ResourceViewData {
            public string description;
            public Sprite icon;
            public string kind;
            public int previewSize;
            public int rewardSize;
            public string type;
            /// <summary>
            /// Start at opposite extremes so the first AddValue sets both.
            /// </summary>
            private int _max = int.MinValue;
            private int _min = int.MaxValue;

            public void AddValue(int value) {
                _min = (_min > value) ? value : _min;
                _max = (_max < value) ? value : _max;
            }

            public string GetDescription() {
                string minText;
                string maxText;
                
                // Premium values are seconds shown as times, ships show their text, others
                // formatted numbers; equal min and max gives one value, otherwise "min - max".
                switch (kind) {
                    case "premium":
                        minText = UIAssistent.ConvertSecondsToTimeReduction(_min);
                        maxText = UIAssistent.ConvertSecondsToTimeReduction(_max);
                        if (_min == _max) {
                            return maxText;
                        }
                        return minText + " - " + maxText;

                    case "ship":
                        return description;

                    default:
                        if (_min == _max) {
                            return UIAssistent.ValueToStringView(_min);
                        }
                        return UIAssistent.ValueToStringView(_min) + " - " + UIAssistent.ValueToStringView(_max);
                }
            }
        }
    }
}
