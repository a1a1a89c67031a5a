/*
 * The placements and game id are constant strings, and Init runs from Awake.
 * Advertisement.Initialize is called only on supported platforms, and only while the SDK is not
 * yet initialized.
 */
using System;
using UnityEngine.Advertisements;

namespace DrataVia
{
    /// <summary>
    /// Ads through Unity Ads: a forced video between battles and a rewarded one whose outcome decides the reward.
    /// </summary>
    public class UnityAds : BaseObj, IAds
    {
        private const string GameId = "dratavia";
        private const string ForcedPlacement = "video";
        private const string RewardedPlacement = "rewardedVideo";

        public bool IsReadyRewarded => Advertisement.IsReady(RewardedPlacement);

        private void Awake()
        {
            Init();
        }

        public void Init()
        {
            if (!Advertisement.isInitialized && Advertisement.isSupported)
            {
                Advertisement.Initialize(GameId);
            }
        }

        public void ShowForced()
        {
            // If the forced placement is not ready, the call does nothing and no ad is shown.
            if (Advertisement.IsReady(ForcedPlacement))
            {
                Advertisement.Show(ForcedPlacement);
            }
        }

        public void ShowRewarded(Action<ShowResult> callback)
        {
            // Unlike ShowForced, this has no readiness check, so callers can check IsReadyRewarded
            // first; the callback gets the ShowResult, such as Finished or Skipped.
            Advertisement.Show(RewardedPlacement, new ShowOptions { resultCallback = callback });
        }
    }
}
