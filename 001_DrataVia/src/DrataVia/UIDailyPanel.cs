/*
 * Runs the daily gift panel. OnSpawn builds one tile per entry in the backend daily gift list and
 * records each tile's completion image by day index. OnShow then sets which completion marks are
 * on and which take buttons are enabled, using the player's day counter and requirement counter.
 * OnTake and OnTakeX2 send the take action to the backend, log a money change for money rewards,
 * and close the panel with App.UI.ShowDaily(false). In the display paths a negative day is
 * reported to analytics and clamped to 0, while the take paths abort on it; a day past the last
 * reward is reported and stops each path.
 */
using System;
using System.Collections.Generic;
using Common.Client.Data;
using Common.Models.Reward;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Warship.Models.Actions;
using Warship.Models.Data.Awards;
using Warship.Models.Rewards;

namespace DrataVia
{
    public class UIDailyPanel : BaseUICloseable {
        [Header("Panel elements")]
        public GameObject dailyPopUp;
        public Transform gridDaily;
        public GameObject dailyAwardBox;
        public GameObject dailyAwardShipBox;
        [Space(2)]
        [Header("Buttons")]
        public Button takeIt;
        public Button takeItX2;
        public Image takeItDisabled;
        public Image takeItX2Disabled;
        public Button buttonBack;
        public Button buttonClose;
        [Space(2)]
        [Header("Sprites")]
        public Sprite[] shipClasses;
        public UIStartCounter DataForUI;

        /// <summary>
        /// Maps a day index to that tile's completion image. AddToComplete fills it during OnSpawn,
        /// and OnShowCheck toggles it. Because OnShowCheck iterates this map, OnSpawn must have
        /// created it before OnShow runs.
        /// </summary>
        private Dictionary<int, Image> completeDays;
        /// <summary>
        /// Day counter read in OnSpawn and reread in OnShowCheck. OnTake uses this cached value as
        /// the reward index, while OnTakeX2 reads the counter fresh from the backend.
        /// </summary>
        private int curDay;

        private void ClickOnBack() {
            Hide();
        }

        /// <summary>
        /// Maps categories 0, 1 and 2 to shipClasses entries 0, 1 and 2, and any other category to
        /// entry 0, so the array needs at least three sprites.
        /// </summary>
        private Sprite ClassShipSet(int category) {
            if (category == 0) return shipClasses[0];
            if (category == 1) return shipClasses[1];
            if (category == 2) return shipClasses[2];
            return shipClasses[0];
        }

        private void OnEnable() {
        }

        private void AddToComplete(int key, Image state) {
            completeDays.Add(key, state);
        }

        /// <summary>
        /// Recomputes the completion marks. For a requirement counter of 0 or 1 the marks cover
        /// days 0 to curDay-1. For example, with curDay 3 and takenToday 1, pastDay is 2: keys 0
        /// and 1 pass the first rule, key 2 passes the last rule, and key 3 and above are off. With
        /// curDay 0 every mark is off. With any other counter value only keys below pastDay are
        /// marked.
        /// </summary>
        private void OnShowCheck() {
            PlayerData player = App.Backend.PlayerData;
            DailyGiftData gift = App.Backend.DailyGifts;
            int takenToday = gift.RequirementCounter.GetValue(player);
            curDay = gift.DaysCounter.GetValue(player);
            // pastDay is taken before the clamp below, so a counter of -2 leaves pastDay at -3 and
            // curDay at 0, and no mark turns on.
            var pastDay = curDay - 1;
            if (curDay < 0)
            {
                Debug.LogError($"Current day = {curDay} less than 0!");
                App.Analytics?.DebugEvent("daily_DayIsLessThanZero", "currentDay", curDay.ToString());
                App.Analytics?.ForceSend();
                curDay = 0;
            }
            // A day past the last reward is reported to analytics and the loop is skipped, so the
            // marks keep their previous state.
            if (curDay > App.Backend.DailyGifts.Rewards.Count - 1)
            {
                var d = new Dictionary<string, object>
                {
                    {"currentDay", curDay.ToString()}, {"rewards_amount", App.Backend.DailyGifts.Rewards.Count - 1}
                };
                App.Analytics?.DebugEvent("daily_DayIsMoreThanAmount", d);
                App.Analytics?.ForceSend();
                return;
            }
            foreach (KeyValuePair<int, Image> item in completeDays) {
                if (item.Key < pastDay && curDay != 0) {
                    item.Value.gameObject.SetActive(true);
                    continue;
                }
                if (item.Key == pastDay && takenToday == 0) {
                    item.Value.gameObject.SetActive(true);
                    continue;
                }
                if (item.Key < curDay && takenToday == 0) {
                    item.Value.gameObject.SetActive(true);
                    continue;
                }
                if (item.Key <= pastDay && takenToday == 1) {
                    item.Value.gameObject.SetActive(true);
                    continue;
                }
                item.Value.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Take is enabled when the requirement counter is above 0 and the day counter is below the
        /// count of Awards.Daily.Rewards. Double take also needs a rewarded ad ready and a reward
        /// type other than "ship". The &amp;&amp; chain reaches the Rewards[currentDay] lookup only
        /// after the upper bound has passed.
        /// </summary>
        protected override void OnShow() {
            OnShowCheck();

            var currentDay = App.Backend.DailyGifts.DaysCounter.GetValue(App.Backend.PlayerData);
            var enableTakeButton = App.Backend.DailyGifts.RequirementCounter.GetValue(App.Backend.PlayerData) > 0 &&
              App.Backend.DailyGifts.DaysCounter.GetValue(App.Backend.PlayerData) < App.Backend.Awards.Daily.Rewards.Count;
            var enableX2Button = enableTakeButton && App.Ads.IsReadyRewarded && App.Backend.Awards.Daily.Rewards[currentDay].Type != "ship"; 

            // Each live button is paired with a disabled-look image, and exactly one of each pair
            // is active.
            takeIt.gameObject.SetActive(enableTakeButton);
            takeItX2.gameObject.SetActive(enableX2Button);
            takeItDisabled.gameObject.SetActive(!enableTakeButton);
            takeItX2Disabled.gameObject.SetActive(!enableX2Button);
        }

        /// <summary>
        /// Back and close are bound before the range checks, so the panel can still be closed when
        /// the day is out of range. On that early return the take buttons stay unbound and the grid
        /// is not rebuilt.
        /// </summary>
        protected override void OnSpawn() {
            completeDays = new Dictionary<int, Image>();

            App.UIManager.Bind(buttonBack, UIEnums.UIDailyPanel_BackButton, ClickOnBack);
            App.UIManager.Bind(buttonClose, UIEnums.UIDailyPanel_CloseButton, ClickOnBack);

            PlayerData player = App.Backend.PlayerData;
            DailyGiftData gift = App.Backend.DailyGifts;
            List < Reward > rewardImitation = gift.Rewards;

            curDay = gift.DaysCounter.GetValue(player);
            int takenToday = gift.RequirementCounter.GetValue(player);
            Debug.Log($"{name} OnSpawn: current day = {curDay}");
            if (curDay < 0)
            {
                Debug.LogError($"Current day = {curDay} less than 0!");
                App.Analytics?.DebugEvent("daily_DayIsLessThanZero", "currentDay", curDay.ToString());
                App.Analytics?.ForceSend();
                curDay = 0;
            }
            if (curDay > App.Backend.DailyGifts.Rewards.Count - 1)
            {
                var d = new Dictionary<string, object>
                {
                    {"currentDay", curDay.ToString()}, {"rewards_amount", App.Backend.DailyGifts.Rewards.Count - 1}
                };
                App.Analytics?.DebugEvent("daily_DayIsMoreThanAmount", d);
                App.Analytics?.ForceSend();
                return;
            }

            App.UIManager.Bind(takeIt, UIEnums.UIDailyPanel_OnTake, OnTake);
            App.UIManager.Bind(takeItX2, UIEnums.UIDailyPanel_OnTakeX2, OnTakeX2);

            // Removes tiles from any earlier build so the grid holds only the rewards listed now.
            foreach (Transform child in gridDaily.transform) {
                Destroy(child.gameObject);
            }

            int count = rewardImitation.Count;
            // Only "money" and "ship" rewards create a tile and a completeDays entry, with the
            // list index as the day. Any other type leaves a gap.
            for (int i = 0; i < count; i++) {
                int day;
                string model;
                switch (rewardImitation[i].Type) {
                    case "money":
                        model = ((MoneyReward) rewardImitation[i]).Kind;
                        int value = ((MoneyReward) rewardImitation[i]).Value;
                        day = i;
                        DailyAwardsBox dailyAwardsBox = Instantiate(dailyAwardBox, gridDaily).GetComponent<DailyAwardsBox>();
                        dailyAwardsBox.Init(value, model, day);
                        AddToComplete(day, dailyAwardsBox.completeDay);
                        // The highlighted tile is curDay when takenToday is above 0, or curDay-1
                        // when takenToday is 0. Tiles below curDay, plus curDay itself when
                        // takenToday is 0, are marked complete. For example, curDay 2 with
                        // takenToday 0 highlights tile 1 and completes tiles 0 to 2; with
                        // takenToday 1 it highlights tile 2 and completes tiles 0 and 1.
                        if (curDay == day && takenToday > 0) {
                            dailyAwardsBox.SetActiveDay();
                        }
                        else if (curDay - 1 == day && takenToday == 0) {
                            dailyAwardsBox.SetActiveDay();
                        }
                        if (day < curDay) {
                            dailyAwardsBox.SetCompleteDay();
                        }
                        if (curDay == day && takenToday == 0) {
                            dailyAwardsBox.SetCompleteDay();
                        }
                        break;
                    case "ship":
                        int model2 = ((ShipBuyReward) rewardImitation[i]).Model;
                        day = i;
                        // The ship reward's Model indexes App.Backend.Ships for the name and
                        // category, and the same model selects the icon.
                        string textType = App.Backend.Ships[model2].Name;
                        Sprite shipSprite = App.ViewData.ShipIcon(model2);
                        Sprite typeOfShip = App.ViewData.ShipType(App.Backend.Ships[model2].Category).right;
                        UIDailyAwardShipBox dailyAwardShipBox =
                            Instantiate(this.dailyAwardShipBox, gridDaily).GetComponent<UIDailyAwardShipBox>();
                        dailyAwardShipBox.InitShipBox(shipSprite, typeOfShip, textType, day);
                        AddToComplete(day, dailyAwardShipBox.completeDay);
                        // Same highlight and completion rules as the money tile above.
                        if (curDay == day && takenToday > 0) {
                            dailyAwardShipBox.SetActiveDay();
                        }
                        else if (curDay - 1 == day && takenToday == 0) {
                            dailyAwardShipBox.SetActiveDay();
                        }
                        if (day < curDay) {
                            dailyAwardShipBox.SetCompleteDay();
                        }
                        if (curDay == day && takenToday == 0) {
                            dailyAwardShipBox.SetCompleteDay();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Claims the single reward at the cached curDay. The daily update event is sent before the
        /// range checks, so it fires even when the claim aborts.
        /// </summary>
        private void OnTake() {
            UIExtensions.SendUpDateDailyEvent();

            RootActions actions = App.Backend.PlayerData.Actions.Root;
            Debug.Log($"{name} OnTake: currentDay == {curDay}, daily rewards list count == {App.Backend.Awards.Daily.Rewards.Count - 1}");
            // Unlike the display paths, a negative day is not clamped here, and nothing is
            // claimed.
            if (curDay < 0)
            {
                Debug.LogError($"Current day = {curDay} less than 0!");
                App.Analytics?.DebugEvent("daily_DayIsLessThanZero", "currentDay", curDay.ToString());
                App.Analytics?.ForceSend();
                return;
            }
            if (curDay > App.Backend.DailyGifts.Rewards.Count - 1)
            {
                Debug.LogError($"Current day = {curDay} is beyond amount {App.Backend.DailyGifts.Rewards.Count - 1} of daily rewards table!");
                var d = new Dictionary<string, object>
                {
                    {"currentDay", curDay.ToString()}, {"rewards_amount", App.Backend.DailyGifts.Rewards.Count - 1}
                };
                App.Analytics?.DebugEvent("daily_DayIsMoreThanAmount", d);
                App.Analytics?.ForceSend();
                return;
            }
            // The reward is read before the backend call so the callback can log its type, kind
            // and value.
            var rewardView = (IRewardView)App.Backend.DailyGifts.Rewards[curDay];
            var eventPath = $"daily_reward/{curDay}";
            var eventCategory = "daily_reward";
            // false means no ad bonus. On success a money reward is logged as a negative price, so
            // a value of 100 is sent as -100.
            actions.Awards.Daily.TakeDailyReward(App.Backend.PlayerData, false, (result) => {
                if (result.Success)
                {
                    if (rewardView.GetType() == "money")
                    {
                        var priceData = new Common.Models.Price.MoneyPrice()
                        {
                            Kind = rewardView?.GetKind(),
                            Value = -rewardView.GetValue()
                        };
                        AnalyticsData.ChangeMoney(eventPath, eventCategory, priceData, name);
                    }
                }
                return;
            });

            // The panel closes right after the request is sent, without waiting for the callback
            // result.
            App.UI.ShowDaily(false);
        }

        /// <summary>
        /// Plays a rewarded ad, and only when the result is Finished does it claim the reward, with
        /// adsReady as the bonus flag.
        /// </summary>
        private void OnTakeX2() {
            // Ad readiness is captured before the ad plays. The same value is passed to the
            // backend and used to double the logged amount.
            var adsReady = App.Ads.IsReadyRewarded;
            App.Ads.ShowRewarded((result) =>
            {
                if (result == UnityEngine.Advertisements.ShowResult.Finished)
                {
                    UIExtensions.SendUpDateDailyEvent();

                    RootActions actions = App.Backend.PlayerData.Actions.Root;
                    // The day is reread from the backend here rather than taken from curDay.
                    int currentDay = App.Backend.DailyGifts.DaysCounter.GetValue(App.Backend.PlayerData);
                    if (currentDay < 0)
                    {
                        Debug.LogError($"Current day = {currentDay} less than 0!");
                        App.Analytics?.DebugEvent("daily_DayIsLessThanZero", "currentDay", currentDay.ToString());
                        App.Analytics?.ForceSend();
                        return;
                    }
                    if (currentDay > App.Backend.DailyGifts.Rewards.Count - 1)
                    {
                        Debug.LogError($"Current day = {currentDay} is beyond amount {App.Backend.DailyGifts.Rewards.Count - 1} of daily rewards table!");
                        var d = new Dictionary<string, object>
                        {
                            {"currentDay", currentDay.ToString()}, {"rewards_amount", App.Backend.DailyGifts.Rewards.Count - 1}
                        };
                        App.Analytics?.DebugEvent("daily_DayIsMoreThanAmount", d);
                        App.Analytics?.ForceSend();
                        return;
                    }
                    var rewardView = (IRewardView)App.Backend.DailyGifts.Rewards[currentDay];
                    var eventPath = $"daily_reward/{currentDay}";
                    var eventCategory = "daily_reward";
                    actions.Awards.Daily.TakeDailyReward(App.Backend.PlayerData, adsReady, (rewardResult) => {
                        if (rewardResult.Success)
                        {
                            if (rewardView.GetType() == "money")
                            {
                                var priceData = new Common.Models.Price.MoneyPrice()
                                {
                                    Kind = rewardView?.GetKind(),
                                    Value = adsReady ? -rewardView.GetValue()*2 : -rewardView.GetValue()
                                };
                                AnalyticsData.ChangeMoney(eventPath, eventCategory, priceData, name);
                            }
                            AnalyticsData.VideoAdsWatchResult(result, name, rewardView.GetType(), rewardView.GetValue());
                        }
                        return;
                    });
                    // The panel closes only on the Finished path after both range checks pass. An
                    // early return leaves it open.
                    App.UI.ShowDaily(false);
                    return;
                }
                // Any result other than Finished claims nothing and is logged as "no_reward" with
                // value 0.
                AnalyticsData.VideoAdsWatchResult(result, name, "no_reward", 0);
                return;
            });
        }
    }
}
