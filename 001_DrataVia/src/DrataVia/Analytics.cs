/*
 * Fans analytics calls out to a list of registered IAnalytics services, and separately sends debug
 * events straight to AppMetrica. Services are registered through Add, after which each Event
 * overload, Purchase and ForceSend loops over them in registration order and forwards the same
 * arguments; with no services registered these calls do nothing. The DebugEvent overloads bypass
 * that list: they wrap their data in a dictionary keyed by the given name and report it under the
 * single event name DEBUG.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrataVia
{
    public class Analytics : BaseObj, IAnalytics
    {
        /// <summary>
        /// Registered sinks in the order they were added; each one receives every forwarded call.
        /// </summary>
        List<IAnalytics> services = new List<IAnalytics>();

                

        /// <summary>
        /// Does no setup and returns this instance, so it can be used as an IAnalytics right after
        /// creation.
        /// </summary>
        public IAnalytics Init()
        {
            return this;
        }

        public void Add(IAnalytics analytics)
        {
            // IndexOf compares by equality, so adding the same service twice still leaves one
            // entry, and that service is not sent each event twice.
            if (services.IndexOf(analytics) < 0)
            {
                services.Add(analytics);
            }
        }


        #region YANDEX
        public void Event(string name)
        {
            for (int i = 0; i < services.Count; i++)
            {
                services[i].Event(name);
            }
        }

        public void Event(string name, string param)
        {
            for (int i = 0; i < services.Count; i++)
            {
                services[i].Event(name, param);
            }
        }

        public void Event(string name, string pName, string pValue)
        {
            for (int i = 0; i < services.Count; i++)
            {
                services[i].Event(name, pName, pValue);
            }
        }

        public void Event(string name, params string[] values)
        {
            for (int i = 0; i < services.Count; i++)
            {
                services[i].Event(name, values);
            }
        }

        public void Event(string name, Dictionary<string, object> parameters)
        {
            foreach (IAnalytics obj in services)
            {
                obj.Event(name, parameters);
            }
        }

        public void SendStarsRating(int stars)
        {
            // The rating goes out as a string parameter: 4 stars becomes Stars_Rating with stars =
            // "4".
            Event("Stars_Rating", "stars", stars.ToString());
        }

        public void SendStarsClicked5()
        {
            Event("Stars_Clicked_5");
        }

        public void Purchase(string currency, string revenue)
        {
            for (int i = 0; i < services.Count; i++)
            {
                services[i].Purchase(currency, revenue);
            }
        }

        public void ForceSend()
        {
            foreach (IAnalytics obj in services)
            {
                obj.ForceSend();
            }
        }
        #endregion

        #region APPMETRICA
        public void DebugEvent(string name)
        {
            string eventName = "DEBUG";
            
            Dictionary<string, object> kdata = new Dictionary<string, object>();
            // The name becomes a key with a null value; a null name makes Dictionary.Add throw
            // before anything is reported.
            kdata.Add(name, null);
            

            // Lazy initialization. Call ReportEvent() only when AppMetrica.Instance was init.
            AppMetrica.Instance?.ReportEvent(eventName, kdata);
        }

        public void DebugEvent(string name, string param)
        {
            string eventName = "DEBUG";

            Dictionary<string, object> kdata = new Dictionary<string, object>();
            kdata.Add(name, param);


            // Lazy initialization. Call ReportEvent() only when AppMetrica.Instance was init.
            AppMetrica.Instance?.ReportEvent(eventName, kdata);
        }

        public void DebugEvent(string name, string pName, string pValue)
        {
            string eventName = "DEBUG";

            Dictionary<string, object> kvdata = new Dictionary<string, object>();
            kvdata.Add(pName, pValue);

            Dictionary<string, object> kdata = new Dictionary<string, object>();
            // Nests the pair under the name: ("shop", "item", "sword") reports DEBUG with {shop:
            // {item: sword}}.
            kdata.Add(name, kvdata);

            // Lazy initialization. Call ReportEvent() only when AppMetrica.Instance was init.
            AppMetrica.Instance?.ReportEvent(eventName, kdata);
        }

        public void DebugEvent(string name, string[] values)
        {
            string eventName = "DEBUG";

            Dictionary<string, object> data = new Dictionary<string, object>();
            foreach (var value in values)
            {
                // Keys are numbered by position, with the first left bare: ["a","b","c"] gives
                // value, value1, value2. A null array makes the foreach throw.
                data.Add(data.Count == 0 ? "value" : "value" + data.Count, value);
            }

            Dictionary<string, object> kdata = new Dictionary<string, object>();
            kdata.Add(name, data);

            AppMetrica.Instance?.ReportEvent(eventName, kdata);
        }

        public void DebugEvent(string name, Dictionary<string, object> parameters)
        {
            string eventName = "DEBUG";

            Dictionary<string, object> data = new Dictionary<string, object>();
            // The caller's dictionary is nested as given under the name key.
            data.Add(name, parameters);
                        
            AppMetrica.Instance?.ReportEvent(eventName, data);
        }
        #endregion
    }
}
