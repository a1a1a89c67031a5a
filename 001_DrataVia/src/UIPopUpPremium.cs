/*
 * Popup offering two premium purchases, showing their prices, their lengths in days and the silver
 * and experience bonus percentages. Localized templates are cached and refreshed on each language
 * change; OnShow fills the texts and binds the four buttons, and OnHide unbinds them. Buying
 * stores the chosen product in productData so that BuySuccess can report the premium length to
 * analytics once the purchase succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Client.Extension;
using Warship.Models.Rewards;
using DrataVia;

public class UIPopUpPremium : BaseUICloseable
{
    #region Inspector state
    [Header("Buttons")]
    public Tapper buy10DaysPremium;
    public Tapper buy30DaysPremium;
    public Button backButton;
    public Button closeButton;

    [Header("Text Fields")]
    public Text _10DaysTxt;
    public Text _30DaysTxt;
    [Space(5)]
    public Text percentsSilverAndExp;
    [Space(5)]
    public Text buy10DaysPremiumTxt;
    public Text buy30DaysPremiumTxt;
    #endregion

    #region Private
    private int silverRate;
    private int expRate;
    private string _daysLoc;
    private string _statsLoc;
    /// <summary>
    /// The product of the latest purchase, read by BuySuccess. Starting a second purchase before
    /// the first completes replaces it.
    /// </summary>
    private ProductData productData;
    #endregion

    #region Unity lifecycle
    void Start()
    {
        Boot.Localization.OnChanged += UpdateLocalization;
    }

    protected override void OnShow()
    {
        UpdateLocalization();
        UpdateTxtFunc();
        
        App.UIManager.Bind(backButton, UIEnums.UIPopUpPremium_BackButton, Hide);
        App.UIManager.Bind(closeButton, UIEnums.UIPopUpPremium_CloseButton, Hide);
        App.UIManager.Bind(buy10DaysPremium, UIEnums.UIPopUpPremium_Buy10DaysPremium, Buy10premiumFunc);
        App.UIManager.Bind(buy30DaysPremium, UIEnums.UIPopUpPremium_Buy30DaysPremium, Buy30premiumFunc);
    }

    private void UpdateLocalization()
    {
        _daysLoc = Boot.Localization.Get("popup_premium_time");
        _statsLoc = Boot.Localization.Get("popup_premium_stats");
    }

    protected override void OnHide()
    {
        App.UIManager.UnBind(UIEnums.UIPopUpPremium_BackButton);
        App.UIManager.UnBind(UIEnums.UIPopUpPremium_CloseButton);
        App.UIManager.UnBind(UIEnums.UIPopUpPremium_Buy10DaysPremium);
        App.UIManager.UnBind(UIEnums.UIPopUpPremium_Buy30DaysPremium);
    }
    #endregion

    #region Helpers
    void Buy10premiumFunc()
    {
        // Entry 0 is the offer behind the ten-day button; its real length comes from GetPeriod.
        // Hide runs straight after Buy, so the popup closes without waiting for the purchase
        // result.
        productData = App.Purchaser.Premiums[0];
        App.Purchaser.Buy(productData, BuySuccess);
        Hide();
    }

    private void BuySuccess()
    {
        AnalyticsData.PremiumAdd(((PremiumReward)productData.item.Reward).Value / 60);
    }

    void Buy30premiumFunc()
    {
        productData = App.Purchaser.Premiums[1];
        App.Purchaser.Buy(productData, BuySuccess);
        Hide();
    }

    void UpdateTxtFunc()
    {
        // Bonuses come from Modes[1]. Multiplying by 100 and casting truncates, so 0.25 gives 25
        // and 0.339 gives 33.
        var rate = App.Backend.Modes[1].GetBonusForPremium();
        silverRate = (int) (rate.Silver * 100);
        expRate = (int)(rate.Experience * 100);
        percentsSilverAndExp.text = string.Format(_statsLoc, silverRate, expRate);
        buy10DaysPremiumTxt.text = App.Purchaser.Premiums[0].localizedPriceString;
        buy30DaysPremiumTxt.text = App.Purchaser.Premiums[1].localizedPriceString;
        // Dividing the period by 86400 gives whole days; for example, 2592000 gives 30.
        _10DaysTxt.text = $"{App.Purchaser.Premiums[0].GetPeriod() / 86400} {_daysLoc} ";
        _30DaysTxt.text = $"{App.Purchaser.Premiums[1].GetPeriod() / 86400} {_daysLoc} ";
    }
    #endregion
}
