/*
 * Drives the ship customization screen: it lists sails and flags for the current ship, previews a
 * picked item on the map ship, and buys or installs it through the backend. Init builds a fixed
 * pool of item views once, and each OnShow rebuilds CurrentShip and both data lists, then opens
 * the sails tab. Item views call OnSailsClicked or OnFlagClicked, which record the chosen entry,
 * preview it and set up the action button through OnClickedCommon. The action button buys an
 * unowned item or installs an owned one, and the callbacks update the shared entry objects and
 * redraw the affected rows. Switching tabs or hiding reverts a preview that differs from what
 * CurrentShip has installed.
 */
using System.Collections.Generic;
using Common.Models.Price;
using DrataVia;
using UnityEngine;
using UnityEngine.UI;
using Warship.Models.Data.Skins;
using Warship.Models.Prices;
using Warship.Models.Rewards;
using System;
using UnityEngine.Events;
using Warship.Models.Data.Effects;

public class UICustomization : BaseUI
{
    /// <summary>
    /// Number of item views Init instantiates and hands to _listContainer; the views are made once,
    /// not per data entry.
    /// </summary>
    [SerializeField] private int _itemsMaxOnscreenCount = 15;

    [SerializeField] private GameObject _uiItemPrefab;
    [SerializeField] private Transform _uiItemsAnchor;
    /// <summary>
    /// One selection frame shared by all item views; a view reparents it under its own anchor when
    /// picked, so at most one view shows it.
    /// </summary>
    [SerializeField] private RectTransform _selectorFrame;

    /// <summary>
    /// Shown when the chosen entry can be bought or installed; _noButtonAnchor takes its place when
    /// there is nothing to do, such as for the installed entry.
    /// </summary>
    [SerializeField] private GameObject _buttonAnchor;
    [SerializeField] private GameObject _noButtonAnchor;

    [SerializeField] private Toggle _showSailsButton;
    [SerializeField] private Toggle _showFlagsButton;

    [SerializeField] private FixedSizeListHorizontal _listContainer;
    [SerializeField] private Tapper _setBuyCustomizationButton;
    [SerializeField] private Text _notBuyButtonText;
    [SerializeField] private Text _buyButtonText;
    [SerializeField] private Text _priceText;
    [SerializeField] private Image _currencyImg;
    [SerializeField] private Text _sailsButtonText;
    [SerializeField] private Text _flagsButtonText;

    /// <summary>
    /// Per-tab entries rebuilt on each OnShow; item views render these same objects, so changing
    /// IsSet or IsBought here and re-applying redraws the row.
    /// </summary>
    private List<IUICustomizationElementContent> _sailsItemsData;
    private List<IUICustomizationElementContent> _flagItemsData;

    /// <summary>
    /// Last picked entry per tab; it stays picked across tab switches and is what the action button
    /// acts on and what the fallback checks compare.
    /// </summary>
    private SailsItemData _sailsChosenData;
    private FlagItemData _flagChosenData;
    /// <summary>
    /// Item view of the last pick; the buy and install callbacks re-apply the chosen data to it so
    /// its lock and installed marks refresh.
    /// </summary>
    private UICustomizationItem _chosenUIItem;


    /// <summary>
    /// Entry currently installed on the ship, found by IsSet in OnShow and moved to the chosen
    /// entry after a successful install.
    /// </summary>
    private SailsItemData _sailsSetData;
    private FlagItemData _flagSetData;

    /// <summary>
    /// Upper-cased localized labels, refreshed by UpdateLocalization on each show and whenever the
    /// language changes.
    /// </summary>
    private string _sailsButtonLocalized;
    private string _flagsButtonLocalized;
    private string _buyButtonLocalized;
    private string _useButtonLocalized;

    /// <summary>
    /// Backend snapshot of the ship; its Skin, Skins, Flag and Flags decide each entry's IsBought
    /// and IsSet and are what previews fall back to. Rebuilt after each successful install.
    /// </summary>
    public Warship.Models.Dummy.ShipDummy CurrentShip { get; private set; }

    /// <summary>
    /// Active tab; item views read it to know which entry type they hold, and the action button
    /// treats every value other than Sails as flags.
    /// </summary>
    public CustomizationType CustomizationType { get; private set; }

    /// <summary>
    /// Time.time of the last action-button tap, read by WaitButton.
    /// </summary>
    float lastTimeClick;

    /// <summary>
    /// Must run before the screen is first shown, because OnShow clears the lists created here.
    /// Each pooled view is bound with its pool position as id.
    /// </summary>
    public void Init()
	{
        Debug.Log(name + " Init");

        _sailsItemsData = new List<IUICustomizationElementContent>();
		_flagItemsData = new List<IUICustomizationElementContent>();

		List<IScrollableListElement> uiItems = new List<IScrollableListElement>();

		for (int i = 0; i < _itemsMaxOnscreenCount; i++)
		{
			GameObject item = Instantiate(_uiItemPrefab, _uiItemsAnchor);
			UICustomizationItem ci = item.GetComponent<UICustomizationItem>();
            ci.Init(_selectorFrame, this, i);

            uiItems.Add(ci);

			item.SetActive(true);
		}

		_listContainer.Init(uiItems);

        // WaitButton is passed along with the handler, and SetBuyButtonOnClick stamps
        // lastTimeClick, so WaitButton returns false for a tap within 0.5 s of the previous one.
        App.UIManager.Bind(_setBuyCustomizationButton, UIEnums.UICustomization_SetBuyCustomization, SetBuyButtonOnClick, 0, WaitButton, true);

        Boot.Localization.OnChanged += UpdateLocalization;
    }

    /// <summary>
    /// True only once more than half a second has passed since the last tap: a tap at 10.2 s after
    /// one at 10.0 s gives 0.2, so false.
    /// </summary>
    bool WaitButton()
    {
        return Time.time - lastTimeClick > 0.5f;
    }

    private void UpdateLocalization()
    {
        _buyButtonLocalized = Boot.Localization.Get("popup_open_chest_buy").ToUpper();
        _useButtonLocalized = Boot.Localization.Get("work_shop_use").ToUpper();
        _sailsButtonLocalized = Boot.Localization.Get("ui_customization_sail").ToUpper();
        _flagsButtonLocalized = Boot.Localization.Get("ui_customization_flag").ToUpper();
    }
	/// <summary>
	/// Entries must be built after CurrentShip, since GetSailsUIItemData and GetFlagsUIITemData
	/// read its owned and installed items.
	/// </summary>
	protected override void OnShow()
	{
        UpdateLocalization();
        _sailsButtonText.text = _sailsButtonLocalized;
        _flagsButtonText.text = _flagsButtonLocalized;


        // Cleared so repeated shows do not append duplicate entries.
        _flagItemsData.Clear();
		_sailsItemsData.Clear();

        CurrentShip = App.Backend.BuildCurrentShip();
		// Backend catalog for the current ship; a null Skins or Flags leaves that tab empty.
		ShipSkinsData shipData = App.Backend.SkinsData[App.Backend.CurrentShipIndex];
		if (shipData.Skins != null)
		{
			// For passes each element with its position, which becomes the entry's BdIndex used
			// later to index this catalog when buying.
			shipData.Skins.For((s, i) =>
				{
					SailsItemData data = GetSailsUIItemData(s, i);
					if (data.IsSet)
					{
						_sailsSetData = data;
					}
					_sailsItemsData.Add(data);
				});
		}

		if (shipData.Flags != null)
		{
			shipData.Flags.For((f, i) =>
				{
					FlagItemData data = GetFlagsUIITemData(f, i);
					if (data.IsSet)
					{
						_flagSetData = data;
					}
					_flagItemsData.Add(data);
				});
		}
       
	        // After sorting, list position no longer matches BdIndex, so later code finds entries
	        // by reference or by BdIndex rather than by position.
	        _sailsItemsData.Sort(SkinsUIMapper.SkinDataComparer);
		    _flagItemsData.Sort(SkinsUIMapper.SkinDataComparer);

		// Called directly because the toggle listeners are added only below, so the isOn changes
		// that follow run no handler of this screen.
		SetSails(true);

		_showFlagsButton.isOn = false;
		_showSailsButton.isOn = true;
        // Added on each show and removed in OnHide, so the handlers are not registered twice.
        _showSailsButton.onValueChanged.AddListener(SetSails);
        _showFlagsButton.onValueChanged.AddListener(SetFlags);

        // Nothing is picked on show, so the selector and action button start hidden.
        _selectorFrame.gameObject.SetActive(false);

        _buttonAnchor.gameObject.SetActive(false);
        _noButtonAnchor.gameObject.SetActive(true);

    }

    /// <summary>
    /// Reverts the preview of the open tab to the installed item; the other tab was already
    /// reverted when the user switched away from it.
    /// </summary>
    protected override void OnHide()
	{
        _showSailsButton.onValueChanged.RemoveListener(SetSails);
        _showFlagsButton.onValueChanged.RemoveListener(SetFlags);

        if(CustomizationType == CustomizationType.Flag)
        {
            CheckFallbackFlag();
        }
        else if (CustomizationType == CustomizationType.Sails)
        {
            
            CheckFallbackSails();
        }
    }

    /// <summary>
    /// Reacts only to the toggle turning on. Shows the flag entries, puts back the installed sails
    /// if another sails entry was previewed, and hides the action button until a flag is picked.
    /// </summary>
    private void SetFlags(bool isOn)
    {
        if (isOn)
        {
            CustomizationType = CustomizationType.Flag;
            _listContainer.Reset(_flagItemsData);
            CheckFallbackSails();
            _buttonAnchor.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sails counterpart of SetFlags; it also runs on every show.
    /// </summary>
    private void SetSails(bool isOn)
    {
        if (isOn)
        {
            CustomizationType = CustomizationType.Sails;
            _listContainer.Reset(_sailsItemsData);
            CheckFallbackFlag();
            _buttonAnchor.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// The button state is set from the new entry before it is marked chosen. Clearing the previous
    /// pick first keeps a single IsChosen entry per tab, and the preview changes only the map ship,
    /// not the backend.
    /// </summary>
    public void OnSailsClicked(SailsItemData data, UICustomizationItem button)
    {
        OnClickedCommon(data);

        if (_sailsChosenData != null)
        {
            _sailsChosenData.IsChosen = false;
        }
        _sailsChosenData = data;
        _sailsChosenData.IsChosen = true;

        App.MapMenu.SetShipSails(data.Name);

        _chosenUIItem = button;
    }

    /// <summary>
    /// Same flow for flags; the preview casts BdIndex to FlagType, so a flag's position in the
    /// backend catalog picks its picture.
    /// </summary>
    public void OnFlagClicked(FlagItemData data, UICustomizationItem button)
    {
        OnClickedCommon(data);

		if (_flagChosenData != null)
        {
            _flagChosenData.IsChosen = false;
        }
		_flagChosenData = data;
        _flagChosenData.IsChosen = true;

        App.MapMenu.SetShipFlag((FlagType)data.BdIndex);

        _chosenUIItem = button;
    }

    /// <summary>
    /// Picks one of three button states: installed shows no button, owned but not installed shows
    /// the use label, otherwise the buy label with the price, e.g. Price 500 shows "500" beside the
    /// currency icon.
    /// </summary>
    void OnClickedCommon(IUICustomizationElementContent data)
    {
        if (data.IsSet)
        {
            _notBuyButtonText.gameObject.SetActive(true);
            _buyButtonText.gameObject.SetActive(false);
            _priceText.gameObject.SetActive(false);
            _currencyImg.gameObject.SetActive(false);
            _buttonAnchor.gameObject.SetActive(false);
            _noButtonAnchor.gameObject.SetActive(true);
        }
        else if (data.IsBought)
        {
            _notBuyButtonText.gameObject.SetActive(true);
            _buyButtonText.gameObject.SetActive(false);
            _priceText.gameObject.SetActive(false);
            _currencyImg.gameObject.SetActive(false);
            _notBuyButtonText.text = _useButtonLocalized;
            _buttonAnchor.gameObject.SetActive(true);
            _noButtonAnchor.gameObject.SetActive(false);
        }
        else
        {
            _notBuyButtonText.gameObject.SetActive(false);
            _buyButtonText.gameObject.SetActive(true);
            _priceText.gameObject.SetActive(true);
            _currencyImg.gameObject.SetActive(true);
            _buyButtonText.text = _buyButtonLocalized;
            _priceText.text = data.Price.ToString();
            _buttonAnchor.gameObject.SetActive(true);
            _noButtonAnchor.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// If a previewed sails entry differs from the installed skin, puts the installed skin back on
    /// the map ship; does nothing while no sails entry has been picked.
    /// </summary>
    void CheckFallbackSails()
    {
        if(_sailsChosenData != null && _sailsChosenData.Name != (SailsSkinType)CurrentShip.Skin)
        {
            App.MapMenu.SetShipSails((SailsSkinType)CurrentShip.Skin);
        }
    }

    /// <summary>
    /// Flag counterpart, comparing the chosen entry's BdIndex with CurrentShip.Flag.
    /// </summary>
    void CheckFallbackFlag()
    {
        if (_flagChosenData != null && _flagChosenData.BdIndex != CurrentShip.Flag)
        {
            App.MapMenu.SetShipFlag((FlagType)CurrentShip.Flag);
        }
    }


    /// <summary>
    /// Acts on the chosen entry of the active tab: owned and not installed means install by
    /// EffectIndex, anything else means buy by BdIndex. Both backend calls report through callbacks
    /// that update the shared entry objects.
    /// </summary>
    void SetBuyButtonOnClick()
    {
        // Stamped before the request, so WaitButton rejects a repeated tap even while the request
        // is pending.
        lastTimeClick = Time.time;
        if (CustomizationType == CustomizationType.Sails)
        {
            if (_sailsChosenData.IsBought && !_sailsChosenData.IsSet)
            {
                App.Backend.Actions.Skins.InstallSkin(App.Backend.PlayerData,
                                                      App.Backend.CurrentShipIndex,
                                                      "skins",
                                                      _sailsChosenData.EffectIndex,
                                                      result =>
                {
                    if (result.Success)
                    {
                        // The previously installed entry loses its mark and its row is redrawn;
                        // IndexOf finds it in the sorted list by reference.
                        _sailsSetData.IsSet = false;

                        _listContainer.ApplyOnIndex(_sailsItemsData.IndexOf(_sailsSetData), _sailsSetData);

                        _sailsSetData = _sailsChosenData;
                        _sailsChosenData.IsSet = true;

                        // Cached player data is dropped before CurrentShip is rebuilt, so the
                        // rebuild reads current data and later fallback checks compare against the
                        // new skin.
                        App.Backend.PlayerData.InvalidateCacheAll();
                        CurrentShip = App.Backend.BuildCurrentShip();
                        _buttonAnchor.gameObject.SetActive(false);
                        _noButtonAnchor.gameObject.SetActive(true);
                    }
                    else
                    {
                        Debug.LogError("Can't install sail! Reason = " + result.Message);
                    }
                    // Runs on success and failure alike, refreshing the picked row's installed and
                    // locked marks.
                    _chosenUIItem.Apply(_sailsChosenData);
                });
            }
            else
            {
                // Built before the request and captured by the callback, e.g. "buy/<ship
                // name>/sails/<sails name>".
                string path = string.Format("buy/{0}/sails/{1}",
                                            App.Backend.Ships[App.Backend.CurrentShipIndex].Name,
                                            _sailsChosenData.Name);
                // The price is read from the catalog by BdIndex, the entry's position in the
                // unsorted backend list.
                MoneyPrice price = (MoneyPrice)App.Backend.SkinsData[App.Backend.CurrentShipIndex].Skins[_sailsChosenData.BdIndex].Price;
                App.Backend.Actions.Skins.BuySkin(App.Backend.PlayerData,
                                                  App.Backend.CurrentShipIndex,
                                                  "skins",
                                                  _sailsChosenData.BdIndex,
                                                  res =>
                {
                    if (res.Success)
                    {
                        // Spend is reported only after the backend confirms the purchase.
                        AnalyticsData.ChangeMoney(path, "buy", price, name);

                        // Switches the button to the use state in place; with IsBought now true,
                        // the next tap installs.
                        _notBuyButtonText.gameObject.SetActive(true);
                        _buyButtonText.gameObject.SetActive(false);
                        _priceText.gameObject.SetActive(false);
                        _currencyImg.gameObject.SetActive(false);
                        _notBuyButtonText.text = _useButtonLocalized;
                        _sailsChosenData.IsBought = true;
                    }
                    else
                    {
                        // Any failed purchase is reported as lack of money, with a link that opens
                        // the bank on its gold tab.
                        App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"), Boot.Localization.Get("popup_nomoney_ref"), () => App.UI.ShowBank("gold"));
                    }
                    _chosenUIItem.Apply(_sailsChosenData);
                });
            }
        }
        else
        {
            if (_flagChosenData.IsBought && !_flagChosenData.IsSet)
            {
                App.Backend.PlayerData.InvalidateCacheAll();
                App.Backend.Actions.Skins.InstallSkin(App.Backend.PlayerData,
                                                      App.Backend.CurrentShipIndex,
                                                      "flags",
                                                      _flagChosenData.EffectIndex,
                                                      result =>
                {
                    // Local state changes only after the backend confirms the install.
                    if (!result.Success)
                    {
                        Debug.LogError("Can't install flag! Reason = " + result.Message);
                        return;
                    }
                    _flagSetData.IsSet = false;

                    // Finds the row of the previously installed flag by BdIndex, because sorting
                    // moved positions; id stays -1 if no entry matches.
                    int id = -1;
                    for (int i = 0; i < _flagItemsData.Count; i++)
                    {
                        if(_flagItemsData[i].BdIndex == _flagSetData.BdIndex)
                        {
                            id = i;
                            break;
                        }
                    }

                    _listContainer.ApplyOnIndex(id, _flagSetData);
                    _flagSetData = _flagChosenData;
                    _flagChosenData.IsSet = true;

                    // Rebuilt so that CurrentShip.Flag holds the newly installed flag for later
                    // fallback checks.
                    CurrentShip = App.Backend.BuildCurrentShip();
                    _buttonAnchor.gameObject.SetActive(false);
                    _noButtonAnchor.gameObject.SetActive(true);
                });
            }
            else
            {
                // Analytics path, e.g. "buy/<ship name>/flag/<template name>".
                string path = "buy/" + App.Backend.Ships[App.Backend.CurrentShipIndex].Name + "/flag/" + _flagChosenData.Name;
                MoneyPrice price = (MoneyPrice)App.Backend.SkinsData[App.Backend.CurrentShipIndex].Flags[_flagChosenData.BdIndex].Price;
                App.Backend.Actions.Skins.BuySkin(App.Backend.PlayerData,
                                                  App.Backend.CurrentShipIndex,
                                                  "flags",
                                                  _flagChosenData.BdIndex,
                                                  res =>
                {
                    if (res.Success)
                    {
                        AnalyticsData.ChangeMoney(path, "buy", price, name);

                        _notBuyButtonText.gameObject.SetActive(true);
                        _buyButtonText.gameObject.SetActive(false);
                        _priceText.gameObject.SetActive(false);
                        _currencyImg.gameObject.SetActive(false);
                        _notBuyButtonText.text = _useButtonLocalized;
                        _flagChosenData.IsBought = true;
                    }
                    else
                    {
                        // Same no-money dialog as for sails, but it opens the bank on its silver
                        // tab.
                        App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"), Boot.Localization.Get("popup_nomoney_ref"), () => App.UI.ShowBank("silver"));
                    }
                });
            }
            // Redraws the picked row as soon as the request has been issued; unlike the sails
            // branch, this call sits outside the backend callbacks.
            _chosenUIItem.Apply(_flagChosenData);
        }
    }

	/// <summary>
	/// Converts one backend skin entry into a UI entry. index, the position in the backend list,
	/// becomes BdIndex; the reward's effect id becomes EffectIndex, which ownership and
	/// installation compare against.
	/// </summary>
	private SailsItemData GetSailsUIItemData(SkinItemData backendItemData, int index)
	{
		SailsItemData result = new SailsItemData();


        result.SortKey = backendItemData.Sort;

		result.BdIndex = index;

		// MoneyPrice sets Price, RealPrice only sets the flag, and any other price type throws,
		// and the exception propagates out of OnShow.
		MoneyPrice moneyPrice = backendItemData.Price as MoneyPrice;
		if (moneyPrice != null)
		{
			result.Price = moneyPrice.Value;
			result.IsRealMoneyItem = false;
		}
		else if (backendItemData.Price is RealPrice)
		{
			result.IsRealMoneyItem = true;
		}
		else
		{
			throw new System.Exception("Not Implemented price type: " + backendItemData.Price.Type);
		}

        SkinReward reward = backendItemData.Reward as SkinReward;

        result.EffectIndex = reward.Effect;

        // Only an AndEffect yields stat lines; any other effect type leaves Effects null, which
        // item views show as no stats.
        AndEffect andEffect = App.Backend.EffectsData.Skins[reward.Effect].Effect as AndEffect;

        if (andEffect == null)
        {
            result.Effects = null;
        }
        else
        {
            result.Effects = new List<SailsEffectSimpleData>();
            andEffect.Effects.ForEach(e =>
            {
                ShipEffect eff = e as ShipEffect;
                // Zero-valued stats are skipped, so an AndEffect whose children are all zero gives
                // an empty list.
                if (eff.Value != 0)
                {
                    result.Effects.Add(new SailsEffectSimpleData
                    {
                        Kind = SkinsUIMapper.GetSailsEffectKindId(eff.Kind),
                        Value = (float)eff.Value
                    });
                }
            });
        }
        // Sails type mapped from the effect template; it drives the preview and the fallback
        // check.
        result.Name = SkinsUIMapper.GetSailsEffectNameId(App.Backend.EffectsData.Skins[reward.Effect].Template);


        // Owned if listed in the ship's skins or free: e.g. Price 0 with a null Skins list still
        // counts as bought.
        result.IsBought = (CurrentShip.Skins != null && CurrentShip.Skins.Contains(result.EffectIndex)) || result.Price == 0;
        result.IsSet = CurrentShip.Skin == result.EffectIndex;
        result.IsChosen = false;

        return result;
	}

	/// <summary>
	/// Flag counterpart of GetSailsUIItemData; only the first child of the template's AndEffect is
	/// shown, taken as a BattleRewardEffect.
	/// </summary>
	private FlagItemData GetFlagsUIITemData(SkinItemData backendItemData, int index)
	{
		FlagItemData result = new FlagItemData();

        result.SortKey = backendItemData.Sort;

		result.BdIndex = index;

		MoneyPrice moneyPrice = backendItemData.Price as MoneyPrice;
		if (moneyPrice != null)
		{
			result.Price = moneyPrice.Value;
			result.IsRealMoneyItem = false;
		}
		else if (backendItemData.Price is RealPrice)
		{
			result.IsRealMoneyItem = true;
		}
		else
		{
			throw new System.Exception("Not Implemented price type: " + backendItemData.Price.Type);
		}

        SkinReward reward = backendItemData.Reward as SkinReward;

        result.EffectIndex = reward.Effect;

        // A null template effect gives no stat line; otherwise the first child is used, and a
        // child of another type becomes null.
        BattleRewardEffect effect = App.Backend.EffectsData.Flags[reward.Effect].Effect == null ?
                        null : (App.Backend.EffectsData.Flags[reward.Effect].Effect as AndEffect).Effects[0] as BattleRewardEffect;

        if (effect == null)
        {
            result.Effect = null;
        }
        else if (effect.Value != 0)
        {
            result.Effect = new FlagsEffectSimpleData
            {
                Kind = SkinsUIMapper.GetFlagEffectKindId(effect.Kind),
                Value = (float)effect.Value
            };
        }

        // Raw template string, used in the analytics path.
        result.Name = App.Backend.EffectsData.Flags[reward.Effect].Template;

        result.IsBought = (CurrentShip.Flags != null && CurrentShip.Flags.Contains(result.EffectIndex)) || result.Price == 0;
        result.IsSet = CurrentShip.Flag == result.EffectIndex;
        result.IsChosen = false;

        return result;
	}
}
