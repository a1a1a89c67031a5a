/*
 * Renders one entry in the main-menu ship list: its name with upgrade bonus, nation flag, icon,
 * favorite star, premium or shard background, real-money price, shipyard-level lock and shard
 * progress. Init stores the id, syncs the toggle with the player's current ship and calls Refresh,
 * which sets every element from backend, shipyard and purchaser data. Selecting the entry raises
 * ItemToggled with the ship id. When a premium ship is priced in real money, the item listens for
 * purchaser initialization so Refresh can run again. OnDestroy removes that handler.
 */
using System;
using Facebook.Unity;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    [UsedImplicitly]
    public class UIMainMenuShipItem : BaseObj
    {
        /// <summary>
        /// The upgraded format appends the total upgrade level in lime, so a ship with 2 levels
        /// shows its name followed by +2.
        /// </summary>
        public const string SHIP_NAME_FORMAT = "{0}";
        public const string SHIP_NAME_UPGRADED_FORMAT = "{0} <color=lime>+{1}</color>";

        /// <summary>
        /// Shows shards in stock over the total, with the total in grey, as in 4 / 10.
        /// </summary>
        private const string SHIP_SHARD_PRICE_FORMAT = "{0} / <color=#c4c4c4>{1}</color>";

        #region UI

        [SerializeField] private Text nameOfShip;
        [SerializeField] private Image nationImage;
        [SerializeField] private Image shipIcon;

        [SerializeField] private Image shardsBack;
        [SerializeField] private Image premiumBack;
        [SerializeField] private Image favoritedIcon;
        [SerializeField] private Text realPriceValueText;

        [SerializeField] private RectTransform shipyardLock;
        [SerializeField] private Text shipyardLockLevelText;

        [SerializeField] private RectTransform shardsPrice;
        [SerializeField] private Text shardsPriceValueText;

        [SerializeField] private Image selectedFrameImage;

        /// <summary>
        /// Start falls back to a Toggle on the same object when this is null.
        /// </summary>
        public Toggle ItemToggle;

        #endregion

        public int shipId { get; private set; }

        public event Action<int> ItemToggled;

        private void Start()
        {
            if (ItemToggle == null)
            {
                ItemToggle = GetComponent<Toggle>();
            }
        }

        public void Init(int shipId)
        {
            this.shipId = shipId;

            // Listeners are removed before isOn is set, so presetting the current ship does not
            // raise ItemToggled. The handler is attached afterwards, and removing first also stops
            // repeated Init calls from stacking handlers.
            ItemToggle.onValueChanged.RemoveAllListeners();
            ItemToggle.isOn = App.Backend.PlayerData.Player.CurrentShip == shipId;
            ItemToggle.onValueChanged.AddListener(ToggleHandler);

            Refresh();
        }

        /// <summary>
        /// Sets the toggle, then raises ItemToggled for this ship whatever isSelected is.
        /// </summary>
        public void ForceToggle(bool isSelected)
        {
            ItemToggle.isOn = isSelected;
            ItemToggled?.Invoke(shipId);
        }

        /// <summary>
        /// Only switching on raises ItemToggled; switching off is ignored.
        /// </summary>
        private void ToggleHandler(bool arg0)
        {
            if (arg0)
            {
                ItemToggled?.Invoke(shipId);
            }
        }

        public void RefreshStar()
        {
            favoritedIcon.gameObject.SetActive(App.Backend.IsShipFavorited(shipId));
        }

        private void Refresh()
        {
            int shipPartsTotal = App.UI.NewUiShipYard.GetTotalNeededSparePartFromId(shipId);
            int shipPartsInStock = App.UI.NewUiShipYard.GetCurrentSparePartFromId(shipId);

            bool hasShip = App.Backend.HasShip(shipId);

        var shipData = App.Backend.Ships[shipId];
            
            if (hasShip)
            {
                var upgradeLevels = App.Backend.TotalUpgradeLevels(shipId);
                // The upgrade suffix appears only for owned ships with a non-null, non-zero
                // upgrade total.
                if (upgradeLevels == null || upgradeLevels == 0)
                {
                    nameOfShip.text = string.Format(SHIP_NAME_FORMAT, shipData.Name);
                }
                else
                {
                    nameOfShip.text = string.Format(SHIP_NAME_UPGRADED_FORMAT, shipData.Name, upgradeLevels);
                }
            }
            else
            {
                nameOfShip.text = string.Format(SHIP_NAME_FORMAT, shipData.Name);
            }

            favoritedIcon.gameObject.SetActive(App.Backend.IsShipFavorited(shipId));

            // NationId is cast to the country enum, and NoCountry hides the flag instead of
            // looking one up.
            var country = (ShipNationsData.OriginCountry)shipData.NationId;
            if (country == ShipNationsData.OriginCountry.NoCountry)
            {
                nationImage.gameObject.SetActive(false);
            }
            else
            {
                nationImage.gameObject.SetActive(true);
                nationImage.sprite = App.ViewData.GetNationFlag(country);
            }
            shipIcon.sprite = App.ViewData.ShipIcon(shipId);

            if (shipData.Premium)
            {
                premiumBack.gameObject.SetActive(true);
                shardsBack.gameObject.SetActive(false);

                // Premium ships find their shop entry by key, so ship 7 uses ship_7_buy.
                string keyBuyShip = string.Format("ship_{0}_buy", shipId);
                var shopItem = App.Backend.Shipyard[keyBuyShip];

                // show real price - ProductData
                if (shopItem.Price.Type == "real") // real money
                {
                    // The price stays visible only while the ship is not owned.
                    realPriceValueText.gameObject.SetActive(!App.Backend.HasShip(shipId) && shopItem.Price.Type == "real");
                    var product = App.Purchaser.GetProductByShip(shipId);
                    if (product != null)
                    {
                        realPriceValueText.text = product.localizedPriceString;
                        // Removing before adding keeps a single subscription however often Refresh
                        // runs.
                        App.PurchaserInitSuccess -= PurchaserInited;
                        App.PurchaserInitSuccess += PurchaserInited;
                    }
                    else
                    {
                        // Shows ?? when no product is found for this ship.
                        realPriceValueText.text = "??";
                    }
                }
                else
                {
                    realPriceValueText.gameObject.SetActive(false);
                }
            }
            else if (shipPartsInStock < shipPartsTotal && !hasShip)
            {
                premiumBack.gameObject.SetActive(false);
                realPriceValueText.gameObject.SetActive(false);
                shardsBack.gameObject.SetActive(true);
            }
            else
            {
                premiumBack.gameObject.SetActive(false);
                realPriceValueText.gameObject.SetActive(false);
                shardsBack.gameObject.SetActive(false);
            }

            int? curShipyardLvl = App.UI.NewUiShipYard.GetCurrentShipyardLevel();
            int? requiredShipyardLevel = App.UI.NewUiShipYard.GetRequiredShipyardLevel(shipId);
            
            // The lock and shard price are hidden first. At most one of them is then shown, and
            // only for ships not owned.
            shipyardLock.gameObject.SetActive(false);
            shardsPrice.gameObject.SetActive(false);

            if (!hasShip)
            {
                if (curShipyardLvl != null && requiredShipyardLevel != null)
                {
                    // At or above the required shipyard level, the shard price shows only while
                    // parts are short. Below it, the lock shows the required level, so level 3
                    // against a requirement of 5 shows 5.
                    if (curShipyardLvl >= requiredShipyardLevel)
                    {
                        if (shipPartsInStock < shipPartsTotal)
                        {
                            shardsPrice.gameObject.SetActive(true);
                            shardsPriceValueText.text = string.Format(SHIP_SHARD_PRICE_FORMAT, shipPartsInStock, shipPartsTotal);
                        }
                    }
                    else
                    {
                        shipyardLock.gameObject.SetActive(true);
                        shipyardLockLevelText.text = requiredShipyardLevel.ToString();
                    }
                }
                else
                {
                    // If either level is null, neither element is shown and only a warning is
                    // logged.
                    Debug.LogWarning($"Nulls encountered! Ship {shipData.Name} id {shipId}: curShipyardLvl = {curShipyardLvl.ToStringNullOk()}, requiredShipyardLevel = {requiredShipyardLevel.ToStringNullOk()}");
                }
            }
        }

        private void PurchaserInited(object sender, EventArgs e)
        {
            Refresh();
        }

        private void OnDestroy()
        {
            App.PurchaserInitSuccess -= PurchaserInited;
        }
    }
}
