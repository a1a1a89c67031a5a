/*
 * Inspector-set references for one workshop shop slot: ship image, name, dust amount, price, info
 * and buy buttons, plus sold-out and active-ship parts that can be switched; the class holds no
 * logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWorkshopShopSlot : MonoBehaviour
{
    [SerializeField] private Image shipImage;
    [SerializeField] private Text shipNameText;
    [SerializeField] private Text dustAmountText;
    [SerializeField] private Text priceText;
    [SerializeField] private Button infoButton;
    [SerializeField] private Button buyButton;
    
    [Header("Switchable parts")]
    [SerializeField] private RectTransform soldOut;
    [SerializeField] private RectTransform shipActive;
}
