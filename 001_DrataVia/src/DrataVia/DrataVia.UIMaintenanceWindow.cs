/*
 * Maintenance countdown. Show(date) displays the window, stores the target time and subscribes
 * OnTick to the app's per-second tick, which OnHide removes. Each tick writes the time left until
 * that moment, compared with DateTime.UtcNow, as two-digit minutes and seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIMaintenanceWindow : BaseUI
    {
        [SerializeField] private Text _descriptionTextMessage;
        [SerializeField] private Text _descriptionTimeMessage;
        private Localization _localization;
        private DateTime _date;
        
        protected override void OnSpawn()
        {
            _localization = Boot.Localization;
            Hide();
        }

        public void Show(DateTime date)
        {
            Show();
            _date = date;
            App.Tickable.SecondTick += OnTick;
        }

        protected override void OnHide()
        {
            App.Tickable.SecondTick -= OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            var span = _date - DateTime.UtcNow;
            // Only the Minutes and Seconds components are shown, so hours drop out; 1 h 5 min 3 s
            // displays as "05:03".
            _descriptionTimeMessage.text = string.Format("{0,2:00}:{1,2:00}", span.Minutes, span.Seconds);
        }
    }
}
