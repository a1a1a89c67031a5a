using System;
using DrataVia;
using UnityEngine;
using UnityEngine.UI;
using Warship.Models.Rewards;
using Object = UnityEngine.Object;
using Common.Models.Price;
using Rules;
using Rules.Shop;
using UnityEngine.Serialization;
using Warship.Models.Data.Skins;
using Warship.Models.Prices;
using Warship.Models.Data.Rewards;
using Warship.Models.Data.Effects;

public class UICustomizationItem : BaseObj, IScrollableListElement
{

    [SerializeField] private GameObject _firstAnchor;
    [SerializeField] private GameObject _secondAnchor;
    [SerializeField] private GameObject _thirdAnchor;

    [SerializeField] private Text _firstCountText;
    [SerializeField] private Text _secondCountText;
    [SerializeField] private Text _thirdCountText;

    [SerializeField] private Image _firstImage;
    [SerializeField] private Image _secondImage;
    [SerializeField] private Image _thirdImage;

    [SerializeField] private RawImage _skinImage;
    [SerializeField] private GameObject _lockedImage;
    [FormerlySerializedAs("_unlockedImage")] [SerializeField] private GameObject _chosenImage;

    [SerializeField] private Transform _selectAnchor;

    private RectTransform _selectorFrame;

    private Tapper _buttonComponent;
    private UICustomization _uiCustomization;

    private IUICustomizationElementContent _content;
    private RectTransform _cachedTransform;

    private string positive_val = "+ {0}%";
    private string negative_val = " - {0}%";

    /// <summary>
    /// Called once from UICustomization.Init; id is the pool slot passed to the click binding.
    /// </summary>
    public void Init(RectTransform selectorFrame, UICustomization host, int id)
    {
        _selectorFrame = selectorFrame;
        _uiCustomization = host;
        _buttonComponent = GetComponent<Tapper>();

        App.UIManager.Bind(_buttonComponent, UIEnums.UICustomizationItem_OnClick, OnClick, id);
    }

    public void SetLocked(bool locked)
    {
        _lockedImage.SetActive(locked);
    }

    /// <summary>
    /// Uses the host's active tab to pick the content type; the cast gives null if content and tab
    /// disagree.
    /// </summary>
    public void OnClick()
    {
        if (_uiCustomization.CustomizationType == CustomizationType.Sails)
        {
            SailsItemData sailsItemData = _content as SailsItemData;

            _uiCustomization.OnSailsClicked(sailsItemData, this);
        }
        else if (_uiCustomization.CustomizationType == CustomizationType.Flag)
        {
            FlagItemData flagsItemData = _content as FlagItemData;

            _uiCustomization.OnFlagClicked(flagsItemData, this);
        }

        // The single shared selector frame is moved under this item, so only one item shows it at
        // a time.
        _selectorFrame.gameObject.SetActive(true);
        _selectorFrame.SetParent(_selectAnchor);
        _selectorFrame.anchoredPosition = Vector2.zero;
    }

    public RectTransform CachedRectTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = gameObject.GetComponent<RectTransform>();
            }
            return _cachedTransform;
        }
    }

    /// <summary>
    /// Called by the list container on reuse; redraws this slot for the given content in the
    /// current tab.
    /// </summary>
    public void Apply(object content)
    {
        if (_uiCustomization.CustomizationType == CustomizationType.Sails)
        {
            SailsItemData sailsItemData = content as SailsItemData;

            _content = sailsItemData;

            SailsSkinType skin = sailsItemData.Name;
            // Ships 31 to 34 always show a fixed sail icon instead of the item's own skin.
            if(_uiCustomization.CurrentShip.Id == 31)
            {
                skin = SailsSkinType.Halloween;
            }
            else if(_uiCustomization.CurrentShip.Id == 32 || _uiCustomization.CurrentShip.Id == 33 || _uiCustomization.CurrentShip.Id == 34)
            {
                skin = SailsSkinType.Asian;
            }

            _skinImage.texture = App.ViewData.GetSkin(skin).Icon.texture;
            // Resets uvRect, which a flag draw on this recycled slot may have changed.
            _skinImage.uvRect = new Rect(0, 0, 1, 1);

            // At most three bonuses are shown; extra entries are ignored.
            if (sailsItemData.Effects != null && sailsItemData.Effects.Count > 0)
            {
                _firstAnchor.SetActive(true);
                _firstCountText.text = GetEffectValueString(sailsItemData.Effects[0].Value);
                _firstImage.sprite = App.ViewData.ShipCharIconsCustomize.GetCharSprite(sailsItemData.Effects[0].Kind);

                if (sailsItemData.Effects.Count == 1)
                {
                    _secondAnchor.SetActive(false);
                    _thirdAnchor.SetActive(false);
                }
                else if (sailsItemData.Effects.Count == 2)
                {
                    _secondAnchor.SetActive(true);
                    _thirdAnchor.SetActive(false);

                    _secondCountText.text = GetEffectValueString(sailsItemData.Effects[1].Value);
                    _secondImage.sprite = App.ViewData.ShipCharIconsCustomize.GetCharSprite(sailsItemData.Effects[1].Kind);
                }
                else
                {
                    _secondAnchor.SetActive(true);
                    _thirdAnchor.SetActive(true);

                    _secondCountText.text = GetEffectValueString(sailsItemData.Effects[1].Value);
                    _secondImage.sprite = App.ViewData.ShipCharIconsCustomize.GetCharSprite(sailsItemData.Effects[1].Kind);
                    _thirdCountText.text = GetEffectValueString(sailsItemData.Effects[2].Value);
                    _thirdImage.sprite = App.ViewData.ShipCharIconsCustomize.GetCharSprite(sailsItemData.Effects[2].Kind);
                }
            }
            else
            {
                _firstAnchor.SetActive(false);
                _secondAnchor.SetActive(false);
                _thirdAnchor.SetActive(false);
            }

            _chosenImage.SetActive(_content.IsSet);
        }
        else if (_uiCustomization.CustomizationType == CustomizationType.Flag)
        {
            FlagItemData flagsItemData = content as FlagItemData;

            _content = flagsItemData;

            App.ViewData.FillRawImageFlag(_skinImage, (FlagType)flagsItemData.BdIndex);
            if (flagsItemData.Effect != null)
            {
                _firstAnchor.SetActive(true);

                _firstImage.sprite = App.ViewData.PlayerCharIconsCustomize.GetCharSprite(flagsItemData.Effect.Kind);
                _firstCountText.text = GetEffectValueString(flagsItemData.Effect.Value);
            }
            else
            {
                _firstAnchor.SetActive(false);
            }

            _secondAnchor.SetActive(false);
            _thirdAnchor.SetActive(false);

            _chosenImage.SetActive(_content.IsSet);
        }
        else
        {
            throw new Exception("Not impl customization type item apply");
        }

        if (_content.IsChosen)
        {
            _selectorFrame.gameObject.SetActive(true);
            _selectorFrame.SetParent(_selectAnchor);
            _selectorFrame.anchoredPosition = Vector2.zero;
        }
        else if (_selectorFrame.parent == _selectAnchor)
        {
            _selectorFrame.gameObject.SetActive(false);
        }

        // Free items never show the lock, even when not in the ship's owned list.
        SetLocked(!_content.IsBought && _content.Price != 0);
    }

    public int ContentIndex { get; set; }

    /// <summary>
    /// Shows a fraction as a rounded-up percent with its own sign, e.g. 0.125 gives "+ 13%" and
    /// -0.05 gives " - 5%".
    /// </summary>
    private string GetEffectValueString(float value)
    {
        if (value < 0)
        {
            value *= -1;
            return string.Format(negative_val, Mathf.CeilToInt(value * 100));
        }
        return string.Format(positive_val, Mathf.CeilToInt(value * 100));
    }
}
