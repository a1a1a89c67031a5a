/*
 * Each report is wrapped in a delegate and handed to Log. Log runs the delegate at once when the
 * Facebook SDK is initialized, and otherwise from the callback of FB.Init.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace DrataVia
{
    /// <summary>
    /// Reports purchases, battles and the tutorial's end to Facebook, starting its SDK on first use.
    /// </summary>
    public static class FacebookSDK
    {
        public static void Purchased(ProductData product, bool offer = true)
        {
            // The localized price and currency code come from the product, with the product's id
            // as the content id and the offer flag, which is true by default.
            Log(() => FB.LogPurchase(product.localizedPrice, product.isoCurrencyCode, new Dictionary<string, object>
            {
                [AppEventParameterName.ContentID] = product.id,
                ["offer"] = offer
            }));
        }

        public static void BattleFinished(int battles)
        {
            // The battle count is sent as the Level parameter, with no value to sum.
            Log(() => FB.LogAppEvent("battle_finished", null, new Dictionary<string, object> { [AppEventParameterName.Level] = battles }));
        }

        public static void TutorialCompleted()
        {
            Log(() => FB.LogAppEvent(AppEventName.CompletedTutorial));
        }

        private static void Log(Action log)
        {
            if (FB.IsInitialized)
            {
                log();
                return;
            }
            // FB.ActivateApp runs only on this path, after init and before the first event is
            // logged.
            FB.Init(() =>
            {
                FB.ActivateApp();
                log();
            });
        }
    }
}
