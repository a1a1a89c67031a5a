/*
 * One ship entry in the harbor list. Init stores the index, builds a UIShipInfo for it and fills
 * the rank, name, flag, icon and class sprite. The active marker shows whether the player's
 * current ship equals this index. Tapping the frame asks the backend to switch ships; on success
 * the map shows the ship and UIHarbor.CheckHarborItem runs. While enabled, the item refreshes its
 * marker on UIHarbor.CheckActiveHarborItem or UIExtensions.SendIdOfShip.
 */
using Common.Models.Results;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIHarborItem : BaseUIBehaviour
    {
        [SerializeField] public int ShipIndex;

        /// <summary>
        /// Shared by all items and incremented on every enable, so each Bind call receives a
        /// different number.
        /// </summary>
        private static int _cointer;
        [Header("Info fields")] [SerializeField]
        private Image activeShip;

        [Header("Icon list")] [SerializeField] private Sprite[] classOfShip;

        [SerializeField] private Text nameOfShip;
        [SerializeField] private Image originCountryFlag;

        [SerializeField] private Text rank;
        [SerializeField] private Image rankIcon;

        private UIShipInfo shipData;
        [SerializeField] private Image shipIcon;

        [Header("Tapper")] [SerializeField] private Button thisShipFrame;

        public UIHarborItem Init(int shipIndex)
        {
            Enable();
            ShipIndex = shipIndex;

            // The marker check must follow the ShipIndex assignment because it compares against
            // that field.
            ActiveHarborItem();
            GetUIShipInfo(shipIndex);

            // shipData is only valid after GetUIShipInfo, so these reads depend on the call above.
            rank.text = shipData.rank.ToString();
            nameOfShip.text = shipData.nameOfShip;

            // Ships without a country hide the flag; the flag object is set both ways because the
            // item can be re-initialized for a different ship.
            if (shipData.OriginCountry == ShipNationsData.OriginCountry.NoCountry)
            {
                originCountryFlag.gameObject.SetActive(false);
            }
            else
            {
                originCountryFlag.gameObject.SetActive(true);
                originCountryFlag.sprite = App.ViewData.GetNationFlag(shipData.OriginCountry);
            }

            // When ViewData has no icon for the index, the sprite already on shipIcon stays.
            if (App.ViewData.ShipIcon(shipIndex) != null)
            {
                shipIcon.sprite = App.ViewData.ShipIcon(shipIndex);
            }

            ClassShipSet();

            return this;
        }

        private void ActiveHarborItem()
        {
            activeShip.gameObject.SetActive(App.Backend.PlayerData.Player.CurrentShip == ShipIndex);
        }

        private void ChangeCurrentHarborShip()
        {
            // The request uses shipData.shipID, not ShipIndex. The marker updates only through the
            // follow-up events, not directly here.
            App.Backend.Actions.ChangeShip(App.Backend.PlayerData, shipData.shipID, result =>
            {
                if (result.Success)
                {
                    Debug.Log(string.Format("Successfully changed ship to {0}", shipData.shipID));
                    App.MapMenu.ViewShip(shipData.shipID);
                    UIHarbor.CheckHarborItem();
                }
                else
                {
                    Debug.LogError(string.Format("Cannot change ship to {0}!", shipData.shipID));
                }
            });
        }

        /// <summary>
        /// The sent ID is ignored; the marker is recomputed from the backend's current ship.
        /// </summary>
        private void CheckActiveFromEvent(int id)
        {
            ActiveHarborItem();
        }

        private void ClassShipSet()
        {
            // Categories 0, 1 and 2 pick the matching classOfShip entry, so the array needs at
            // least three sprites. Any other category leaves the previous sprite in place.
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
            // Subscriptions are added on every enable; OnDisable removes the two event handlers again.
            App.UIManager.Bind(thisShipFrame, UIEnums.UIHarborItem_ThisShipFrame, ChangeCurrentHarborShip, ++_cointer, null, true);
            UIHarbor.CheckActiveHarborItem += ActiveHarborItem;
            UIExtensions.SendIdOfShip += CheckActiveFromEvent;
        }

        private void OnDisable()
        {
            UIHarbor.CheckActiveHarborItem -= ActiveHarborItem;
            UIExtensions.SendIdOfShip -= CheckActiveFromEvent;
        }
    }
}
