/*
 * Drives one ship tile in the shipyard list. Init fills in the name, the icon and the spare-part
 * progress as "current/needed". It works out whether the ship can be bought and whether the
 * player's level is too low, and hides the tile when the yard gives DEFAULT_GUID for its index.
 * Clicks go through the yard: it first clears the other tiles' selection, then this tile selects
 * itself and asks the yard to enqueue its index. InfoClick opens the stats panel and a preview for
 * the same index.
 */
using DrataVia;
using UnityEngine;
using UnityEngine.UI;

public class ShipInYard : MonoBehaviour
{
    [SerializeField] private Text shipName;
    [SerializeField] private Text shardCount;
    [SerializeField] private GameObject deactivatedShipFrame;
    [SerializeField] private GameObject selectedShipFrame;
    public int shipIndex { get; private set; }
    [SerializeField] private Image shipImage;
    [SerializeField] private Text neededLevelText;
    public bool isTutorialShip;
    private bool _isSelected;
    /// <summary>
    /// Setting the flag also switches the selection frame, so the frame always matches isSelected.
    /// </summary>
    public bool isSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            selectedShipFrame.gameObject.SetActive(_isSelected);
        }
    }
    [SerializeField] private Button click;
    public bool canBuy = false;
    public bool tooLow = false;

    private NewUIShipYard yard;
    public void Init(int shipIndex, int currentSpareParts, int neededSpareParts,  NewUIShipYard yard, int currentLevel = 0, int neededLevel = 0)
    {
        this.shipIndex = shipIndex;
        var shipInfo = new UIShipInfo();
        shipInfo.SetShipForUI(shipIndex);
        shipName.text = shipInfo.nameOfShip;
        shipImage.sprite = App.ViewData.ShipIcon(shipIndex);
        this.yard = yard;
        
        shardCount.text = currentSpareParts + "/" + neededSpareParts;
        
        // Buying needs enough parts and a ship the player does not already own; for example, 30/30
        // parts on an owned ship still gives false.
        canBuy = currentSpareParts >= neededSpareParts && !App.Backend.HasShip(shipIndex);
        // Both levels default to 0, so a caller that leaves them out gets an unlocked tile.
        tooLow = neededLevel > currentLevel;
        
        selectedShipFrame.gameObject.SetActive(false);
        deactivatedShipFrame.SetActive(tooLow);
        if (tooLow)
        {
            string neededLevelTextString = Boot.Localization.Get("shipyard_level_needed");
            // The localized template's "{0}" placeholder is replaced by the required level.
            neededLevelTextString = neededLevelTextString.Replace("{0}", neededLevel.ToString());
            neededLevelText.text = neededLevelTextString;
        }

        if (yard.GetMyGuid(shipIndex).Equals(NewUIShipYard.DEFAULT_GUID))
        {
            gameObject.SetActive(false);
        }

        // Index 24 is flagged as the tutorial ship, which makes OnClick raise ButtonFloreClicked.
        if (shipIndex == 24)
        {
            isTutorialShip = true;
        }
    }

    public void OnClick()
    {
        // Level-locked tiles ignore clicks entirely, so neither the selection nor the yard queue
        // changes.
        if (tooLow)
        {
            return;
        }
        yard.DeselectedAll();
        isSelected = true;
        yard.TryEnqueueSomething(shipIndex);
        if (isTutorialShip) App.EventsManager.Raise(EventLogic.ButtonFloreClicked);
    }

    public void InfoClick()
    {
        App.UI.ShipYardStats.UpDateShipYardStatsFunc(shipIndex, false);
        App.UI.ShipYardStats.PreviewShip(shipIndex, false);
    }
}
