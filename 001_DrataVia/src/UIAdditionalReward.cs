/*
 * Shows the post-battle screen that offers extra rewards for rewarded ads: free gold, a doubled
 * match reward or a silver chest. During the tutorial, OnShow skips straight to the menu. A player
 * with fewer than 10 battles and no real-money spending first gets a forced ad; once it finishes,
 * the free buttons let them claim one reward without a second ad. A backend POST supplies the
 * number of daily views left. That number and adShownAlready decide which button set is shown.
 * Each claim clears adShownAlready and refreshes the count.
 */
using Common.Client.Serializers;
using Common.Models.Reward;
using Newtonsoft.Json;
using DrataVia;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using ShowResult = UnityEngine.Advertisements.ShowResult;

public class UIAdditionalReward : BaseUICloseable
{
    public bool isTakedX2 { get; set; }
    [SerializeField] private Text views;
    [SerializeField] private Text everyBattlePlusOneView;
    [SerializeField] private Text x2Gold;
    [SerializeField] private Text x2Silver;
    [SerializeField] private Text x2Exp;
    [SerializeField] private Text next;

    [SerializeField] private GameObject moneyRewardView;
    [SerializeField] private GameObject x2RewardView;
    [SerializeField] private Text silverOnRewardView;
    [SerializeField] private Text expOnRewardView;
    [SerializeField] private GameObject x2gameObject;
    [SerializeField] private Button[] buttons;
    [SerializeField] private Button[] freeButtons;
    /// <summary>
    /// Only shown as the denominator in "views N / 7"; whether a claim is allowed depends only on
    /// currentViews.
    /// </summary>
    private const int VIEWS_CAP = 7;
    private int currentViews;
    /// <summary>
    /// A claim needs at least one view left, as last reported by the server or lowered locally in
    /// ClickGold.
    /// </summary>
    private bool CanTake()
    {
        
        return currentViews > 0;
    }
    public void CloseAllRewardsView()
    {
        moneyRewardView.SetActive(false);
        x2RewardView.SetActive(false);
    }
    
    /// <summary>
    /// Marks the back-button event as handled without closing, so the hardware back button cannot
    /// dismiss this screen; an event another handler has already flagged is left alone.
    /// </summary>
    protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
    {
        if (e.flag) return;
        e.flag = true; 
    }
    
    /// <summary>
    /// If a forced ad was watched but no reward was claimed, analytics logs it as "no_reward".
    /// Resetting the flag lets the next OnShow offer a forced ad again.
    /// </summary>
    public void GoToMenu()
    {
        if (adShownAlready)
        {
            AnalyticsData.VideoAdsWatchResult(ShowResult.Finished,$"{name} ForcedVideoAd", "no_reward");
        }
        adShownAlready = false;
        App.EventsManager.Raise(EventLogic.SkipAdditionalReward);
    }

    private void FillX2RewardText()
    {
        // Recomputes the match reward from damage and kills and shows each base value beside its
        // double; for example, silver 150 becomes "150(300)".
        var rewards = BackendEx.CalcRewards(App.Match.Damage, App.Match.Kills);
        int silver = rewards.money.Silver;
        int exp = rewards.exp;
        int x2Silv = silver * 2;
        int x2Expi = exp * 2;
        silverOnRewardView.text = x2Silv.ToString();
        expOnRewardView.text = x2Expi.ToString();
        x2Silver.text = silver + "<color=#FFC55D>(" + x2Silv + ")</color>";
        x2Exp.text = exp + "<color=#FFC55D>(" + x2Expi + ")</color>";
    }

    private bool adShownAlready = false;

    protected override void OnShow()
    {
        
        CloseAllRewardsView();
        // Reset on every show; RefreshCurrentViews hides x2gameObject while this is true.
        isTakedX2 = false;

        // During the tutorial there is no ad and no server request, only the skip event.
        if (App.TutorialHandler.IsActive)
        {
            GoToMenu();
            return;
        }
        
        Debug.Log($"App.TutorialHandler.IsActive = {App.TutorialHandler.IsActive}, App.Backend.Battles = {App.Backend.Battles}, BackendEx.WasRealMoneySpent = {BackendEx.WasRealMoneySpent()}");
        // The forced ad runs asynchronously, so the views request and the reward text below start
        // before the ad ends.
        if(!App.TutorialHandler.IsActive && App.Backend.Battles < 10 && !BackendEx.WasRealMoneySpent() && !adShownAlready)
        {
            ShowForcedAd();
        }
        RefreshCurrentViews();
        FillX2RewardText();
        
        
    }

    /// <summary>
    /// Only a Finished result sets the flag and switches to the free buttons; Show logs any other
    /// result, and the ad buttons stay.
    /// </summary>
    private void ShowForcedAd()
    {
        Show(() =>
        {
            adShownAlready = true;
            SetButtons();
        }, "ForcedVideoAd");
        
    }

    private void RefreshCurrentViews()
    {
        // Sends an empty-body POST whose response carries the remaining daily views. On failure
        // the error is only logged and currentViews keeps its old value.
        App.Backend._api.SendPost( $"{App.BackendServer}api/player/adv", "", (str) =>
        {
            currentViews = Json.Deserialize<AdvDailyResponse>(str).AdvDailyViews;
            x2gameObject.SetActive(!isTakedX2);
            SetButtons();

            string a1 = Boot.Localization.Get("every_battle_plus_view");

            a1 = a1.Replace("+1", "<color=#FFC55D>+1</color>");
            everyBattlePlusOneView.text = a1;
            
            // Result looks like "Views 3 / 7", with the numbers coloured.
            var a2 = Boot.Localization.Get("views") + "<color=#FFC55D> " + currentViews + " / " + VIEWS_CAP + "</color>";
            views.text = a2;

        }, (f) =>
        {
            Debug.LogError("fail "+f);
        });
    }

    /// <summary>
    /// When views remain, exactly one set is visible: the ad buttons before a forced ad, the free
    /// buttons after it. With zero views, both sets are hidden.
    /// </summary>
    private void SetButtons()
    {
        Debug.Log($"checking buttons, this.adShownAlready = {adShownAlready}");
        foreach (Button but in buttons)
        {
            but.gameObject.SetActive(CanTake() && !adShownAlready);
        }

        foreach (Button but in freeButtons)
        {
            but.gameObject.SetActive(CanTake() && adShownAlready);
        }
    }

    public void ClickGold()
    {
        if(!CanTake()) return;
        // Forced-ad path: no new ad is played, because the finished forced ad pays for this claim.
        if (adShownAlready)
        {
            TakeG();
            SpawnRewardGold();
            adShownAlready = false;
            // Refreshes now and again after 3 seconds, so the display also catches a count the
            // server updates later.
            Boot.WaitTime(3, RefreshCurrentViews);
            RefreshCurrentViews();
        }
        else
        {
            Show(() =>
            {
                TakeG();
                SpawnRewardGold();
                Boot.WaitTime(2, RefreshCurrentViews);
                // The local decrement keeps CanTake current until the delayed refresh arrives; the
                // guard stops it going below zero.
                if (currentViews > 0)
                {
                    currentViews--;
                }
            }, "ClickGold");
        }
    }

    public void ClickX2()
    {
        if(!CanTake()) return;

        if (adShownAlready)
        {
            App.Match.ApplyReward(true);
            SpawnRewardX2();
            // The analytics label tells a forced-ad claim ("ForcedVideoAd") from an ad-per-click
            // claim ("ClickX2").
            AnalyticsData.VideoAdsWatchResult(ShowResult.Finished,$"{name} ForcedVideoAd", "x2");
            adShownAlready = false;
            Boot.WaitTime(3, RefreshCurrentViews);
            RefreshCurrentViews();
        }
        else
        {
            Show(() =>
            {
                App.Match.ApplyReward(true);
                SpawnRewardX2();
                AnalyticsData.VideoAdsWatchResult(ShowResult.Finished,$"{name} ClickX2", "x2");
                Boot.WaitTime(3, RefreshCurrentViews);
                RefreshCurrentViews();
            }, "ClickX2");
        }
    }

    public void ClickSilverChest()
    {
        if(!CanTake()) return;
        if (adShownAlready)
        {
            // The chest view is set up first and only then shown; the ad path below uses the same
            // order.
            App.UI.ChestView.Init(ChestsType.silver,true,true);
            AnalyticsData.VideoAdsWatchResult(ShowResult.Finished,$"{name} ForcedVideoAd", "SilverChest", 1);
            App.UI.ChestView.Show();
            adShownAlready = false;
            Boot.WaitTime(3, RefreshCurrentViews);
            RefreshCurrentViews();
        }
        else
        {
            Show(() =>
            {
                App.UI.ChestView.Init(ChestsType.silver,true,true);
                AnalyticsData.VideoAdsWatchResult(ShowResult.Finished,$"{name} SilverChest", "SilverChest", 1);
                App.UI.ChestView.Show();
                Boot.WaitTime(3, RefreshCurrentViews);
                RefreshCurrentViews();
            }, "SilverChest");
        }
    }

    /// <summary>
    /// Wraps App.Ads.ShowRewarded. The success callback runs only on Finished; any other result is
    /// logged with the choice label and "no_reward".
    /// </summary>
    void Show(System.Action sucessCallback, string choice)
    {
        App.Ads.ShowRewarded(result =>
        {
            if (result == ShowResult.Finished)
            {
                sucessCallback();
            }
            else
            {
                 AnalyticsData.VideoAdsWatchResult(result,$"{name} {choice}", "no_reward");
            }
        });
    }


    /// <summary>
    /// Asks the backend for free gold. On success it reads the granted reward from Awards.FreeGold
    /// and, if its type is "money", logs a money change as a price with the negated value, plus an
    /// ad-watch event. Nothing happens on failure.
    /// </summary>
    private void TakeG()
    {
        App.Backend.RewardFreeGold(resultReward =>
        {
            if (resultReward.Success)
            {
                Reward gold = App.Backend.Awards.FreeGold.Reward;
                if (gold.Type == "money")
                {
                    var goldMoney = (MoneyReward)gold;
                    var daPrice = new Common.Models.Price.MoneyPrice()
                    {
                        Kind = goldMoney.Kind,
                        Value = -goldMoney.Value,
                        Type = goldMoney.Type
                    };

                    AnalyticsData.ChangeMoney("commercial_view/freeGold", "commercial_view", daPrice, name);

                    AnalyticsData.VideoAdsWatchResult(ShowResult.Finished, $"{name} {(adShownAlready ? "ForcedVideoAd" : "ClickGold")}",
                        gold.Type, gold.GetMoney());
                }
            }
        });
    }

    private void SpawnRewardGold()
    {
        moneyRewardView.SetActive(true);
    }
    
    private void SpawnRewardX2()
    {
        x2RewardView.SetActive(true);
    }

    
    /// <summary>
    /// Maps the response's "advDailyViews" JSON field.
    /// </summary>
    public class AdvDailyResponse
    {
        [JsonProperty("advDailyViews")]
        public int AdvDailyViews { get; set; }
    }
}
