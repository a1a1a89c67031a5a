/*
 * A lazily created singleton that holds the app's persistent settings as SettingVar objects over
 * PlayerPrefs, along with a JSON list of purchases and a prefixed string cache for ICache. Its
 * constructor defines each setting with a default, persists the first-run time and the offer
 * windows derived from it, and may move the second offer window. Later launches read these values
 * back from PlayerPrefs. Count and Get(index) expose the settings in the order the constructor
 * adds them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Common.Models.Data;

namespace DrataVia
{
    public class Settings : ICache
    {
        public static Settings Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new Settings();
                }
                return instance;
            }
        }

        [Serializable]
        public class PurchaseData
        {
            public string date;
            public string productId;

            public PurchaseData(string setDate, string setId)
            {
                date = setDate;
                productId = setId;
            }
        }

        /// <summary>
        /// JsonUtility cannot serialize a bare List at top level, so the list is wrapped in this
        /// class.
        /// </summary>
        [Serializable]
        public class PurchasesList
        {
            public List<PurchaseData> purchasesList;
        }

        public List<PurchaseData> GetPurchasesList()
        {
            // Returns null when the key is absent or empty; otherwise it returns a new list parsed
            // from the stored JSON on every call.
            return UnityEngine.PlayerPrefs.GetString("purchases_list") == string.Empty ? null : JsonUtility.FromJson<PurchasesList>(UnityEngine.PlayerPrefs.GetString("purchases_list")).purchasesList;
        }

        public void AddToPurchasesList(string id)
        {
            // The "G" format uses the current culture and has one-second resolution, so the same
            // product added twice within one second is stored only once.
            var time = DateTime.UtcNow.ToString("G");

            var newItem = new PurchaseData(time, id);

            // The whole list is read, appended to and written back as one JSON string.
            var listToAdd = GetPurchasesList() ?? new List<PurchaseData>();

            if (listToAdd.Exists(item => item.date == newItem.date && item.productId == newItem.productId))
                return;
            
            listToAdd.Add(newItem);

            var purchasesList = new PurchasesList() { purchasesList = listToAdd};

            var jsonStr = JsonUtility.ToJson(purchasesList);
                   
            UnityEngine.PlayerPrefs.SetString("purchases_list", jsonStr);
        }

        public int Count
        {
            get
            {
                return vars.Count;
            }
        }
        public SettingVar Get(int index)
        {
            // The index runs from 0 to Count - 1 in constructor order; outside that range List
            // throws ArgumentOutOfRangeException.
            return vars[index];
        }

        List<SettingVar> vars = new List<SettingVar>();

        public SettingVar SoundVolume             { get; private set; }
        public SettingVar MusicVolume             { get; private set; }
        public SettingVar Sensitivity             { get; private set; }
        public SettingVar GraphicsLevel           { get; private set; }
        public SettingVar StartKitViews           { get; private set; }
        public SettingVar MenuAdsViews            { get; private set; }
        public SettingVar BattlesStarted          { get; private set; }
        public SettingVar RateShowed              { get; private set; }
        public SettingVar GoodWater               { get; private set; }
        public SettingVar FirstRunTime            { get; private set; }
        public SettingVar Offer1Starts            { get; private set; }
        public SettingVar Offer1Ends              { get; private set; }
        public SettingVar Offer2Starts            { get; private set; }
        public SettingVar Offer2Ends              { get; private set; }
        public SettingVar IsGoogleAuth            { get; internal set; }
        public SettingVar LastRateUsShowedDate    { get; private set; }
        public SettingVar BattlesSinceLvl6        { get; private set; }
        public SettingVar TermsOfUseAccepted      { get; private set; }
        public SettingVar LastMailSentDateTime    { get; private set; }

        const string CommonCachePrefix = "common_cache_";

        Settings()
        {
            SettingVar set     = new SettingVar("sound_volume", "1.0"); vars.Add(set); SoundVolume = set;
            set                = new SettingVar("music_volume", "1.0"); vars.Add(set); MusicVolume = set;
            set                = new SettingVar("sensitivity", "0.5");  vars.Add(set); Sensitivity = set;
            set                = new SettingVar("graphics_level", "2"); vars.Add(set); GraphicsLevel = set;

            set                = new SettingVar("start_kit_views", "0");vars.Add(set); StartKitViews = set;
            set                = new SettingVar("menu_ads_views", "0"); vars.Add(set); MenuAdsViews = set;

            set                = new SettingVar("battles_started", "0"); vars.Add(set); BattlesStarted = set;
            set                = new SettingVar("rate_showed", "0"); vars.Add(set); RateShowed = set;
            
            int count = SystemInfo.systemMemorySize;
            // Defaults to true with more than 2048 MB of system memory or a vendor name containing
            // "vidia", but only while no value is stored. It is not added to vars, so Count, Get
            // and Reset skip it.
            set                =  new SettingVar("goodWater", count > 2048 || SystemInfo.graphicsDeviceVendor.ToLower().Contains("vidia"));
            GoodWater          = set;

            set                = new SettingVar("google_auth", "1"); vars.Add(set); IsGoogleAuth = set;

            var curTime        = DateTime.UtcNow;
            // Saving right away fixes the first launch's UTC time; on later launches the stored
            // ticks win over the current time.
            set                = new SettingVar("first_run_time", curTime); vars.Add(set); FirstRunTime = set;
            set.Save();

            // Offer 1 runs from the first run until one day later; both ends are saved so they
            // stay fixed.
            set                = new SettingVar("offer_1_starts", FirstRunTime.DateTimeUTC);               vars.Add(set); Offer1Starts = set;
            set.Save();
            set                = new SettingVar("offer_1_ends",    FirstRunTime.DateTimeUTC.AddDays(1));    vars.Add(set); Offer1Ends = set;
            set.Save();
            // Offer 2 defaults to two to three days after the first run but is not saved here, so
            // the check below can still move it.
            set                = new SettingVar("offer_2_starts",  FirstRunTime.DateTimeUTC.AddDays(2));    vars.Add(set); Offer2Starts = set;
            set                = new SettingVar("offer_2_ends",    FirstRunTime.DateTimeUTC.AddDays(3));    vars.Add(set); Offer2Ends = set;
            
            set                = new SettingVar("last_rate_showed_date", DateTime.MinValue);               vars.Add(set); LastRateUsShowedDate = set;
            set                = new SettingVar("battles_since_lvl6", "0");            vars.Add(set); BattlesSinceLvl6 = set;
            set                = new SettingVar("terms_of_use_accepted", string.Empty);  vars.Add(set); TermsOfUseAccepted = set;

            set                = new SettingVar("last_mail_sent", DateTime.MinValue); vars.Add(set); LastMailSentDateTime = set;
            set.Save();

            // The time is truncated to whole minutes, so it is 0 on the first launch and the
            // offer-2 defaults stay unsaved. If offer 2 was never stored, a relaunch five minutes
            // after the first run makes it start now and end one day later.
            int minutesFromStart = (int)(curTime - FirstRunTime.DateTimeUTC).TotalMinutes;
            if (Offer2Starts.NotSet && minutesFromStart >= 2)
            {
                Offer2Starts.SetDateTime(curTime); 
                Offer2Ends.SetDateTime(curTime.AddDays(1));
                Offer2Starts.Save(); Offer2Ends.Save();
            }
        }

        public bool Has(string name)
        {
            return UnityEngine.PlayerPrefs.HasKey(name);
        }

        public bool Lack(string name)
        {
            return !Has(name);
        }

        public void Reset()
        {
            // DeleteAll also removes the purchases list, the cache entries and the goodWater key.
            // Only the settings in vars are written back, each with the default fixed at
            // construction, so FirstRunTime gets the UTC time captured when this instance was
            // built.
            UnityEngine.PlayerPrefs.DeleteAll();
            for (int i = 0; i < vars.Count; ++i)
            {
                vars[i].Reset();
            }
        }

        #region ICache implementation

        public string Get(string key)
        {
            // Keys get the common_cache_ prefix so cache entries do not share names with settings;
            // a missing key yields an empty string.
            return PlayerPrefs.GetString(CommonCachePrefix + key);
        }

        public void Set(string key, string data)
        {
            PlayerPrefs.SetString(CommonCachePrefix + key, data);
        }

        #endregion

        private static Settings instance;

    }

}
