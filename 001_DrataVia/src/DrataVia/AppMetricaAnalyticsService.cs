/*
 * Sends analytics events and player-profile attributes to AppMetrica through its Unity singleton.
 * Init must run before either UpdatePlayerProfile overload, because it creates the shared
 * userProfile that both overloads apply updates to. The string-based Event overloads reuse one
 * paramDictionary: each call clears it, fills it, then reports it. The dictionary overload passes
 * the caller's own dictionary through unchanged. Purchase only writes to the Unity log and reports
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace DrataVia
{
    public class AppMetricaAnalyticsService : BaseObj, IAnalytics
    {
        /// <summary>
        /// Accumulates every applied attribute update and is re-reported as a whole each time the
        /// profile is sent.
        /// </summary>
        YandexAppMetricaUserProfile userProfile;
        public IAnalytics Init()
        {
            userProfile = new YandexAppMetricaUserProfile();
            return this;
        }

        /// <summary>
        /// Shared scratch map that the string overloads clear before each report, so parameters
        /// never carry over between events.
        /// </summary>
        Dictionary<string, object> paramDictionary = new Dictionary<string, object>();

        public void Event(string eventName)
        {
            UnityEngine.Debug.Log("AppsMetrica reporting event = \"" + eventName + "\"");
            AppMetrica.Instance.ReportEvent(eventName);
        }
        public void Event(string eventName, string param)
        {
            paramDictionary.Clear();
            paramDictionary.Add("param", param);
            UnityEngine.Debug.Log("AppsMetrica reporting event  = \"" + eventName + "\" with param = " + param + " ");
            AppMetrica.Instance.ReportEvent(eventName, paramDictionary);
        }

        public void Event(string eventName, string pName, string pValue)
        {
            paramDictionary.Clear();
            paramDictionary.Add(pName, pValue);
            AppMetrica.Instance.ReportEvent(eventName, paramDictionary);
        }
        /// <summary>
        /// Reads values as alternating key and value pairs; with an odd count the last value is
        /// dropped, e.g. five values give two pairs. Because Dictionary.Add is used, a repeated key
        /// throws.
        /// </summary>
        public void Event(string eventName, params string[] values)
        {
            paramDictionary.Clear();
            for(int i = 0; i < values.Length / 2; i++)
            {
                paramDictionary.Add(values[i * 2], values[i * 2 + 1]);
            }
            AppMetrica.Instance.ReportEvent(eventName, paramDictionary);
        }

        /// <summary>
        /// The caller's dictionary is sent as is, leaving paramDictionary untouched.
        /// </summary>
        public void Event(string eventName, Dictionary<string, object> parameters)
        {
            AppMetrica.Instance.ReportEvent(eventName, parameters);
        }

        public void Purchase(string currency, string revenue)
        {
            UnityEngine.Debug.Log(name + " Purchase: currency = " + currency + ", revenue = " + revenue);
        }

        public void ForceSend()
        {
            AppMetrica.Instance.SendEventsBuffer();
        }

        public YandexAppMetricaNameAttribute userName = new YandexAppMetricaNameAttribute();
        public YandexAppMetricaCounterAttribute paid_total = new YandexAppMetricaCounterAttribute("paid_total");
        public YandexAppMetricaNumberAttribute level = new YandexAppMetricaNumberAttribute("level");
        public YandexAppMetricaNumberAttribute battles = new YandexAppMetricaNumberAttribute("battles");
        public YandexAppMetricaNumberAttribute hard_currency_balance = new YandexAppMetricaNumberAttribute("hard_currency_balance");
        public YandexAppMetricaNumberAttribute soft_currency_balance = new YandexAppMetricaNumberAttribute("soft_currency_balance");
        public YandexAppMetricaNumberAttribute ruby_currency_balance = new YandexAppMetricaNumberAttribute("ruby_currency_balance");
        public YandexAppMetricaStringAttribute profileID = new YandexAppMetricaStringAttribute("profileID");
        public YandexAppMetricaNumberAttribute premium_status = new YandexAppMetricaNumberAttribute("premium_status");
        public YandexAppMetricaStringAttribute reg_date = new YandexAppMetricaStringAttribute("reg_date");
        public YandexAppMetricaBooleanAttribute payer = new YandexAppMetricaBooleanAttribute("payer");


        /// <summary>
        /// Applies one caller-built update, then reports the whole accumulated profile, not just
        /// this change.
        /// </summary>
        public void UpdatePlayerProfile(YandexAppMetricaUserProfileUpdate update)
        {
            userProfile.Apply(update);
            AppMetrica.Instance.ReportUserProfile(userProfile);
            UnityEngine.Debug.Log(string.Format("{0} UpdatePlayerProfile: this.userProfile.GetUserProfileUpdates().Count = {1}", name, userProfile.GetUserProfileUpdates().Count));
            // The warning fires once more than 5000 updates have piled up in userProfile.
            if (userProfile.GetUserProfileUpdates().Count > 5000)
            {
                UnityEngine.Debug.LogWarningFormat("<color=red><b>IT'S OVER 5000!!!</color></b>");
            }
        }
        /// <summary>
        /// Rebuilds the standard attributes from the backend's current player data and reports them
        /// in one call.
        /// </summary>
        public void UpdatePlayerProfile()
        {
            userProfile.Apply(userName.WithValue(App.Backend.PlayerData.Player.Name));
            userProfile.Apply(level.WithValue(App.Backend.PlayerLevel));
            userProfile.Apply(battles.WithValue(App.Backend.Battles));
            userProfile.Apply(hard_currency_balance.WithValue(App.Backend.PlayerData.Player.Money.Gold));
            userProfile.Apply(soft_currency_balance.WithValue(App.Backend.PlayerData.Player.Money.Silver));
            userProfile.Apply(ruby_currency_balance.WithValue(App.Backend.PlayerData.Player.Money.Point));
            userProfile.Apply(profileID.WithValue(App.Backend.PlayerData.Player.Id));

            // Ties AppMetrica's profile ID to the backend player Id, which is also stored as the
            // profileID attribute.
            AppMetrica.Instance.SetUserProfileID(App.Backend.PlayerData.Player.Id);

            // The time remaining until premium ends, measured from the backend's own clock.
            var pOD = App.Backend.PlayerData.Player.Premium.EndTime - App.Backend.PlayerData.Now;

            // TimeSpan.Days keeps only whole days, e.g. 2 days 23 hours gives 2. An end time
            // already past gives zero or a negative number.
            userProfile.Apply(premium_status.WithValue(pOD.Days));

            UnityEngine.Debug.Log("AppMetricaAnalyticsService UpdatePlayerProfile: reg_date = " + App.Backend.PlayerData.Player.Statistics.InitializeTime.ToShortDateString());
            userProfile.Apply(reg_date.WithValue(App.Backend.PlayerData.Player.Statistics.InitializeTime.ToShortDateString()));
            // The payer flag comes from whether real money was ever spent, not from paid_total.
            userProfile.Apply(payer.WithValue(BackendEx.WasRealMoneySpent()));

            AppMetrica.Instance.ReportUserProfile(userProfile);
            UnityEngine.Debug.Log(string.Format("{0} UpdatePlayerProfile: this.userProfile.GetUserProfileUpdates().Count = {1}", name, userProfile.GetUserProfileUpdates().Count));
            if (userProfile.GetUserProfileUpdates().Count > 5000)
            {
                UnityEngine.Debug.LogWarningFormat("<color=red><b>IT'S OVER 5000!!!</color></b>");
            }
        }
    }
}
