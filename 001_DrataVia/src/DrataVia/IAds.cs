/*
 * Contract for showing forced and rewarded ads; rewarded results arrive through a ShowResult
 * callback.
 */
using System;
using UnityEngine.Advertisements;

namespace DrataVia {
    public interface IAds {
        bool IsReadyRewarded { get; }
        void Init();
        void ShowForced();
        void ShowRewarded(Action<ShowResult> callback);
    }
}
