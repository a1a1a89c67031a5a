/*
 * Analytics contract: events carry no parameter, one, a name-value pair, a string list or a
 * dictionary; purchases pass currency and revenue as strings, and Init returns an IAnalytics so
 * calls can chain.
 */
using System.Collections.Generic;

namespace DrataVia {
    public interface IAnalytics {
        IAnalytics Init();
        void Event(string eventName);
        void Event(string eventName, string param);
        void Event(string eventName, string pName, string pValue);
        void Event(string eventName, params string[] values);
        void Event(string eventName, Dictionary<string, object> parameters);
        void Purchase(string currency, string revenue);
        void ForceSend();
    }
}
