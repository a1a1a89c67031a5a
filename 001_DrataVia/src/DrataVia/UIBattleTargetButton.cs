/*
 * Shows one enemy ship as a toggle in a shared ToggleGroup and reports lock changes upward through
 * ShipLockClicked, passing the ship when toggled on and null when toggled off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIBattleTargetButton : MonoBehaviour
    {
        public event System.EventHandler<Ship> ShipLockClicked;

        [SerializeField] private Toggle toggle;
        [SerializeField] private Image shipIcon;
        [SerializeField] private RectTransform lockedOverlay;


        private Ship ship;


        public void Init(Ship ship)
        {
            this.ship = ship;
            shipIcon.sprite = App.ViewData.ShipIcon(ship.Dummy.Id);
            // Joins the ToggleGroup found on a parent; isOn is set to false before the listener is
            // attached, so initialising raises no event.
            toggle.group = this.GetComponentInParent<ToggleGroup>();
            toggle.isOn = false;
            this.lockedOverlay.gameObject.SetActive(toggle.isOn);


            toggle.onValueChanged.AddListener(OnToggleChanged);
        }

        public void DeInit()
        {
            // Unity's overloaded equality makes this true for a destroyed component, so DeInit
            // then does nothing.
            if (this == null)
            {
                return;
            }

            if (shipIcon != null && shipIcon.sprite != null)
            {
                shipIcon.sprite = null;
            }

            if (ship != null)
            {
                ship = null;
            }

            if (toggle != null && toggle.group != null)
            {
                toggle.isOn = false;
                toggle.group = null;
                
                toggle.onValueChanged.RemoveAllListeners();
            }
        }

        private void OnToggleChanged(bool toggled)
        {
            Debug.Log($"Toggled {toggled} on ship = {ship?.ShipName} of player = {ship?.PlayerName}"); 

            lockedOverlay.gameObject.SetActive(toggled);
            this.ShipLockClicked?.Invoke(this, toggled ? ship : null);
        }

        /// <summary>
        /// Setting isOn to false fires OnToggleChanged, which raises ShipLockClicked with null.
        /// </summary>
        public void Untoggle()
        {
            if (this != null && toggle != null && toggle.isOn)
            {
                toggle.isOn = false;
            }
        }
    }
}
