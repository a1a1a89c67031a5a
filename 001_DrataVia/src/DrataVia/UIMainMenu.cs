/*
 * Drives the lobby main menu. OnSpawn binds the menu's buttons through App.UIManager and loads
 * localized strings. OnShow refreshes the starter kit, premium, corsair patent, ship list and
 * free-gold state, subscribes to player-data updates and the per-second tick, and wires the ships
 * panel's selection event to the stats, shards and ship-switching handlers; OnHide removes those
 * subscriptions and clears the loop flags. Coroutines keep countdown labels current for chests,
 * the daily gift, premium, the corsair patent and the "damage" top. The last premium and corsair
 * button clicks are stored in PlayerPrefs as JSON and gate the notifier badges to one showing per
 * seven days.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Client.Extension;
using Common.Models;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Common.Models.Reward;
using Common.Models.Results;
using Warship.Models.State.ShipState;

namespace DrataVia {
    /// <summary>
    /// OnShow and OnHide subscribe and unsubscribe the same handlers, so any subscription added in
    /// OnShow needs a matching removal in OnHide, or it fires twice after the next show.
    /// </summary>
    public class UIMainMenu : BaseUICloseable {
        #region 0.  Internal References

        #region Main menu state enum

        // Enum for the state
        public enum CurrentCorsairPatentStatus
        {
            notHave = 0,
            shortPeriod = 1,
            longPeriod = 2
        }

        #endregion

        /// <summary>
        /// These PlayerPrefs keys hold the stored click times. Changing a key makes the getters
        /// return DateTime.MinValue, which shows the matching notifier at once.
        /// </summary>
        private const string LAST_PREMIUM_BUTTON_CLICK = "lastPremiumButtonClick";
        private const string LAST_CORSAIR_BUTTON_CLICK = "lastCorsairButtonClick";

        /// <summary>
        /// These buttons get their actions from the Bind calls in OnSpawn.
        /// </summary>
        [Header("Buttons")] public Button harbor;
        public Button shipYard;
        public Button dailyPanel;
        public Button chests;
        public Button freeGold;
        public Button torney;
        [SerializeField] private Button feedbackButton;

        [Header("HeaderButtons")]
        [SerializeField] private Button PremiumButtonMain;
        /// <summary>
        /// PremiumTimer is visible only while the backend reports premium. TimeCounterPremium
        /// writes PremiumTimerText.
        /// </summary>
        [SerializeField] private Image PremiumTimer;
        [SerializeField] private Text PremiumTimerText;
        [SerializeField] private Image PremiumNotifier;

        [SerializeField] private Button CorsairButtonMain;
        /// <summary>
        /// CorsairTimer is visible while the patent's per-day counter is zero. TimeCounterCorsair
        /// writes CorsairTimerText.
        /// </summary>
        [SerializeField] private Image CorsairTimer;
        [SerializeField] private Text CorsairTimerText;
        [SerializeField] private Image CorsairNotifier;

        public Button settings;

        /// <summary>
        /// UpdateStarterKit rewrites these texts on every second tick and on every player-data
        /// update.
        /// </summary>
        [Header("Starter Kit")] public Text StarterKitOldPrice;
        public Button StarterKitBoxButton;
        public Text StarterKitPrice;
        public Text StarterKitTimeLeft;

        /// <summary>
        /// UpdatePremium toggles premiumActiveButton and premiumBuyButton in opposite directions.
        /// </summary>
        [Header("Premium Panel")] public GameObject premiumActiveButton;
        public Button premiumBuyButton;
        public Text premiumActive;
        public Text premiumNotActive;
        public Text silverBonusPercent;
        public Text expBonusPercent;

        /// <summary>
        /// Shows either the countdown written by UpdateChestTimer or the localized "get" label set
        /// in CheckChestCount.
        /// </summary>
        [Header("Chest panel")] public Text chestCount;

        #region Free gold panel reference

        [Header("FreeGold")]
        [SerializeField] private GameObject freeGoldPanel;
        [SerializeField] private GameObject goldRdy;
        [SerializeField] private GameObject goldNotRdy;
        [SerializeField] private Text freeGoldTimer;

        #endregion

        #region Corsair Panel reference

        [Header("Corsair Panel")] public Button corsairButton;
        /// <summary>
        /// Receives the patent-offer text, the get-gold text or the running countdown, depending on
        /// the patent status.
        /// </summary>
        public Text corsairTxt;

        #endregion

        #region Daily panel reference

        [Header("Daily Panel")] [SerializeField]
        private GameObject DailyPanelAnchor;
        /// <summary>
        /// FormerlySerializedAs makes Unity load a reference saved under the name dailyRewardTxt
        /// into this field.
        /// </summary>
        [FormerlySerializedAs("dailyRewardTxt")]
        [SerializeField] private Text dailyTakeRewardTxt;

        [SerializeField] private Text dailyWaitForRewardTxt;
        [SerializeField] private Text dailyCounter;
        /// <summary>
        /// True while the TimeCounter loop runs. CheckDailyCounter starts a loop only when this is
        /// false, and OnHide clears it so the loop ends on its next tick.
        /// </summary>
        [SerializeField, ShowOnly] private bool dailyCounterActive;

        #endregion

        #region Upgrade Panel reference

        [Header("Upgrade Panel")]
        [SerializeField] private Button _upgradeButton;
        [SerializeField] private Text _shipName;
        [SerializeField] private Text _rankText;
        [SerializeField] private Image _lightClassImage;
        [SerializeField] private Image _medClassImage;
        [SerializeField] private Image _heavyClassImage;

        #endregion

        #region "SideMenu" references

        [Header("Side Menu")]
        [SerializeField] private Button _sideMenuButton;
        /// <summary>
        /// OnSideMenuButtonClick flips this flag, and the hardware back handler reads it.
        /// </summary>
        private bool _isSideMenuShowing = false;

        #endregion

        #region Counters

        [Header("Counters")] public Text premiumCounter;
        /// <summary>
        /// Doubles as the loop condition of TimeCounterPremium and as the guard that stops
        /// UpdatePremium from starting a second loop.
        /// </summary>
        public bool premiumCounterOnline;
        /// <summary>
        /// OnShow sets this to "..." until the "damage" top refresh returns and TimeCounterTorney
        /// takes over.
        /// </summary>
        [SerializeField] private Text torneyTimeLeft;

        #endregion

        #region Other references

        [Header("Other")]
        [SerializeField] private UIMenuMaterialsButton _materialsButton;
        /// <summary>
        /// Plays the named tween actions ShowSideMenu and HideSideMenu.
        /// </summary>
        [SerializeField] private TweenTool _tweener;

        #endregion

        #region Widgets

        [Header("Widgets")]
        [SerializeField] private UIMainMenuShards shardsProgress;
        [SerializeField] private UIMainMenuShipStats shipStats;
        [SerializeField] public UIMainMenuShipsPanel shipsPanel;
        [SerializeField] private UIMainMenuShipBuildingWidget shipBuilding;

        #endregion


        #endregion

        #region 1. Variables

        #region Event declaration

        public delegate void ChangeUI();

        /// <summary>
        /// Raised through СheckUIchanges after the harbor opens.
        /// </summary>
        public event ChangeUI IfUIchanges;

        #endregion

        #region Saving data

        /// <summary>
        /// Each read parses the stored JSON again. With no saved key it returns DateTime.MinValue,
        /// so Now minus it is far above seven days and the premium notifier shows until the first
        /// click.
        /// </summary>
        private DateTime lastPremiumButtonClick
        {
            get
            {
                if (PlayerPrefs.HasKey(LAST_PREMIUM_BUTTON_CLICK))
                {
                    return JsonConvert.DeserializeObject<DateTime>(PlayerPrefs.GetString(LAST_PREMIUM_BUTTON_CLICK));
                }

                return DateTime.MinValue;
            }
            set => PlayerPrefs.SetString(LAST_PREMIUM_BUTTON_CLICK, JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// Works the same way as the premium click time. UpdateCorsair compares it against a
        /// seven-day span.
        /// </summary>
        private DateTime lastCorsairButtonClick
        {
            get
            {
                if (PlayerPrefs.HasKey(LAST_CORSAIR_BUTTON_CLICK))
                {
                    return JsonConvert.DeserializeObject<DateTime>(PlayerPrefs.GetString(LAST_CORSAIR_BUTTON_CLICK));
                }

                return DateTime.MinValue;
            }
            set => PlayerPrefs.SetString(LAST_CORSAIR_BUTTON_CLICK, JsonConvert.SerializeObject(value));
        }

        #endregion

        #region Counter

        /// <summary>
        /// OnSpawn resets Counter when its _startCounter is 1 or more, then sets it to 1.
        /// </summary>
        [Header("Data")] public UIStartCounter Counter;
        public static int _counter = 0;

        #endregion

        /// <summary>
        /// CorsairPatentTakenReward refreshes both values from the per-day award counters. A
        /// positive value selects the take-gold label and popup; zero selects the countdown.
        /// </summary>
        private int alrdyTakenCorsairLong = 0;
        private int alrdyTakenCorsairShort = 0;
        /// <summary>
        /// Holds the last formatted countdown, written by both TimeCounter and TimeCounterCorsair.
        /// </summary>
        private string Timer;
        /// <summary>
        /// UpdateShipsList rebuilds this list sorted ascending. currentOwnedID is an index into it,
        /// not a ship id.
        /// </summary>
        public List<int> OwnedShipsID;
        private int currentOwnedID = 0;
        private CurrentCorsairPatentStatus corsairPatentStatus;
        private Localization _localization;
        private string _chestCountLoc = "";
        private string dailyRewardReadyLoc = "";
        private string dailyRewardWaitLoc = "";
        /// <summary>
        /// These stay empty until UpdateLocalization fills them. _premiumTimeLoc takes days, hours
        /// and minutes as {0} to {2}, and _getGoldTimerLoc takes the formatted timer as {0}.
        /// </summary>
        private string _premiumTimeLoc = "";
        private string _getPatentCorsairLoc = "";
        private string _getGoldTimerLoc = "";
        private string _getGoldLoc = "";
        /// <summary>
        /// Several coroutines share this one-second wait instead of allocating a new one on each
        /// pass.
        /// </summary>
        private WaitForSeconds tick = new WaitForSeconds(1f);
        /// <summary>
        /// Set at the end of OnSpawn, so OnEnable does no chest check before localization and the
        /// bindings are ready.
        /// </summary>
        private bool isSpawned;
        /// <summary>
        /// Non-null while a chest countdown runs. CheckChestCount starts a new one only when this
        /// is null.
        /// </summary>
        private Coroutine _chestTimerCoroutine;
        /// <summary>
        /// Pads each part to two digits; for example, 3725 seconds gives 01:02:05.
        /// </summary>
        private string _timerStr = "{0:D2}:{1:D2}:{2:D2}";

        #endregion

        protected override void OnSpawn() {
            // Clears a leftover count before SetCounter(1) below.
            if (Counter._startCounter >= 1) Counter.ResetCounter();

            // The event is static, so each OnSpawn adds another handler, and each raise starts
            // another TimeCounter on this menu.
            UIExtensions.UpDateDailyUIEvent += () => { StartCoroutine(TimeCounter()); };

            // Harbor goes through MainMenuControl, which also raises IfUIchanges.
            App.UIManager.Bind(harbor, UIEnums.UIMainMenu_Harbor, () => { MainMenuControl("Harbor"); });

            App.UIManager.Bind(settings, UIEnums.UIMainMenu_Settings, App.UI.ShowSettingsMenu);

            App.UIManager.Bind(
                feedbackButton,
                UIEnums.UIMainMenu_Feedback,
                () => { App.UI.OpenFeedbackWindow("[LobbyScreen]"); });

            App.UIManager.Bind(shipYard, UIEnums.UIMainMenu_ShipYard, App.UI.ShowNewShipYard, 1);

            App.UIManager.Bind(StarterKitBoxButton, UIEnums.UIMainMenu_StarterKitBox, () => {
                App.UI.Offer.isNewbie = true;
                App.UI.ShowOffer();
            });

            App.UIManager.Bind(dailyPanel, UIEnums.UIMainMenu_DailyPanel, () => { App.UI.ShowDaily(true); });

            App.UIManager.Bind(chests, UIEnums.UIMainMenu_Chests, () => { App.UI.ShowBank("chest"); });

            // Both corsair buttons share one handler and one UIEnums id. The two premium buttons
            // below are paired the same way.
            App.UIManager.Bind(corsairButton, UIEnums.UIMainMenu_CorsairButton, OpenCorsairPatentPanel, 0);
            App.UIManager.Bind(CorsairButtonMain, UIEnums.UIMainMenu_CorsairButton, OpenCorsairPatentPanel, 1);
            
            App.UIManager.Bind(premiumBuyButton, UIEnums.UIMainMenu_PremiumBuyButton, BuyPremiumFunc, 0);
            
            App.UIManager.Bind(PremiumButtonMain, UIEnums.UIMainMenu_PremiumBuyButton, BuyPremiumFunc, 1);

            App.UIManager.Bind(freeGold, UIEnums.UIMainMenu_FreeGold, OnFreeGoldClick);

            App.UIManager.Bind(torney, UIEnums.UIMainMenu_torney, OnTorneyButtonClick);

            // Opens the workshop first, then raises the UpgradeShip event.
            App.UIManager.Bind(
                _upgradeButton,
                UIEnums.UIMainMenu_upgradeButton,
                () => {
                    App.UI.ShowWorkshop();
                    App.EventsManager.Raise(EventLogic.UpgradeShip);
                });

            #region Buttons And Elements Info

            Counter.SetCounter(1);
            // Runs before _localization is set, so it relies on Boot.Localization directly.
            // UpdateLocalization runs it again below.
            CheckChestCount();

            _localization = Boot.Localization;
            // Subscribing before the first call means later language changes reformat the same
            // labels.
            _localization.OnChanged += UpdateLocalization;
            UpdateLocalization();

            #endregion

            App.UIManager.Bind(
                // Main Menu Button
                _sideMenuButton,
                UIEnums.UIMainMenu_showSideMenuButton,
            // Action on Button
                () => { OnSideMenuButtonClick(); });

            // Set last, so OnEnable only rechecks chests once everything above is in place.
            isSpawned = true;
        }

        /// <summary>
        /// Reloads the format strings and redraws the premium counter. For example, 2 days, 5 hours
        /// and 30 minutes left passes 2, 5 and 30. If EndTime is already past, the span is negative
        /// and its parts print with minus signs.
        /// </summary>
        private void UpdateLocalization()
        {
            // Reruns so the "get" label picks up the new language. A running countdown keeps its
            // numeric text.
            CheckChestCount();

            _premiumTimeLoc = _localization.Get("main_premium_account_time");
            DateTime a1 = App.Backend.PlayerData.Player.Premium.EndTime;
            DateTime s1 = App.Backend.PlayerData.Now;
            TimeSpan premiumTimeLeft = a1 - s1;
            if (premiumCounter != null) {
                premiumCounter.text = string.Format(_premiumTimeLoc, premiumTimeLeft.Days, premiumTimeLeft.Hours,
                    premiumTimeLeft.Minutes);
            }

            _getPatentCorsairLoc = _localization.Get("main_get_patent_corsair");
            _getGoldTimerLoc = _localization.Get("main_get_gold_time");
            _getGoldLoc = _localization.Get("main_get_gold");
        }

        #region Event
        /// <summary>
        /// With no subscribers, the null-conditional call does nothing.
        /// </summary>
        public void СheckUIchanges() {
            IfUIchanges?.Invoke();
        }
        #endregion

      
        #region Chest counter

        /// <summary>
        /// Adds the bronze, silver and gold chest counts. With zero chests and bronze commercial
        /// time left, it starts a countdown from that time; otherwise it stops any countdown and
        /// shows the "get" label. For example, 0 chests and 90 s left gives a 90 s countdown, while
        /// 2 chests give the label.
        /// </summary>
        private void CheckChestCount() {
            // Unity's overloaded equality makes this == null true after the object is destroyed,
            // for example when the localization event still fires.
            if (this == null || chestCount == null) {
                return;
            }
            
            var player = App.Backend.PlayerData.Player;
            int chestAmount = 0;
            chestAmount += player.Chests.Bronze;
            chestAmount += player.Chests.Silver;
            chestAmount += player.Chests.Gold;

            TimeSpan bronzeChestCommercialTime = BackendEx.GetBronzeChestCommercialTimeLeft();
            
            if (bronzeChestCommercialTime.TotalSeconds > 0 && chestAmount == 0)
            {
                // StartCoroutine cannot run on an inactive object, so the check waits, and
                // OnEnable calls this again on activation.
                if (_chestTimerCoroutine == null && gameObject.activeInHierarchy)
                    _chestTimerCoroutine = StartCoroutine(UpdateChestTimer((int)bronzeChestCommercialTime.TotalSeconds));
            }
            else
            {
                StopChestCoroutine();
                chestCount.text = Boot.Localization.Get("main_menu_chest_get");
            }
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// OnDisable stopped any chest countdown, so reactivation has to restart it here.
        /// </summary>
        private void OnEnable() {
            if (!isSpawned) {
                return;
            }
            
            CheckChestCount();
        }

        /// <summary>
        /// Clears the handle along with stopping the coroutine, so the next CheckChestCount can
        /// start a new countdown.
        /// </summary>
        private void OnDisable() {
            StopChestCoroutine();
        }

        /// <summary>
        /// The pre-decrement shows seconds minus one first. With 3, it shows 00:00:02, 00:00:01 and
        /// 00:00:00, each for one second, then exits. Only hours, minutes and seconds are shown, so
        /// whole days drop out of the display.
        /// </summary>
        private IEnumerator UpdateChestTimer(int seconds) {
            var wait = new WaitForSeconds(1f);
            while (--seconds >= 0) {
                TimeSpan time = TimeSpan.FromSeconds(seconds);
                chestCount.text = string.Format(_timerStr, time.Hours, time.Minutes, time.Seconds);
                yield return wait; 
            }
            // The field is cleared before the recheck, so CheckChestCount can start a fresh
            // countdown if time is still left, or show the "get" label.
            _chestTimerCoroutine = null;
            CheckChestCount();
        }

        #endregion

        #region Switch Buttons & Ship Button

        /// <summary>
        /// Collects the keys of Player.Ships and sorts them, so the wrap-around order in
        /// SwitchShip(bool) follows ascending id.
        /// </summary>
        private void UpdateShipsList() {
            OwnedShipsID = new List<int>();
            foreach (var ship in App.Backend.PlayerData.Player.Ships) {
                OwnedShipsID.Add(ship.Key);
            }

            OwnedShipsID.Sort();
        }

        public void MainMenuControl(string state) {
            if (state == "Harbor") {
                App.UI.ShowHarbor();
                СheckUIchanges();
            }
        }

        /// <summary>
        /// Scans the list linearly for App.Backend.CurrentShip. If the ship is not found,
        /// currentOwnedID keeps its previous value.
        /// </summary>
        private void CurrentShipInList() {
            for (int i = 0; i < OwnedShipsID.Count; i++) {
                if (App.Backend.CurrentShip == OwnedShipsID[i])
                    currentOwnedID = i;
            }
        }

        /// <summary>
        /// Steps through the list with wrap-around. With ships [4, 7, 9] at index 2, "next" picks
        /// ship 4; at index 0, "previous" picks ship 9. It then re-reads the index from the
        /// backend's current ship.
        /// </summary>
        private void SwitchShip(bool next) {
            if (next) {
                if (currentOwnedID + 1 > OwnedShipsID.Count - 1)
                    UIExtensions.ChangeCurrentShip(OwnedShipsID[0]);
                else
                    UIExtensions.ChangeCurrentShip(OwnedShipsID[currentOwnedID + 1]);
            }
            else {
                if (currentOwnedID - 1 < 0)
                    UIExtensions.ChangeCurrentShip(OwnedShipsID[OwnedShipsID.Count - 1]);
                else
                    UIExtensions.ChangeCurrentShip(OwnedShipsID[currentOwnedID - 1]);
            }

            CurrentShipInList();
        }

        /// <summary>
        /// Called through ShipSelected. An owned ship becomes current; an unowned one opens in
        /// App.MapMenu.ViewShip.
        /// </summary>
        private void SwitchShip(int shipId)
        {
            if (App.Backend.HasShip(shipId))
                UIExtensions.ChangeCurrentShip(shipId);
            else
                App.MapMenu.ViewShip(shipId);
        }
        
        private void BuyPremiumFunc() {
            // The click time is stored before UpdatePremium runs, so the notifier check sees a
            // zero span and hides the badge at once.
            lastPremiumButtonClick = App.Backend.PlayerData.Now;

            App.UI.PremiumPopup.Show();
            UpdatePremium();
        }

        #endregion

        #region 3. Daily Gift Panel

        /// <summary>
        /// The panel hides when the day count is past Maximum or at 28, or while the tutorial is
        /// active. Otherwise, a positive RequirementCounter shows the take-reward text, and zero
        /// shows the wait text with the running countdown.
        /// </summary>
        private void CheckDailyCounter() {
            bool condition = App.Backend.DailyGifts.RequirementCounter.GetValue(App.Backend.PlayerData) > 0;
            int currentValue = App.Backend.DailyGifts.DaysCounter.GetValue(App.Backend.PlayerData);
            int maximumValue = App.Backend.DailyGifts.DaysCounter.Maximum;

            //28 = Maximum Day in Month. Last Day
            bool isDailyDone = currentValue > maximumValue ||
                               App.Backend.DailyGifts.DaysCounter.GetValue(App.Backend.PlayerData) >= 28;
            // 1. In case of Blockade (Daily is DONE) - Turn Off Daily in Main Menu
            DailyPanelAnchor.SetActive(!isDailyDone && !App.TutorialHandler.IsActive);
            if (isDailyDone) {
                Debug.LogError(
                    $"App.Backend.DailyGifts.DaysCounter current value = {currentValue} is more than 28 or more than maximum = {maximumValue}");
                return;
            }

            // 2. In case of Success / Fail condition
            dailyCounter.gameObject.SetActive(!condition);
            dailyTakeRewardTxt.gameObject.SetActive(condition);
            dailyWaitForRewardTxt.gameObject.SetActive(!condition);

            // 3. In case if Time Counter is closed - restart it
            if (!condition && !dailyCounterActive)
                StartCoroutine(TimeCounter());
        }

        /// <summary>
        /// Counts down to 23:59:00 local time on the day the loop started. The target is not
        /// recomputed, so after that time the span is negative. Only clearing dailyCounterActive,
        /// as OnHide does, ends the loop.
        /// </summary>
        private IEnumerator TimeCounter() {
            dailyCounterActive = true;
            var temp = DateTime.Now;
            var dayEnd = new DateTime(temp.Year, temp.Month, temp.Day, 23, 59, 0);
            DateTime T1 = dayEnd;
            while (dailyCounterActive) {
                var currentTime = DateTime.Now;
                TimeSpan leftTime = T1 - currentTime;
                dailyCounter.text = string.Format(_timerStr, leftTime.Hours, leftTime.Minutes, leftTime.Seconds);
                Timer = string.Format(_timerStr, leftTime.Hours, leftTime.Minutes, leftTime.Seconds);
                yield return tick;
            }

            dailyCounterActive = false;
        }

        #endregion

        #region 5 Premium

        /// <summary>
        /// Refreshes every 30 s, so after OnHide clears the flag the loop can run up to 30 s more.
        /// When the remaining time reaches zero, it clears the flag before calling UpdatePremium,
        /// so a fresh loop can start if the backend still reports premium.
        /// </summary>
        private IEnumerator TimeCounterPremium() {
            premiumCounterOnline = true;

            while (premiumCounterOnline) {
                DateTime a1 = App.Backend.PlayerData.Player.Premium.EndTime;
                DateTime s1 = App.Backend.PlayerData.Now;
                TimeSpan res1 = a1 - s1;
                premiumCounter.text = string.Format(_premiumTimeLoc, res1.Days, res1.Hours, res1.Minutes);
                
                string hoursReduction = _localization.Get("time_hour_reduction");
                string minutesReduction = _localization.Get("time_min_reduction");

                // Whole hours come from TotalHours and minutes are not padded. For example, 50 h 5
                // min gives "50" + hour suffix + ":5" + minute suffix.
                PremiumTimerText.text = (Math.Floor(res1.TotalHours).ToString() + hoursReduction
                                                                                + ":" + res1.Minutes +minutesReduction);
                
                if (res1.TotalSeconds <= 0) {
                    premiumCounterOnline = false;
                    UpdatePremium();
                }

                yield return new WaitForSeconds(30);
            }

            premiumCounterOnline = false;
            
            yield return null;
        }

        #endregion

        #region 6 Corsair Patent

        /// <summary>
        /// Waits one frame, then counts down to 23:59:00 local time of the current day, writing
        /// both corsair labels each second.
        /// </summary>
        private IEnumerator TimeCounterCorsair()
        {
           
            yield return null;
            var temp = DateTime.Now;
            var dayEnd = new DateTime(temp.Year, temp.Month, temp.Day, 23, 59, 0);
            DateTime T1 = dayEnd;
            
            // This loop never ends on its own and is not stopped in OnHide. Each pass through
            // CheckCorsairPatent with an unclaimed reward starts another one, and the copies all
            // write to the same labels until the object is disabled or the reward is claimable.
            while (true) {
                var currentTime = DateTime.Now;
                TimeSpan leftTime = T1 - currentTime;

                Timer = string.Format(_timerStr, leftTime.Hours,
                    leftTime.Minutes, leftTime.Seconds);

                corsairTxt.text = string.Format(_getGoldTimerLoc, Timer);
                
                string hoursReduction = _localization.Get("time_hour_reduction");
                string minutesReduction = _localization.Get("time_min_reduction");

                // Uses the same hours-and-minutes layout as the premium timer, with hours from
                // TotalHours.
                CorsairTimerText.text = (Math.Floor(leftTime.TotalHours).ToString() + hoursReduction
                                         + ":" + leftTime.Minutes +minutesReduction);
                
                yield return tick;
            }
        }

        #endregion
        
        #region 7 Torney time left

        /// <summary>
        /// Reads EndTime from the "damage" top on every pass, so a later refresh moves the target.
        /// When it passes local DateTime.Now, the torney button hides and the loop ends.
        /// </summary>
        private IEnumerator TimeCounterTorney()
        {
            var dmgTop = App.Backend.TopsController.GetTop("damage");

            while (true) {
                DateTime endTime = dmgTop.EndTime;
                DateTime now = DateTime.Now;
                TimeSpan timeLeft = endTime - now;

                if (timeLeft.TotalSeconds <= 0) {
                    torney.gameObject.SetActive(false);
                    yield break;
                }
                // Folds days into the hour field, so 1 day 3 hours shows as 27.
                torneyTimeLeft.text = string.Format(_timerStr, timeLeft.Days * 24 + timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
                
                yield return tick;
            }
        }

        #endregion
        
        #region 90 Main menu mechanics

        protected override void OnShow() {
            UpdateStarterKit();
            UpdateValues();
            UpdateFreeGold();

            App.Backend.PlayerData.OnUpdate += OnPlayerDataUpdate;
            Boot.OnSecondTick += OnSecondTick;
            _materialsButton.OnMenuShow();

            torneyTimeLeft.text = "...";
            // This was started by name, so stopping it by name ends any earlier loop before a new
            // one starts.
            StopCoroutine("TimeCounterTorney");
            // Waits one frame and checks activeSelf so a menu hidden in the meantime starts
            // nothing. The refresh failure callback is empty, so the label stays at "...".
            Boot.WaitFrames(1, () => {
                if (gameObject.activeSelf) {
                    App.Backend.TopsController.Refresh("damage", (list) => {
                        StartCoroutine("TimeCounterTorney");
                    }, (s) => { });
                }
            });

            shipBuilding.Init();
            shipStats.Init(App.Backend.CurrentShipIndex);
            shardsProgress.Init(App.Backend.CurrentShipIndex);
            shipsPanel.Init(shipsPanel.CurrentTab);

            // OnHide removes these three handlers, so each selection reaches the stats, the shards
            // and SwitchShip once per show.
            shipsPanel.ShipSelected += shipStats.Init;
            shipsPanel.ShipSelected += shardsProgress.Init;
            shipsPanel.ShipSelected += SwitchShip;

            shipStats.FavoriteChanged += HandleFavoriteChanged;
        }

        /// <summary>
        /// Takes the back press only when the side menu is open and no other handler has set the
        /// flag. It marks the press as handled and closes the menu.
        /// </summary>
        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
        {
            if (_isSideMenuShowing && false == e.flag)
            {
                e.flag = true;
                OnSideMenuButtonClick();
            }
        }

        /// <summary>
        /// Called through shipStats.FavoriteChanged with the ship whose favourite state changed.
        /// </summary>
        private void HandleFavoriteChanged(int shipId)
        {
            // Refresh the _shipsList
            if(shipsPanel.CurrentTab == (int) ShipGroupTypes.MyShips)
            {
                // UIMainMenuShipsPanel custom behaviour requires special handlnig of pin UI
                // In this case tab refresh is needed
                shipsPanel.Refresh(shipsPanel.CurrentTab);
            }
            else
            {
                // Checking if it is Active ship
                shipsPanel.TryToggleStar(shipId);
            }
        }

        /// <summary>
        /// Clearing the flags ends the daily loop on its next tick and the premium loop after its
        /// current 30 s wait.
        /// </summary>
        protected override void OnHide() {
            Boot.OnSecondTick -= OnSecondTick;
            App.Backend.PlayerData.OnUpdate -= OnPlayerDataUpdate;
            dailyCounterActive = false;
            premiumCounterOnline = false;
            _materialsButton.OnMenuHide();
            StopCoroutine("TimeCounterTorney");
            StopCoroutine("UpdateFreeGoldAvailability");

            // Shut off the delegate registrations
            shipsPanel.ShipSelected -= shipStats.Init;
            shipsPanel.ShipSelected -= shardsProgress.Init;
            shipsPanel.ShipSelected -= SwitchShip;

            shipStats.FavoriteChanged -= HandleFavoriteChanged;
        }

        /// <summary>
        /// Safe to call with no countdown running. The handle is cleared in both cases.
        /// </summary>
        private void StopChestCoroutine() {
            if (_chestTimerCoroutine != null) {
                StopCoroutine(_chestTimerCoroutine);
            }
            
            _chestTimerCoroutine = null;
        }
        
        /// <summary>
        /// The tick number is ignored. Each tick only refreshes the starter kit's time left.
        /// </summary>
        private void OnSecondTick(int second) {
            UpdateStarterKit();
        }

        #endregion

        #region Free Gold Panel

        private void UpdateFreeGold() {
            // The request posts an empty body to the ad endpoint. A non-positive AdvDailyViews in the reply
            // hides the free-gold panel. On failure the panel keeps its current state and only an
            // error is logged.
            App.Backend._api.SendPost($"{App.BackendServer}api/player/adv", "",
                (string x) => {
                    var extraAds = Common.Client.Serializers.Json
                        .Deserialize<UIAdditionalReward.AdvDailyResponse>(x);
                    if (extraAds.AdvDailyViews <= 0) {
                        freeGoldPanel.SetActive(false);
                        return;
                    }
                    freeGoldPanel.SetActive(true);
                }, (string f) => {
                    Debug.LogError("fail " + f);
                }
            );
        }

        /// <summary>
        /// Plays a rewarded ad. A finished view asks the backend for free gold, and a successful
        /// money reward is reported to analytics with its value negated in the price. Any other ad
        /// result is logged as "no_reward".
        /// </summary>
        private void OnFreeGoldClick() {
            App.Ads.ShowRewarded((result) => {
                if (result == ShowResult.Finished) {
                    App.Backend.RewardFreeGold((ITransactionResult resultReward) => {
                        if (resultReward.Success) {
                            var reward = App.Backend.Awards.FreeGold.Reward;
                            if (reward.Type == "money") {
                                var moneyReward = (MoneyReward)reward;
                                var price = new Common.Models.Price.MoneyPrice() {
                                    Kind = moneyReward.Kind,
                                    Value = -moneyReward.Value,
                                    Type = moneyReward.Type
                                };
                                AnalyticsData.ChangeMoney($"commercial_view/freeGold", "commercial_view", price, name);
                                AnalyticsData.VideoAdsWatchResult(result, this.name, reward.Type,
                                    reward.GetMoney());
                            }
                        }
                    });
                }
                else {
                    AnalyticsData.VideoAdsWatchResult(result, name, "no_reward", 0);
                }

                // Runs in both branches, two seconds after the ad callback rather than after the
                // reward reply, so the panel can hide once the server reports no views left.
                Boot.WaitTime(2f, UpdateFreeGold);
            });
        }

        #endregion

        #region 91 StarterKit

        /// <summary>
        /// Shows the box only when the purchaser initialised and an offer is available. For a time
        /// left over a day, only the Hours part is shown, so days drop out, and minutes are not
        /// padded.
        /// </summary>
        private void UpdateStarterKit() {
            if (App.purchaserInitSuccess && BackendEx.IsOfferAvailable()) {
                StarterKitBoxButton.gameObject.SetActive(true);
                var starterKit = BackendEx.GetOffer();
                // The localized price is cast to int before CalculateBonus, so its fraction is
                // dropped.
                StarterKitOldPrice.text = UIExtensions.CalculateBonus((int)starterKit.localizedPrice, starterKit.GetBonus()).ToString();
                StarterKitPrice.text = starterKit.localizedPriceString;
                var starterKitTimeLeft = starterKit.GetTimeLeft();
                
                string hoursReduction = _localization.Get("time_hour_reduction");
                string minutesReduction = _localization.Get("time_min_reduction");

                StarterKitTimeLeft.text = string.Format("{0}{1}:{2}{3}",
                    starterKitTimeLeft.Hours,
                    hoursReduction,
                    starterKitTimeLeft.Minutes,
                    minutesReduction);
            }
            else {
                StarterKitBoxButton.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Player Data updates

        /// <summary>
        /// The path is ignored; every player-data change refreshes the starter kit and all values.
        /// </summary>
        private void OnPlayerDataUpdate(string path) {
            UpdateStarterKit();
            UpdateValues();
        }

        /// <summary>
        /// UpdateShipsList has to run before CurrentShipInList, because the index lookup scans the
        /// rebuilt list.
        /// </summary>
        private void UpdateValues()
        {
            UpdatePremium();
            UpdateCorsair();
        
            UpdateShipsList();
            CurrentShipInList();
        }

        private void CorsairPatentTakenReward() {
            alrdyTakenCorsairShort = App.Backend.Awards.Corsair7.Counters.PerDay.GetValue(App.Backend.PlayerData);
            alrdyTakenCorsairLong = App.Backend.Awards.Corsair21.Counters.PerDay.GetValue(App.Backend.PlayerData);
        }

        #endregion

        #region 4. Corsair Panel

        /// <summary>
        /// Both amounts zero gives notHave, and the badge shows if the last click was over seven
        /// days ago. Only corsair7 positive gives shortPeriod. Any other case, including both
        /// positive, gives longPeriod.
        /// </summary>
        private void UpdateCorsair() {
            var corsair7 = App.Backend.PlayerData.Player.Awards.Corsair7.Amount;
            var corsair21 = App.Backend.PlayerData.Player.Awards.Corsair21.Amount;
            if (corsair7 == 0 && corsair21 == 0) {
                corsairPatentStatus = CurrentCorsairPatentStatus.notHave;
                // Main menu corsair
                CorsairNotifier.gameObject.SetActive(
                    (App.Backend.PlayerData.Now - lastCorsairButtonClick) > TimeSpan.FromDays(7));
            }
            else {
                // Main menu corsair
                CorsairNotifier.gameObject.SetActive(false);
                if (corsair7 > 0 && corsair21 == 0) {
                    corsairPatentStatus = CurrentCorsairPatentStatus.shortPeriod;
                }
                else {
                    corsairPatentStatus = CurrentCorsairPatentStatus.longPeriod;
                }
            }

            CheckCorsairPatent(corsairPatentStatus);
        }

        /// <summary>
        /// Re-reads the per-day counters before choosing. A positive counter stops the named
        /// countdown and shows the get-gold text; zero shows CorsairTimer and starts a countdown by
        /// name.
        /// </summary>
        private void CheckCorsairPatent(CurrentCorsairPatentStatus state) {
            CorsairPatentTakenReward();

            switch (state) {
                case CurrentCorsairPatentStatus.notHave:
                    corsairTxt.text = _getPatentCorsairLoc;
                    CorsairTimer.gameObject.SetActive(false);
                    break;
                case CurrentCorsairPatentStatus.shortPeriod:
                    if (alrdyTakenCorsairShort > 0) {
                        StopCoroutine("TimeCounterCorsair");
                        corsairTxt.text = string.Format(_getGoldLoc);
                        CorsairTimer.gameObject.SetActive(false);
                    }

                    if (alrdyTakenCorsairShort == 0) {
                        CorsairTimer.gameObject.SetActive(true);
                        StartCoroutine("TimeCounterCorsair");
                    }

                    break;
                case CurrentCorsairPatentStatus.longPeriod:
                    if (alrdyTakenCorsairLong > 0) {
                        StopCoroutine("TimeCounterCorsair");
                        corsairTxt.text = string.Format(_getGoldLoc);
                        CorsairTimer.gameObject.SetActive(false);
                    }

                    if (alrdyTakenCorsairLong == 0) {
                        CorsairTimer.gameObject.SetActive(true);
                        StartCoroutine("TimeCounterCorsair");
                    }

                    break;
            }
        }

        /// <summary>
        /// Stores the click time, then runs UpdateCorsair so the badge hides and the status is
        /// current. With a zero counter, the click only refreshes the labels.
        /// </summary>
        private void OpenCorsairPatentPanel() {
            lastCorsairButtonClick = App.Backend.PlayerData.Now;
            
            UpdateCorsair();
            switch (corsairPatentStatus) {
                case CurrentCorsairPatentStatus.notHave:
                {
                    App.UI.CorsairBuyPopup.Show();
                    break;
                }
                case CurrentCorsairPatentStatus.shortPeriod:
                {
                    if (alrdyTakenCorsairShort > 0) {
                        App.UI.CorsairTakeGoldPopup.Show();
                        App.UI.CorsairTakeGoldPopup.InitCorsairTakeGoldFunc(corsairPatentStatus);
                    }

                    break;
                }
                case CurrentCorsairPatentStatus.longPeriod:
                {
                    if (alrdyTakenCorsairLong > 0) {
                        App.UI.CorsairTakeGoldPopup.Show();
                        App.UI.CorsairTakeGoldPopup.InitCorsairTakeGoldFunc(corsairPatentStatus);
                    }

                    break;
                }
            }
        }

        #endregion

        #region 5 Premium account

        /// <summary>
        /// The notifier shows only when not premium and the last premium click was over seven days
        /// ago. The bonus percentages are truncated, so a Silver of 0.255 shows +25%.
        /// </summary>
        private void UpdatePremium() {
            premiumActiveButton.SetActive(App.Backend.IsPremium);
            premiumBuyButton.gameObject.SetActive(!App.Backend.IsPremium);
            
            PremiumTimer.gameObject.SetActive(App.Backend.IsPremium);

            TimeSpan notPremiumNotifierTimeSpan = TimeSpan.FromDays(7);
            PremiumNotifier.gameObject.SetActive(!App.Backend.IsPremium &&
                                                 (App.Backend.PlayerData.Now -
                                                  lastPremiumButtonClick) > notPremiumNotifierTimeSpan);
         
            if (App.Backend.IsPremium) {
                // Reads the premium bonus for App.Backend.Modes[1].
                var a = Common.Client.Extension.RewardHelper.GetBonusForPremium(App.Backend.Modes[1]);
                int silverPerc = (int)(a.Silver * 100);   
                int expPerc = (int)(a.Experience * 100);   
                silverBonusPercent.text = string.Format("+{0}%", silverPerc);
                expBonusPercent.text = string.Format("+{0}%", expPerc);
                if (!premiumCounterOnline) {
                    StartCoroutine(TimeCounterPremium());
                }
            }
        }

        #endregion

        #region Left menu mechanics

        /// <summary>
        /// Stops the opposite tween before playing the new one, so a quick second press is not
        /// overridden by the earlier animation finishing.
        /// </summary>
        private void OnSideMenuButtonClick()
        {
            if (this._isSideMenuShowing)
            {
                this._tweener.Stop("ShowSideMenu");
                this._tweener.DoAction("HideSideMenu");
                this._isSideMenuShowing = false;
            }
            else
            {
                this._tweener.Stop("HideSideMenu");
                this._tweener.DoAction("ShowSideMenu");
                this._isSideMenuShowing = true;
            }
        }

        #endregion

        #region Ritings mechanics

        /// <summary>
        /// Opens the ratings screen.
        /// </summary>
        private void OnTorneyButtonClick() {
            App.UI.ShowRatings();
        }

        #endregion
    }
}
