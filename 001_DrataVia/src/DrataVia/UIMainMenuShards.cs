/*
 * Shows one ship either as owned, with an upgrade button, or as still being built, with spare-part
 * progress. Init must run with the ship id before the take button is used, because the take
 * handler reads the stored id. The upgrade button opens the workshop and raises the upgrade event.
 * The take button refreshes the shipyard stats panel and previews the ship there.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    [UsedImplicitly]
    public class UIMainMenuShards : BaseObj
    {
        #region UI

        [SerializeField]
        private RectTransform ownedGroup;
        [SerializeField]
        private RectTransform buildingGroup;

        [SerializeField]
        private Button upgradeButton;
        [SerializeField]
        private Button takeButton;

        [SerializeField]
        private UIProgressBarMove progressBar;
        [SerializeField]
        private Text progressValueText;

        #endregion

        /// <summary>
        /// Set only by Init; it stays 0 until then.
        /// </summary>
        private int shipId;

        private void Start()
        {
            App.UIManager.Bind(upgradeButton, UIEnums.UIMainMenu_upgradeButton, UpgradeButtonPressed, 1);
            App.UIManager.Bind(takeButton, UIEnums.UIMainMenu_takeShardsButton, TakeButtonPressed);
        }

        private void UpgradeButtonPressed()
        {
            App.UI.ShowWorkshop();
            App.EventsManager.Raise(EventLogic.UpgradeShip);
        }

        private void TakeButtonPressed()
        {
            App.UI.ShipYardStats.UpDateShipYardStatsFunc(shipId);
            App.UI.ShipYardStats.PreviewShip(shipId, true);
        }

        public void Init(int shipId)
        {
            this.shipId = shipId;

            var isShipOwned = App.Backend.HasShip(shipId);
            ownedGroup.gameObject.SetActive(isShipOwned);
            buildingGroup.gameObject.SetActive(!isShipOwned);

            // Progress is shown only while the ship is being built. The cast to float avoids
            // integer division, so 3 of 10 parts gives 0.3 on the bar and the text 3/10 with the
            // total tinted.
            if (!isShipOwned)
            {
                var current = App.UI.NewUiShipYard.GetCurrentSparePartFromId(shipId);
                var total = App.UI.NewUiShipYard.GetTotalNeededSparePartFromId(shipId);
                progressBar.Progress = (float)current/total;
                progressValueText.text = $"{current}/<color=#aed1e6>{total}</color>";
            }
        }
    }
}
