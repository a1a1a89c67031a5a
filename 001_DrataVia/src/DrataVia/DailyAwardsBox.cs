/*
 * One cell in a daily awards strip. Init fills in the day, count and icon and hides both status
 * markers; SetActiveDay or SetCompleteDay then shows one marker. The day label follows
 * localization changes through a subscription made in Init.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class DailyAwardsBox : MonoBehaviour
    {
        public Text awardDay;
        public Text awardCount;
        public Image awardType;
        public Image activeDay;
        public Image completeDay;




        private int _day;
        private Localization _localization;
        private string _dayLoc;

        public void SetActiveDay()
        {
            activeDay.gameObject.SetActive(true);
        }

        public void SetCompleteDay()
        {
            completeDay.gameObject.SetActive(true);
            // A completed day also tints the count text a warm yellow (252, 196, 82).
            awardCount.color = new Color(252 / 255f, 196 / 255f, 82 / 255f);
        }
        
        /// <summary>
        /// Each call adds another OnChanged subscription.
        /// </summary>
        public void Init(int count, string type, int day)
        {
            _day = day;

            _localization = Boot.Localization;
            _localization.OnChanged += UpdateLocalization;
            UpdateLocalization();

            activeDay.gameObject.SetActive(false);
            completeDay.gameObject.SetActive(false);

            awardCount.text = count.ToString();
            awardType.sprite = App.ViewData.GetNamedIcon(type);
        }

        private void UpdateLocalization()
        {
            _dayLoc = _localization.Get("daily_day");

            if (awardDay != null)
            {
                // Day is zero-based, so day 0 shows as 1 through the localized format string.
                awardDay.text = string.Format(_dayLoc, _day+1);
            }
        }
    }
}
