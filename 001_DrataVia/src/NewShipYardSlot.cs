using DrataVia;
using UnityEngine;
using UnityEngine.UI;
using Warship.Rest.Contracts.Responses.Queue;

/// <summary>
/// A slot of the shipyard's queues: a ship's spare part (or wood, ship -1) waiting, being made (skipped for gold or
/// for an ad) or ready to take; an empty slot (ship -2), open or locked until a shipyard level; or the trying frame,
/// the part that "set" would put in the queue at its cost.
/// </summary>
public class NewShipYardSlot : MonoBehaviour
{
    [SerializeField] private Text shipName;
    [SerializeField] private Text costText;
    [SerializeField] private Text timeText;
    [SerializeField] private Text levelText;
    [SerializeField] private Image shipImage;
    [SerializeField] private GameObject emptyFrame;
    [SerializeField] private GameObject lockedFrame;
    [SerializeField] private GameObject selectedFrame;
    public Button set;
    public Button take;
    public Button skipForGold;
    public Button skipForAds;

    public int shipId { get; private set; }
    public bool isTryingFrame { get; private set; }

    private bool _isSelected;
    public bool isSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            selectedFrame.SetActive(_isSelected);
        }
    }

    private NewUIShipYard yard;

    /// <summary>
    /// A locked empty slot shows the shipyard level that opens it; a slot given a cost is the trying frame.
    /// </summary>
    public void Init(int shipId, OperationState state, NewUIShipYard yard, int cost = 0, int progress = 0, bool empty = false, bool active = false, int level = 0)
    {
        this.shipId = shipId;
        this.yard = yard;
        isTryingFrame = cost > 0;
        emptyFrame.SetActive(empty);
        lockedFrame.SetActive(empty && level > 0);
        levelText.text = level > 0 ? level.ToString() : string.Empty;
        costText.text = isTryingFrame ? cost.ToString() : string.Empty;
        timeText.text = state?.Estimated != null ? Utils.TimeSpanStr(state.Estimated.Value) : string.Empty;
        if (!empty)
        {
            shipName.text = shipId >= 0 ? App.Backend.Ships[shipId].Name : string.Empty;
            shipImage.sprite = shipId >= 0 ? App.ViewData.ShipIcon(shipId) : null;
        }
        set.gameObject.SetActive(isTryingFrame);
        take.gameObject.SetActive(state != null && state.State == QueueOperationState.Complete);
        skipForGold.gameObject.SetActive(state != null && state.State == QueueOperationState.Processing);
        skipForAds.gameObject.SetActive(state != null && state.State == QueueOperationState.Processing);
        set.onClick.AddListener(() => yard.Enqueue(shipId));
        take.onClick.AddListener(() => yard.Dequeue(shipId));
        skipForGold.onClick.AddListener(() => yard.SkipForGold(shipId));
        skipForAds.onClick.AddListener(() => yard.SkipForAds(shipId));
        isSelected = false;
    }
}
