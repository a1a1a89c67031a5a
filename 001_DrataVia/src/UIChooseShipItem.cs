/*
 * Shows one entry in the ship choice list. Init loads UIShipInfo for the index and fills in the
 * rank, the name with any upgrade total, the nation flag, the icon, the favourite star and the
 * class icon. Tapping the frame stores the ship as UIChooseShip.currentShip and calls
 * CheckHarborItem, unless the interface is locked or the ship is marked dead. While enabled, each
 * item listens to UIChooseShip.CheckActiveHarborItem, so its highlight follows currentShip.
 * Refresh updates the name and star after Init has run.
 */
using UnityEngine;
using UnityEngine.UI;
using DrataVia;
using UnityEngine.Events;

public class UIChooseShipItem : BaseUIBehaviour
{
    [Header("Tapper")]
    [SerializeField] private Button thisShipFrame;
    [SerializeField] public int ShipIndex;
    [Header("Info fields")]
    [SerializeField] private Image activeShip;
    /// <summary>
    /// Static counter shared by every item; each OnEnable increments it, so each Bind call gets a
    /// new number.
    /// </summary>
    private static int _cointer;
    [SerializeField] public GameObject deathShip;
    [SerializeField] private Image shipIcon;
    [SerializeField] private Text nameOfShip;
    [SerializeField] private Image originCountryFlag;
    [SerializeField] private Text rank;
    [SerializeField] private Image starIcon;
    [SerializeField] private Image rankIcon;

    [Header("Icon list")]
    [SerializeField] private Sprite[] classOfShip;
    public UIShipInfo shipData = null;

    public UIChooseShipItem Init(int shipIndex)
    {
        Enable();
        this.ShipIndex = shipIndex;
        ActiveHarborItem();
        GetUIShipInfo(shipIndex);
        rank.text = shipData.rank.ToString();
        int? sumUpgradeLevels = App.Backend.TotalUpgradeLevels(shipIndex);
        // No upgrades, whether null or 0, shows the plain name; a total of 3 gives "Name
        // <color=lime>+3</color>".
        if (sumUpgradeLevels == null || sumUpgradeLevels == 0)
        {
            nameOfShip.text = string.Format("{0}", shipData.nameOfShip);
        }
        else
        {
            nameOfShip.text = string.Format("{0} <color=lime>+{1}</color>", shipData.nameOfShip, sumUpgradeLevels);
        }

        
        // Ships with no origin country hide the flag instead of showing an empty sprite.
        if (shipData.OriginCountry == ShipNationsData.OriginCountry.NoCountry)
        {
            originCountryFlag.gameObject.SetActive(false);
        }
        else
        {
            originCountryFlag.gameObject.SetActive(true);
            originCountryFlag.sprite = App.ViewData.GetNationFlag(shipData.OriginCountry);
        }

        // The icon is replaced only when ViewData has one, otherwise the prefab's sprite stays.
        if (App.ViewData.ShipIcon(shipIndex) != null)
        {
            shipIcon.sprite = App.ViewData.ShipIcon(shipIndex);
        }
        starIcon.gameObject.SetActive(App.Backend.IsShipFavorited(shipIndex));
        ClassShipSet();

        return this;
    }

    /// <summary>
    /// Besides toggling the death overlay, marking a ship dead blocks ChangeCurrentHarborShip,
    /// which checks the overlay's activeInHierarchy.
    /// </summary>
    public void SetDead(bool dead)
    {
        if (dead)
        {
           Debug.LogError(shipData.nameOfShip + " dead"); 
        }
        deathShip.SetActive(dead);
        
    }
    
    private void ActiveHarborItem()
    {
        activeShip.gameObject.SetActive(UIChooseShip.currentShip == ShipIndex);
        
    }

    private void ChangeCurrentHarborShip()
    {
        if (UIChooseShip.lockInterface || deathShip.activeInHierarchy) return;
        UIChooseShip.currentShip = shipData.shipID;
        UIChooseShip.CheckHarborItem();
    }

    private void ClassShipSet()
    {
        // Categories 0, 1 and 2 pick the matching classOfShip sprite; any other value leaves the
        // current sprite unchanged.
        if (shipData.category == 0)
        {
            rankIcon.sprite = classOfShip[0];
        }
        if (shipData.category == 1)
        {
            rankIcon.sprite = classOfShip[1];
        }
        if (shipData.category == 2)
        {
            rankIcon.sprite = classOfShip[2];
        }
    }

    private void GetUIShipInfo(int id)
    {
        shipData = new UIShipInfo();
        shipData.SetShipForUI(id);
    }

    private void OnEnable()
    {
        // Each enable adds a handler to CheckActiveHarborItem; OnDisable removes it again.
        App.UIManager.Bind(thisShipFrame, UIEnums.UIChooseShipItem_ThisShipFrame, ChangeCurrentHarborShip, ++_cointer);
        UIChooseShip.CheckActiveHarborItem += ActiveHarborItem;
    }

    private void OnDisable()
    {
        UIChooseShip.CheckActiveHarborItem -= ActiveHarborItem;
    }

    /// <summary>
    /// Needs Init to have run first, because it reads shipData, which only GetUIShipInfo sets.
    /// </summary>
    public void Refresh()
    {
        int? sumUpgradeLevels = App.Backend.TotalUpgradeLevels(ShipIndex);
        if (sumUpgradeLevels == null || sumUpgradeLevels == 0)
        {
            nameOfShip.text = string.Format("{0}", shipData.nameOfShip);
        }
        else
        {
            nameOfShip.text = string.Format("{0} <color=lime>+{1}</color>", shipData.nameOfShip, sumUpgradeLevels);
        }
        starIcon.gameObject.SetActive(App.Backend.IsShipFavorited(ShipIndex));
    }

}
