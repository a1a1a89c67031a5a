/*
 * A closeable workshop shop panel that holds references to its slot grid, clock, refresh price
 * text and refresh button. Awake and OnShow do nothing, and Update only adds slot prefab instances
 * to the grid when J is pressed.
 */
using DrataVia;
using UnityEngine;
using UnityEngine.UI;

public class UIWorkshopShop : BaseUICloseable
{
    [SerializeField] private GridLayoutGroup slotsGrid;
    [SerializeField] private Image clockMask;
    [SerializeField] private Text clockValueText;
    [SerializeField] private Text refreshPriceText;
    [SerializeField] private Button refreshButton;
    [Header("Prefabs")]
    [SerializeField] private UIWorkshopShopSlot slotPrefab;

    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Each press adds ten more children, and existing slots are kept.
        if (Input.GetKeyDown(KeyCode.J))
        {
            for (var i = 0; i < 10; i++)
            {
                Instantiate(slotPrefab, slotsGrid.transform);
            }
        }
    }

    protected override void OnShow()
    {
    }
}
