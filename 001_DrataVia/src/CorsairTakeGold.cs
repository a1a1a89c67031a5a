/*
 * Popup for claiming the daily gold of a corsair patent. InitCorsairTakeGoldFunc takes the patent
 * status and reads the day count and reward from the backend awards. It then fills the texts and
 * rebuilds a five-box strip of days around the current one. OnShow binds the back and take buttons
 * through the UI manager, and OnHide unbinds them. Taking sends TakeReward for the 7- or 21-day
 * award and hides the popup when the result arrives.
 */
using System;
using Common.Models.Results;
using DrataVia;
using UnityEngine;
using UnityEngine.UI;

public class CorsairTakeGold : BaseUICloseable
{
    #region SerializeFields

    #region Buttons
    
    [Header("Buttons")]
    [SerializeField] public Button           backButton;
    [SerializeField] public Tapper           takeItButton;  
    
    #endregion
    
    #region Text Fields

    [Header("Text Fields")]
    [SerializeField] public Text             descriptionText;
    [SerializeField] public Text             dayOfDaysText;
    
    #endregion

    #region Transform Fields

    [Header("Transform Fields")]
    [SerializeField] private GameObject      thisPanel;
    [SerializeField] private Transform       dailyFrame;

    #endregion

    #region Data Section

    [Header("Data Section")]
    [SerializeField] public CorsairDailyBox corsairDailyBox;
    
    #endregion

    #endregion

    #region SerializeFuncs

    private void Awake()
    {
        // Localized templates are re-read on a language change, but the visible texts are only
        // rebuilt by SetDividerTxt.
        Boot.Localization.OnChanged += UpdateLocalization;
    }

    #endregion

    #region ThisFields

    private int    currentDay;
    private int    goldAmount;
    private int    maxDays;

    private UIMainMenu.CurrentCorsairPatentStatus currentType;
    
    private string descriptionLoc;
    private string dayLoc;
    private string dayOfDaysLoc;
    
    #endregion

    #region ShowCloseFuncs

    protected override void OnShow()
    {
        UpdateLocalization();
        App.UIManager.Bind(
            backButton,     UIEnums.CorsairTakeGold_CleanPopUp, Hide);
        App.UIManager.Bind(
            takeItButton,   UIEnums.CorsairTakeGold_TakeItFunc, TakeItFunc);
    }

    protected override void OnHide()
    {
        App.UIManager.UnBind(UIEnums.CorsairTakeGold_CleanPopUp);
        App.UIManager.UnBind(UIEnums.CorsairTakeGold_TakeItFunc);
    }

    private void UpdateLocalization()
    {
        descriptionLoc = Boot.Localization.Get("patent_gold_description");
        dayLoc = Boot.Localization.Get("patent_gold_day");
        dayOfDaysLoc = Boot.Localization.Get("patent_gold_day_of_days");
    }
    
    #endregion
    
    #region DataFuncs

    private void CurrentPatentDay(UIMainMenu.CurrentCorsairPatentStatus typeOfPatent)
    {
        // currentDay is zero-based: with Maximum 7 and 5 remaining it is 2. Other statuses leave
        // goldAmount and currentDay unchanged.
        if (typeOfPatent == UIMainMenu.CurrentCorsairPatentStatus.shortPeriod)
        {
            var amount = App.Backend.PlayerData.Player.Awards.Corsair7.Amount;
            goldAmount = (App.Backend.Awards.Corsair7.Reward as Common.Models.Reward.MoneyReward).Value;
            currentDay = App.Backend.Awards.Corsair7.Counters.Amount.Maximum - amount;
        }

        if (typeOfPatent == UIMainMenu.CurrentCorsairPatentStatus.longPeriod)
        {
            var amount = App.Backend.PlayerData.Player.Awards.Corsair21.Amount;
            goldAmount = (App.Backend.Awards.Corsair21.Reward as Common.Models.Reward.MoneyReward).Value;
            currentDay = App.Backend.Awards.Corsair21.Counters.Amount.Maximum - amount;
        }
    }

    public void SetDividerTxt()
    {
        descriptionText.text = string.Format(descriptionLoc, goldAmount);
        // Both numbers are shown one-based. Because maxDays is Maximum - 1, Maximum 7 with
        // currentDay 2 reads as day 3 of 7.
        dayOfDaysText.text   = string.Format(dayOfDaysLoc, currentDay+1, maxDays+1);
    }

    public void InitCorsairTakeGoldFunc(UIMainMenu.CurrentCorsairPatentStatus typeOfPatent)
    {
        currentType = typeOfPatent;

        switch (currentType)
        {
            case UIMainMenu.CurrentCorsairPatentStatus.notHave:
                maxDays        = 0;
                break;
            case UIMainMenu.CurrentCorsairPatentStatus.shortPeriod:
                maxDays        = App.Backend.Awards.Corsair7.Counters.Amount.Maximum - 1;
                break;
            case UIMainMenu.CurrentCorsairPatentStatus.longPeriod:
                maxDays        = App.Backend.Awards.Corsair21.Counters.Amount.Maximum - 1;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        CurrentPatentDay(currentType);

        SetDividerTxt();

        var yelowDay   = 2;
        var counterDay = 1;

        // The strip shows five consecutive days. counterDay is the label of box 0, and box
        // yelowDay always carries currentDay + 1. The strip starts at day 1 near the beginning,
        // stops at the last day near the end, and otherwise centres the current day.
        if (currentDay < 3)
        {
            yelowDay = currentDay;
        }
        else if (currentDay > maxDays - 2)
        {
            // With Maximum 7 (maxDays 6) and currentDay 5, yelowDay is 3 and counterDay is 3, so
            // the labels run 3 to 7 with 6 highlighted.
            yelowDay   = 4 - (maxDays - currentDay);
            counterDay = maxDays - 3;
        }
        else
        {
            // With currentDay 3, the labels run 2 to 6 with the middle box (4) highlighted.
            counterDay = currentDay - 1;
        }

        // Boxes from an earlier call are destroyed before the new five are created.
        foreach (Transform child in dailyFrame.transform)
            Destroy(child.gameObject);
        
        for (int i = 0; i < 5; i++)
        {
            var inst   = Instantiate(corsairDailyBox.gameObject, dailyFrame).GetComponent<CorsairDailyBox>();
            inst.dayText.text = string.Format(dayLoc, counterDay+i);
            if (i == yelowDay)
            {
                inst.activeIcon.gameObject.SetActive(true);
            }
            else if(i>yelowDay)
            {
                // Days after the current one are dimmed; earlier days keep the plain look.
                inst.dark.gameObject.SetActive(true);
                inst.CanvasGroup.alpha = 0.7f;
            }
            
        }
    }

    private void TakeItFunc()
    {
        // Any status other than shortPeriod claims the 21-day award.
        if (currentType == UIMainMenu.CurrentCorsairPatentStatus.shortPeriod)
        {
            App.Backend.Actions.Awards.Corsair7.TakeReward(App.Backend.PlayerData, (result) =>
            {
                Debug.Log(string.Format("{0} TakeItFunc Corsair7: result = {1}, message = {2}", name, result.Success, result.Message));
                // Hide runs whether the result succeeded or not; only the log records the outcome.
                Hide();
            });
        }
        else
        {
            App.Backend.Actions.Awards.Corsair21.TakeReward(App.Backend.PlayerData, (result) =>
            {
                Debug.Log(string.Format("{0} TakeItFunc Corsair21: result = {1}, message = {2}", name, result.Success, result.Message));
                Hide();
            });
        }
    }
    #endregion
}
