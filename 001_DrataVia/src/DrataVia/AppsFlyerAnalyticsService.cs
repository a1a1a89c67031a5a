/*
 * Sends tracking data to AppsFlyer. Init sets the key and app ID, starts the SDK, and registers
 * conversion-data and in-app validation callbacks. The one-argument and two-argument Event
 * overloads funnel into the three-argument version, which forwards only the name and the first
 * parameter. Purchase sends a fixed-shape purchase event.
 */
using System.Collections.Generic;

namespace DrataVia
{
    public class AppsFlyerAnalyticsService : BaseObj, IAnalytics
    {
        public IAnalytics Init()
        {
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID("YOUR_APP_ID");
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");

            // The callback receiver is addressed by the name "AppsFlyerTrackerCallbacks", and the
            // billing results arrive through the two named methods.
            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
            AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");

            return this;
        }

        public void Event(string eventName, string[] args)
        {
        }

        public void Event(string eventName, Dictionary<string, object> parameters)
        {
        }

        public void Event(string eventName)
        {
            Event(eventName, string.Empty, string.Empty);
        }

        public void Event(string eventName, string eventParam)
        {
            Event(eventName, eventParam, string.Empty);
        }

        /// <summary>
        /// The third argument is not sent; only eventParam reaches trackEvent.
        /// </summary>
        public void Event(string eventName, string eventParam, string str)
        {
            AppsFlyer.trackEvent(eventName, eventParam);
        }

        public void Purchase(string currency, string revenue)
        {
            // Quantity is always reported as "1", and revenue is passed as the caller's string.
            Dictionary<string, string> tmpHash = new Dictionary<string, string>();
            tmpHash.Add("af_currency", currency);
            tmpHash.Add("af_revenue", revenue);
            tmpHash.Add("af_quantity", "1");

            AppsFlyer.trackRichEvent("af_purchase_new", tmpHash);
        }

        public void ForceSend()
        {

        }

        public void Flush()
        {
            
        }
    }
}
