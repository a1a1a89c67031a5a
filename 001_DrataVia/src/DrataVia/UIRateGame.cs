/*
 * Rating prompt. The 1–4 stars button hides it and opens the star picker. The 5 stars button sends
 * analytics, stores the current app version under "FiveStars" and opens the store page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIRateGame : BaseUICloseable
    {
        [SerializeField]
        private Button stars14;

        [SerializeField]
        private Button stars5;

        protected override void OnSpawn()
        {
            App.UIManager.Bind(stars14, UIEnums.UIRateGame_Stars14, () =>
            {
                Hide();
                App.UI.ShowRateStars();
            });
            App.UIManager.Bind(stars5, UIEnums.UIRateGame_Stars5, () =>
            {
                Hide();
                App.Analytics.SendStarsClicked5();
                PlayerPrefs.SetString("FiveStars", Application.version);
                App.OpenStoreAppPage();
            });
        }

        /// <summary>
        /// The back press is marked as handled without hiding the prompt, so back does not close
        /// it.
        /// </summary>
        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
        {
            if (e.flag)
                return;

            e.flag = true;
        }
    }
}
