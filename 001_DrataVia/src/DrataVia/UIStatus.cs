using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    /// <summary>
    /// The battle's status line over the loading and the start: what comes and the seconds left to it. It shows itself
    /// and hides when the time is up.
    /// </summary>
    public class UIStatus : BaseUI
    {
        [SerializeField] private Text status;
        [SerializeField] private string locKeyLoad;
        [SerializeField] private string locKeyStart;
        private string what;
        private float end;

        public void BattleLoad(int seconds)
        {
            Countdown(locKeyLoad, seconds);
        }

        public void BattleStart(int seconds)
        {
            Countdown(locKeyStart, seconds);
        }

        private void Countdown(string locKey, int seconds)
        {
            what = Boot.Localization.Get(locKey);
            end = Time.time + seconds;
            Show();
        }

        private void Update()
        {
            if (end <= Time.time)
            {
                Hide();
                return;
            }
            status.text = what + " " + Mathf.CeilToInt(end - Time.time);
        }
    }
}
