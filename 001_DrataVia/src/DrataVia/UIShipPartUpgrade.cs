/*
 * Drives one ship-part upgrade panel through three button states: ready to start, upgrading with a
 * skip option, or at max level. Setup stores the part data and calls Refresh, which works out
 * levels and state, fills the stat bars and picks which button shows. While an upgrade runs, the
 * panel subscribes to a once-per-second tick that redraws the remaining time and skip price and
 * raises the time-end events once the time has passed. Clicks are reported to listeners as events
 * carrying a price. Init must run before Setup so the buttons and localization are wired.
 */
using System;
using System.Linq;
using Common.Models;
using Common.Models.Price;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Warship.Models.Data.Ship;

namespace DrataVia
{
    public class UIShipPartUpgrade : BaseUI
    {
        [HeaderAttribute("Upgrade start button")]
        [SerializeField] private Button upgradeStartButton;
        [SerializeField] private Text  upgradeStartPriceText;
        
        [HeaderAttribute("Upgrade skip button")]
        [SerializeField] private Button upgradeSkipButton;
        [SerializeField] private Text   remainSkipTimeText;
        [SerializeField] private Text   remainSkipPriceText;

        [HeaderAttribute("Upgrade at max lvl image")]
        [SerializeField] private Image upgradeMaxLvlImage;

        [HeaderAttribute("Part Lvl point-bar")] 
        [SerializeField] private Image currentPointsBarImage;
        
        [HeaderAttribute("Part stats and bars")]
        [SerializeField] private Image currentLvlStatFill;
        [SerializeField] private Image nextLvlStatFill;
        [SerializeField] private Text  statName;
        [SerializeField] private Text  statValues;

        public event EventHandler<EventArgsGeneric<MoneyPrice>> PartUpgradeStart;
        public event EventHandler<EventArgsGeneric<MoneyPrice>> PartUpgradeSkip;
        public event EventHandler                               PartUpgradeTimeEnd;

        public enum State
        {
            Ready,
            Upgrading,
            MaxLvl,
            Unknown
        }

        /// <summary>
        /// Set by Setup; UpdateLocalization runs before it is set (from Init), so every read of it
        /// there goes through a null check.
        /// </summary>
        private UIShipPartUpgradeData shipPartUpgradeData;
        private State                 state;
        /// <summary>
        /// Max level is the last index of PartLevelsData, so with 4 entries, level 3 is max.
        /// </summary>
        private bool                  PartOnMaxLevel => currentPartLvl >= maxPartLvl;
        private int                   currentPartLvl;
        private int                   nextPartLvl;
        private int                   maxPartLvl;
        private MoneyPrice            upgradePrice;
        private string                timerDayLoc;
        private string                timerHourLoc;
        private string                timerMinLoc;
        private string                statLocName;

        public void Init()
        {
            // WaitButton is passed as the predicate for both buttons; the click handlers stamp
            // lastTimeClick so it can measure from the last click.
            App.UIManager.Bind(upgradeStartButton, UIEnums.UIWorkshop_StartUpgradeButton, OnUpgradeStartClick, predicate: WaitButton);
            App.UIManager.Bind(upgradeSkipButton, UIEnums.UIWorkshop_SkipUpgradeButton, OnUpgradeSkipClick, predicate: WaitButton);

            Boot.Localization.OnChanged += UpdateLocalization;
            UpdateLocalization();
        }

        private float lastTimeClick;
        private bool WaitButton()
        {
            // True only when more than half a second has passed since the last recorded click,
            // e.g. a second click at 0.3 s returns false.
            return Time.time - lastTimeClick > 0.5f;
        }

        protected override void OnShow()
        {

        }
        protected override void OnHide()
        {
            // Stops the skip timer so it doesn't keep updating text while the panel is hidden.
            App.Tickable.SecondTick -= UpdateTimer;
        }

        private void OnUpgradeSkipClick()
        {
            lastTimeClick = Time.time;
            // Recomputes the skip price at click time, because it changes as the upgrade runs;
            // Kind and Type come from the level's instant price and only Value is replaced.
            PartLevelData nextLvlPart = shipPartUpgradeData.PartLevelsData.ElementAt(nextPartLvl);
            MoneyPrice    skipPrice   = (MoneyPrice) nextLvlPart.Instant;
            MoneyPrice    actualPrice = new MoneyPrice
            {
                Kind  = skipPrice.Kind,
                Type  = skipPrice.Type,
                Value = GetActualSkipPrice(nextLvlPart)
            };
            PartUpgradeSkip?.Invoke(this, new EventArgsGeneric<MoneyPrice>(actualPrice));
        }
        private void OnUpgradeStartClick()
        {
            lastTimeClick = Time.time;
            PartUpgradeStart?.Invoke(this, new EventArgsGeneric<MoneyPrice>(upgradePrice));
        }

        public void Setup(UIShipPartUpgradeData data)
        {
            this.shipPartUpgradeData = data;
            UpdateLocalization();
            Refresh();
        }

        private void Refresh()
        {
            // Unsubscribes first because SetGlobalState subscribes again in the upgrading state,
            // and repeated Setup calls would otherwise add the handler twice.
            App.Tickable.SecondTick -= UpdateTimer;

            // Must come first: UpdateIndicators and SetButtons read the levels, state and price it
            // sets.
            SetGlobalState();
            UpdateIndicators();
            SetButtons(state);
        }
        private void SetGlobalState()
        {
            maxPartLvl = shipPartUpgradeData.PartLevelsData.Count() - 1;
            currentPartLvl = shipPartUpgradeData.PartLevelState.GetLevel(App.Backend.PlayerData);
            // At max level the next level is clamped to the current one, so the ElementAt calls on
            // nextPartLvl stay in range.
            nextPartLvl = PartOnMaxLevel ? currentPartLvl : currentPartLvl + 1;
            if (PartOnMaxLevel) 
                state = State.MaxLvl;
            else if (shipPartUpgradeData.PartLevelState.IsUpgrading(App.Backend.PlayerData))
            {
                state = State.Upgrading;
                App.Tickable.SecondTick += UpdateTimer;
                // Draws the timer and skip price right away instead of waiting for the first tick.
                UpdateSkipButton();
            }
            else
                state = State.Ready;
                
            var nextLvlPart = shipPartUpgradeData.PartLevelsData.ElementAt(nextPartLvl);
            // Read in every state, even at max level, where it is the current level's price.
            upgradePrice = (MoneyPrice) nextLvlPart.Price;
        }
        private void UpdateIndicators()
        {
            statName.text = statLocName;

            var maxLvl = (float) maxPartLvl;
            // Progress is level over max level, e.g. level 2 of max 4 gives 0.5.
            currentPointsBarImage.fillAmount = (float) currentPartLvl / maxLvl;

            float o1 = 0;
            float o2 = 0;
            float o3 = 0;
            var currentStats = shipPartUpgradeData.PartLevelsData.ElementAt(currentPartLvl);
            var upgradeStats = shipPartUpgradeData.PartLevelsData.ElementAt(nextPartLvl);
            // Each part type compares its stat against the best value among all non-fake ships.
            // Hull is linear, sail speed is squared, and wheel turn time is inverted because the
            // best wheel has the lowest turn time.
            if (currentStats is HullLevelData curHull)
            {
                o1 = curHull.Health;
                o2 = ((HullLevelData) upgradeStats).Health;
                o3 = FindMaxStat(UIWorkshop.Mode.Hull);
                currentLvlStatFill.fillAmount = o1 / o3;
                nextLvlStatFill.fillAmount = o2 / o3;
            }
            else if (currentStats is SailLevelData curSail)
            {
                o1 = (float) curSail.MaxSpeed;
                o2 = (float) ((SailLevelData) upgradeStats).MaxSpeed;
                o3 = FindMaxStat(UIWorkshop.Mode.Sail);
                // Squaring makes the bar grow faster near the top, e.g. speed 6 of best 12 fills
                // 0.25, not 0.5.
                currentLvlStatFill.fillAmount = Mathf.Pow(o1 / o3, 2);
                nextLvlStatFill.fillAmount = Mathf.Pow(o2 / o3, 2);
            }
            else if (currentStats is HandweelLevelData curWheel)
            {
                o1 = curWheel.TurnTime;
                o2 = ((HandweelLevelData) upgradeStats).TurnTime;
                o3 = FindMaxStat(UIWorkshop.Mode.Wheel);
                // The fill is best over own, so a turn time of 4000 against a best of 2000 fills
                // 0.5.
                currentLvlStatFill.fillAmount = Mathf.Pow(o3 / o1, 1);
                nextLvlStatFill.fillAmount = Mathf.Pow(o3 / o2, 1);
                
                // The displayed turn time is divided by 1000 and rounded to one decimal, e.g. 2430
                // shows as 2.4. The bars above used the raw values.
                o1 = (float) Math.Round(o1 / 1000f, 1);
                o2 = (float) Math.Round(o2 / 1000f, 1);
            }
            else
            {
                throw new InvalidCastException("this.shipPartUpgradeData.PartLevelsData is of unknown type!");
            }

            // Negative differences already carry their sign, and anything else gets a "+". A turn
            // time going from 2.4 to 2.1 shows "(-0.3)".
            var diff = Math.Round(o2 - o1, 2);
            if (PartOnMaxLevel)
            {
                statValues.text = $"{o1}";
                return;
            }
            
            statValues.text = $"{o1} / <color=#FBC459FF>{o2}</color> "
                            + $"<color=#79F22FFF>({(diff < 0 ? $"{diff}" : $"+{diff}")})</color>";
        }

        private void SetButtons(State state)
        {
            // Hides all three first so exactly one element is active for each valid state.
            upgradeStartButton.gameObject.SetActive(false);
            upgradeSkipButton.gameObject.SetActive(false);
            upgradeMaxLvlImage.gameObject.SetActive(false);

            switch (state)
            {
                case State.Ready:
                {
                    upgradeStartButton.gameObject.SetActive(true);
                    upgradeStartPriceText.text = upgradePrice.Value.ToString();
                    break;
                }
                case State.Upgrading:
                {
                    upgradeSkipButton.gameObject.SetActive(true);
                    break;
                }
                case State.MaxLvl:
                {
                    upgradeMaxLvlImage.gameObject.SetActive(true);
                    break;
                }
                // Refresh only passes Ready, Upgrading or MaxLvl, so Unknown ends up here.
                default: throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
        private void UpdateTimer(object sender, EventArgs e)
        {
            UpdateSkipButton();
        }
        private void UpdateSkipButton()
        {
            var nextLvlPart = shipPartUpgradeData.PartLevelsData.ElementAt(nextPartLvl);
            // Remaining time is the upgrade's end time minus the backend's current time. Time is
            // expected to hold a value whenever the part is upgrading.
            var timeSpan = shipPartUpgradeData.PartLevelState.Time.Value - App.Backend.PlayerData.Now;
            int actualSkipPrice    = GetActualSkipPrice(nextLvlPart);

            // Uses the format for the largest nonzero unit, e.g. 1 h 5 min uses the hour format
            // with hours, minutes and seconds.
            if (timeSpan.Days > 0)
            {
                remainSkipTimeText.text = string.Format(timerDayLoc, timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else if (timeSpan.Hours > 0)
            {
                remainSkipTimeText.text = string.Format(timerHourLoc, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else
            {
                remainSkipTimeText.text = string.Format(timerMinLoc, timeSpan.Minutes, timeSpan.Seconds);
            }
            remainSkipPriceText.text = actualSkipPrice.ToString();

            // Runs on every tick, so it raises again each second while subscribed, until the panel
            // hides or Refresh is called.
            if (timeSpan.TotalSeconds <= 0d)
            {
                PartUpgradeTimeEnd?.Invoke(this, EventArgs.Empty);
                App.EventsManager.Raise(EventLogic.UpgradeTimeEnd);
            }
        }
        private int GetActualSkipPrice(PartLevelData nextLvlPart)
        {
            MoneyPrice skipPrice        = (MoneyPrice) nextLvlPart.Instant;
            double     coefficient      = shipPartUpgradeData.PartLevelState.GetRatio(App.Backend.PlayerData, nextLvlPart);
            // The level's instant price is divided by the ratio from PartLevelState and rounded
            // up, e.g. 100 with ratio 3 gives 33.33, then 34. The result is clamped so it never
            // goes below zero.
            int        actualSkipPrice  = (int) Math.Ceiling(skipPrice.Value / coefficient);
            actualSkipPrice = Math.Max(0, actualSkipPrice);

            return actualSkipPrice;
        }

        private void UpdateLocalization()
        {
            // Before Setup, the data is null and the default stat key is used.
            statLocName = Boot.Localization.Get(shipPartUpgradeData?.PartStatNameLocKey ?? "work_shop_strength");
            timerDayLoc = Boot.Localization.Get("work_shop_time_day");
            timerHourLoc = Boot.Localization.Get("work_shop_time_hour");
            timerMinLoc = Boot.Localization.Get("work_shop_time_min");
        }
        
        private float FindMaxStat(UIWorkshop.Mode stat)
        {
            // Wheel looks for the smallest turn time, so it starts at float.MaxValue. The other
            // stats look for the largest and start at 0.
            float max = stat == UIWorkshop.Mode.Wheel ? float.MaxValue : 0;
            foreach (var ship in App.Backend.Ships)
            {
                if (!ship.Fake)
                {
                    var v = 0f;
                    switch (stat)
                    {
                        // FindLast with an always-true match returns each list's last entry, which
                        // is that ship's top level.
                        case UIWorkshop.Mode.Hull: v = ship.Hull.Levels.FindLast(_ => true).Health; break;
                        case UIWorkshop.Mode.Sail: v = (float) ship.Sail.Levels.FindLast(_ => true).MaxSpeed; break;
                        case UIWorkshop.Mode.Wheel: v = ship.Handweel.Levels.FindLast(_ => true).TurnTime; break;
                        default: throw new ArgumentOutOfRangeException(nameof(stat), stat, null);
                    }
                    if (stat != UIWorkshop.Mode.Wheel)
                    {
                        if (v > max) max = v;
                    }
                    else
                    {
                        if (v < max) max = v;
                    }
                }
            }

            return max;
        }
    }
}
