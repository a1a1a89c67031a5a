/*
 * Menu button that shows one randomly picked consumable material, with its icon and its localized
 * name and description, and opens the bank when tapped. OnMenuShow picks the item, subscribes to
 * language changes and binds the tap; OnMenuHide undoes the subscription and the binding, so the
 * two calls must come in pairs. For hull repair, sail repair and speed, the description is
 * formatted with an amount and a duration that GetConsumableParams reads from the backend's orders
 * and consumables.
 */
using UnityEngine;
using UnityEngine.UI;
using DrataVia;

public class UIMenuMaterialsButton : MonoBehaviour
{
    #region Serialized fields
    [SerializeField]
    private Image _repHullImage;
    [SerializeField]
    private Image _repSailsImage;
    [SerializeField]
    private Image _bombsImage;
    [SerializeField]
    private Image _speedImage;

    [SerializeField]
    private Text _materialNameText;
    [SerializeField]
    private Text _materialDescText;
    #endregion
    
    #region Private fields
    /// <summary>
    /// The item currently shown, set once per OnMenuShow; it is always one of the four real items
    /// and never MaxVal.
    /// </summary>
    private MaterialItem _state;
    /// <summary>
    /// Filled by GetConsumableParams just before UpdateText formats it into the description as {0},
    /// with the duration as {1}.
    /// </summary>
    private float _consumable_amount;
    private float _consumable_duration;
    #endregion
    
    #region Public methods
    public void OnMenuShow()
    {
        Boot.Localization.OnChanged += UpdateText;
        // The int overload of Random.Range excludes its upper bound, so with MaxVal = 4 the result
        // is 0 to 3 and MaxVal itself is never picked.
        _state = (MaterialItem)(UnityEngine.Random.Range(0, (int)MaterialItem.MaxVal));
        // _state must be set before the image and text are drawn, because both switch on it.
        UpdateImage();
        UpdateText();

        App.UIManager.Bind(GetComponent<Tapper>(), UIEnums.UIMenuMaterialsButton_Btn, OnClick);
    }

    public void OnMenuHide()
    {
        // Without this removal, UpdateText would keep running on language changes while the menu
        // is hidden, and each later OnMenuShow would add another handler.
        Boot.Localization.OnChanged -= UpdateText;
        App.UIManager.UnBind(UIEnums.UIMenuMaterialsButton_Btn);
    }
    #endregion
    
    #region Private methods
    /// <summary>
    /// Rebuilds the name and description for _state in the current language, and also runs on every
    /// language change. Bombs has no numeric parameters, so its description is used as is, without
    /// string.Format.
    /// </summary>
    private void UpdateText()
    {
        switch (_state)
        {
            case MaterialItem.RepHull:
                GetConsumableParams("repair_hull");
                _materialNameText.text = Boot.Localization.Get("menu_material_button_rep_hull_name");
                _materialDescText.text = string.Format(Boot.Localization.Get("menu_material_button_rep_hull_desc"), _consumable_amount, _consumable_duration);
                break;
            case MaterialItem.RepSails:
                GetConsumableParams("repair_sail");
                _materialNameText.text = Boot.Localization.Get("menu_material_button_rep_sails_name");
                _materialDescText.text = string.Format(Boot.Localization.Get("menu_material_button_rep_sails_desc"), _consumable_amount, _consumable_duration);
                break;
            case MaterialItem.Speed:
                GetConsumableParams("buff_speed");
                _materialNameText.text = Boot.Localization.Get("menu_material_button_speed_name");
                _materialDescText.text = string.Format(Boot.Localization.Get("menu_material_button_speed_desc"), _consumable_amount, _consumable_duration);
                break;
            case MaterialItem.Bombs:
                _materialNameText.text = Boot.Localization.Get("menu_material_button_bombs_name");
                _materialDescText.text = Boot.Localization.Get("menu_material_button_bombs_desc");
                break;
        }
    }

    /// <summary>
    /// Shows only the icon that matches _state and hides the other three.
    /// </summary>
    private void UpdateImage()
    {
        switch (_state)
        {
            case MaterialItem.RepHull:
                _repHullImage.gameObject.SetActive(true);
                _repSailsImage.gameObject.SetActive(false);
                _bombsImage.gameObject.SetActive(false);
                _speedImage.gameObject.SetActive(false);
                break;
            case MaterialItem.RepSails:
                _repHullImage.gameObject.SetActive(false);
                _repSailsImage.gameObject.SetActive(true);
                _bombsImage.gameObject.SetActive(false);
                _speedImage.gameObject.SetActive(false);
                break;
            case MaterialItem.Speed:
                _repHullImage.gameObject.SetActive(false);
                _repSailsImage.gameObject.SetActive(false);
                _bombsImage.gameObject.SetActive(false);
                _speedImage.gameObject.SetActive(true);
                break;
            case MaterialItem.Bombs:
                _repHullImage.gameObject.SetActive(false);
                _repSailsImage.gameObject.SetActive(false);
                _bombsImage.gameObject.SetActive(true);
                _speedImage.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Finds the order by its code name and reads its reward as a ConsumableReward. It then takes
    /// the first backend consumable whose Name contains the reward's Kind as a substring and stores
    /// that consumable's Amount and Duration, so when several names match, list order decides.
    /// </summary>
    private void GetConsumableParams(string codeName)
    {
        var item =
            DrataVia.App.Backend.Orders[codeName];
        var reward = (item.Reward as Warship.Models.Rewards.ConsumableReward);
        var res = DrataVia.App.Backend.Resources.Consumables.Find(
            (x) => { return x.Name.Contains(reward.Kind); });
        _consumable_amount = res.Amount;
        _consumable_duration = res.Duration;
    }

    private void OnClick()
    {
        App.UI.ShowBank("items");
    }
    #endregion

    #region Private definitions
    /// <summary>
    /// MaxVal is the count marker that bounds the random pick. A new item must be added before it
    /// and needs a case in both switches, otherwise nothing is shown for it.
    /// </summary>
    private enum MaterialItem
    {
        RepHull = 0,
        RepSails,
        Speed,
        Bombs,
        MaxVal
    }
    #endregion
}
