/*
 * Shows the spare-part progress for one ship picked in the shipyard and lets the player buy parts
 * with gold or real money, or go back to build them. SetupViewShipYard, called directly or through
 * UIExtensions.SendIdOfShip, stores the ship id, fills the progress bar through SetUI and loads
 * the per-ship price list once through GetStatic, which then unlocks the real-money button.
 * BuyMoreParts opens the purchase panel and reads prices from that cached list. The gold price it
 * stores there is what BuyForGold later parses and checks. A gold purchase posts to the backend,
 * then applies the returned gold and progress, sends analytics and, when the ship is bought
 * outright, updates the shipyard stats. Back navigation returns to the shipyard or to the main
 * menu depending on weCameFromMainMenu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models.Price;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Warship.Rest.Contracts.Responses.Queue;
using Warship.Rest.Contracts.Responses.SparePartPrices;
using Button = UnityEngine.UI.Button;
using Debug = UnityEngine.Debug;
using Image = UnityEngine.UI.Image;

namespace DrataVia
{
    public class UIShipViewFromShipYard : BaseUICloseable
    {
        [SerializeField] private Text progressBarSparePartsText;
        [SerializeField] private Image progressBarSpareParts;
        [SerializeField] private Button backButton;
        
        [Header("Bottom Buttons")]
        [SerializeField] private Button createSpareParts;
        [SerializeField] private Button buySpareParts;
        [SerializeField] private Button buyAllSparePartsForReal;
        [SerializeField] private Text buyAllSparePartsForRealPriceTxt;

        [Header("Buy Additional Parts")]
        [SerializeField] private GameObject buyAdditionalPartsPanel;
        [SerializeField] private Button buyAdditionalPartsHardMore;
        [SerializeField] private Button buyAdditionalPartsHardLess;
        [SerializeField] private Button buyAdditionalPartsSoft;
        [SerializeField] private Button buttonCancel;
        [SerializeField] private Text buyAdditionalPartsHardMorePrice;
        [SerializeField] private Text buyAdditionalPartsHardLessPrice;
        [SerializeField] private Text buyAdditionalPartsSoftPrice;
        [SerializeField] private Text buyAdditionalPartsHardMoreCount;
        [SerializeField] private Text buyAdditionalPartsHardLessCount;
        [SerializeField] private Text buyAdditionalPartsSoftPriceCount;
        [SerializeField] private Image[] shipSprite;
        [SerializeField] private Text[] shipName;
        /// <summary>
        /// Per-ship price list loaded once by GetStatic; every price lookup below uses Single on
        /// it, so it must hold exactly one entry for the current ship.
        /// </summary>
        private List<SparePartPriceResponse> staticResponse;
        /// <summary>
        /// Chooses the back destination: when true (and not forced), BackFromShipView goes to the
        /// main menu instead of the shipyard.
        /// </summary>
        public bool weCameFromMainMenu = false;
        /// <summary>
        /// Set only by SetupViewShipYard; every progress, price and purchase call reads it.
        /// </summary>
        private int shipID;


        private bool staticWasObtained => staticResponse != null;
        private const string STATIC_DATA_ADDRESS = "Api/new/spare_part_prices";
        /// <summary>
        /// For ship 7 the buy request goes to App.BackendServer + "api/Queue/7/buySparePart".
        /// </summary>
        private const string BUY_DATA_ADDRESS =
            "api/Queue/shipId/buySparePart"; //shipId needs to be replaced with ship id

        private bool isBlockUI;
        private BuySparePartResponse response;
        private ProductData dataSmallIAP;
        private ProductData dataFullIAP;
        /// <summary>
        /// Gold price as text, written by BuyMoreParts from SizeByGold.Key and parsed with
        /// int.Parse by BuyForGold, so a gold purchase needs the panel to have been opened first.
        /// </summary>
        private string priceGold;
        /// <summary>
        /// True while the purchase panel is open; the hardware back button uses it to close the
        /// panel before leaving the view.
        /// </summary>
        private bool buyMorePartsShown;

        /// <summary>
        /// Buys the ship's spare parts for gold: checks the local gold balance against priceGold,
        /// shows a link to the gold bank when short, and otherwise posts the purchase and applies
        /// the server's reply.
        /// </summary>
        private void BuyForGold()
        {
            if (isBlockUI)
            {
                return;
            }

            var gold = App.Backend.PlayerData.Read<int?>("money/gold");
            var price = int.Parse(priceGold);
            if (gold < price)
            {
                App.UI.DialogWindow.ShowMessageLink(
                    Boot.Localization.Get("popup_nomoney_description"),
                    Boot.Localization.Get("popup_nomoney_ref"),
                    () => App.UI.ShowBank("gold"));
                return;
            }

            // The ship id replaces the "shipId" segment of the template to build the request path.
            var address = string.Concat(App.BackendServer, BUY_DATA_ADDRESS.Replace("shipId", shipID.ToString()));

            App.Backend._api.SendPost(address, "", s =>
            {
                response = Common.Client.Serializers.Json.Deserialize<BuySparePartResponse>(s);

                // The server's gold total overwrites the local value, so the client does not
                // subtract the price itself.
                App.Backend.PlayerData.Update("money/gold", response.Gold);

                // Progress in the reply is keyed by the ship's config guid, not by the numeric
                // ship id.
                var configGuid = App.UI.NewUiShipYard.GetMyGuid(shipID);

                SetUI(response.Progress.Single(x => x.Key.Equals(configGuid)).Value);

                var oldValue = 0;

                if (response.Progress.TryGetValue(configGuid, out oldValue))
                {
                    App.UI.NewUiShipYard.UpdateProgress(configGuid, oldValue);
                }
                else
                {
                    Debug.LogError($"There is no guid {configGuid} in response.Progress!");
                }

                var shipName = App.Backend.Ships.ElementAtOrDefault(shipID)?.Name;
                var priceGold_int = int.Parse(this.priceGold);

                AnalyticsData.WorkshopEvent(
                    $"buy/ship/{shipName}",
                    "buy_ship",
                    "SparePart",
                    priceGold_int);

                var moneyPart = new MoneyPrice()
                {
                    Kind = "gold",
                    Value = priceGold_int
                }; 

                AnalyticsData.ChangeMoney(
                    $"buy/shards/{shipName}",
                    "buy_shards",
                    moneyPart, name.ToString());

                var staticResponse = this.staticResponse.Single(x => x.ShipId == this.shipID);
                // Shards reported to analytics are the ship's total needed parts times
                // SizeByGold.Value, e.g. 20 parts × 0.5 gives 10.
                var shardsCount = App.UI.NewUiShipYard.GetTotalNeededSparePartFromId(this.shipID) * staticResponse.SizeByGold.Value;

                AnalyticsData.ChangeShards(
                    $"buy/shards/{shipName}",
                    (int)shardsCount,
                    name,
                    "buy_gold");

                // When the purchase also completes the ship, the extra steps below hand it to the
                // stats panel and log the parts spent.
                if (response.ShipPurchased)
                {
                    // Counts queued build operations for this ship's config that are not yet
                    // collected; each is worth the ship's spare-part reward.
                    var sparePartsForShip = App.UI.NewUiShipYard.LastResponse.Operations
                        .Count(op => op.ConfigId == configGuid &&
                                       op.State != QueueOperationState.Collected);
                    
                    var partsReward = sparePartsForShip * App.UI.NewUiShipYard.GetMySparePartReward(this.shipID);
                    int? part = partsReward;

                    // A zero reward is passed to BuyForEnoughShards as null rather than 0.
                    if (part == 0)
                    {
                        part = null;
                    }
                    
                    if (response.ShipId != null)
                    {
                        App.UI.ShipYardStats.BuyForEnoughShards((int) response.ShipId, part, part);
                    }

                    var needSparePart = App.UI.NewUiShipYard.GetTotalNeededSparePartFromId((int) response.ShipId);

                    AnalyticsData.WorkshopEvent(
                        $"buy/ship/{shipName}",
                        "buy_ship",
                        "SparePart",
                        needSparePart);
                    
                    // Logged as a negative amount because the needed parts are spent on the ship.
                    AnalyticsData.ChangeShards(
                        $"buy/ship/{shipName}",
                        -needSparePart,
                        name,
                        "buy");
                }
            }, f =>
            {
                Debug.LogError(f + " BUY PARTS BY GOLD FAIL ");
            });
                 
        }

        /// <summary>
        /// Entry point for showing a ship: negative ids are rejected with an error log, otherwise
        /// the id is stored and the progress, price and build-button state are refreshed.
        /// </summary>
        public void SetupViewShipYard(int shipId)
        {
            // Unity's overloaded == makes a destroyed component compare equal to null, so a call
            // arriving through the static event after destruction does nothing.
            if (this == null)
            {
                return;
            }

            if (shipId < 0)
            {
                Debug.LogError(shipId + "  ID < 0!!!");
                return;
            }

            shipID = shipId;

            // Stays disabled until GetStatic has the price list and UpdateRealPrice fills in the
            // store price.
            buyAllSparePartsForReal.interactable = false; //запрет на выцарапывание денег:)

            GetStatic(UpdateRealPrice);
            // A negative current count from the shipyard is shown as 0.
            var currentSpareParts = App.UI.NewUiShipYard.GetCurrentSparePartFromId(shipID) < 0
                ? 0
                : App.UI.NewUiShipYard.GetCurrentSparePartFromId(shipID);
            SetUI(currentSpareParts);

            var yardLevel = App.UI.NewUiShipYard.GetCurrentShipyardLevel();
            var shipYardLevel = App.UI.NewUiShipYard.GetRequiredShipyardLevel(shipID);
            // Building parts is allowed only when the shipyard level is at least the level this
            // ship requires.
            createSpareParts.interactable = !(yardLevel < shipYardLevel);

            App.MapMenu.ViewShip(shipId);
        }

        /// <summary>
        /// Draws the progress bar; the default of -1 means read the current count from the
        /// shipyard, clamped to 0. For 3 of 12 parts it shows "3/12" and fills 0.25.
        /// </summary>
        public void SetUI(int currentPartsAmount = -1)
        {
            if (currentPartsAmount == -1)
            {
                currentPartsAmount = App.UI.NewUiShipYard.GetCurrentSparePartFromId(shipID) < 0
                    ? 0
                    : App.UI.NewUiShipYard.GetCurrentSparePartFromId(shipID);
            }

            var shipParts = App.UI.NewUiShipYard.GetTotalNeededSparePartFromId(shipID);

            progressBarSparePartsText.text = currentPartsAmount + "/" + shipParts;
            progressBarSpareParts.fillAmount = (float) currentPartsAmount / (float) shipParts;
        }

        /// <summary>
        /// Callback of GetStatic: looks up the full-pack store product by the ship's
        /// SizeByFullIapKey.Key and shows its localized price before the button is usable.
        /// </summary>
        private void UpdateRealPrice()
        {
            buyAllSparePartsForReal.interactable = true; //разрешение на выцарапывание денег

            var staticResponse = this.staticResponse.Single(x => x.ShipId == this.shipID);
            var dataID = staticResponse.SizeByFullIapKey.Key;

            dataFullIAP = App.Purchaser.GetData(dataID);

            buyAllSparePartsForRealPriceTxt.text = dataFullIAP.localizedPriceString;
        }

        private void BackFromShipView()
        {
            BackFromShipView(-1, false);
        }

        /// <summary>
        /// Goes to the shipyard when the view was not opened from the main menu or when forced,
        /// selecting shipId there unless it is -1; otherwise returns to the main menu. Both paths
        /// put the player's current ship back on the map.
        /// </summary>
        private void BackFromShipView(int shipId, bool forceToShipyard = false)
        {
            if (!weCameFromMainMenu || forceToShipyard)
            {
                App.UI.NewUiShipYard.externalActivated = true;
                App.UI.ShowNewShipYard();
                App.MapMenu.ViewShip(App.Backend.PlayerData.Player.CurrentShip);
                App.UI.ShipYardStats.SetLastViewedShip();

                if (shipId != -1)
                {
                    App.UI.NewUiShipYard.SelectShip(shipId);
                }
            }
            else
            {
                App.MapMenu.ViewShip(App.Backend.PlayerData.Player.CurrentShip);
                App.UI.ShipYardStats.SetLastViewedShip();
                App.UI.ShowMainMenu();
            }
        }

        protected override void OnSpawn()
        {
            // Both the back button and the hardware back handler lead to BackFromShipView.
            App.UIManager.Bind(backButton, UIEnums.UIShipViewFromShipYard_backButton, BackFromShipView);

            // Lets other UI open this view for a ship by raising SendIdOfShip.
            UIExtensions.SendIdOfShip += SetupViewShipYard;

            //Bottom buttons
            createSpareParts.onClick.AddListener(CreateMoreParts);

            buySpareParts.onClick.AddListener(BuyMoreParts);


            buyAllSparePartsForReal.onClick.AddListener(BuyMorePartsRealFull);

            //Buy Additional Parts
            buyAdditionalPartsHardLess.onClick.AddListener(BuyMorePartsRealSmall);
            // The full-pack button in the panel shares its handler with the bottom real-money
            // button.
            buyAdditionalPartsHardMore.onClick.AddListener(BuyMorePartsRealFull);
            buyAdditionalPartsSoft.onClick.AddListener(BuyMorePartsSoft);
            buttonCancel.onClick.AddListener(BuyMorePartsDisable);
        }

        /// <summary>
        /// Runs callback at once when the list is already cached; otherwise fetches and caches it
        /// first. On a failed request only an error is logged and callback never runs, so the
        /// real-money button stays disabled.
        /// </summary>
        private void GetStatic(Action callback)
        {
            if (staticWasObtained)
            {
                callback?.Invoke(); //for optimisation
                return;
            }

            App.Backend._api.SendGet(App.BackendServer + STATIC_DATA_ADDRESS, s =>
            {
                staticResponse = JsonConvert.DeserializeObject<List<SparePartPriceResponse>>(s);
                callback?.Invoke();
            }, f => { Debug.LogError("CANT GET STATIC " + f); });
        }

        public override void OnDisable()
        {
            base.OnDisable();

            // The hide steps are skipped when the UI root or ShipYardStats is not available.
            if (App.UI == null || App.UI.ShipYardStats == null)
            {
                return;
            }

            App.UI.ShipStatsShipView.Hide();
            App.UI.ShipStatsShipView.gameObject.SetActive(false);
            buyAdditionalPartsPanel.SetActive(false);
        }

        /// <summary>
        /// Opens the purchase panel: hides the stats view, sets the ship icon and name, and fills
        /// the three offers from the cached price list. Each offer's Key gives the gold price or
        /// the store product id, and its Value times the ship's total needed parts gives the count
        /// shown. For example, 20 parts with Value 0.5 shows 10.
        /// </summary>
        private void BuyMoreParts()
        {
            buyMorePartsShown = true;

            App.UI.ShipStatsShipView.Hide();
            App.UI.ShipStatsShipView.gameObject.SetActive(false);
            buyAdditionalPartsPanel.SetActive(true);

            foreach (var sprite in shipSprite)
            {
                sprite.sprite = App.ViewData.ShipIcon(shipID);
            }

            var staticResponse = this.staticResponse.Single(x => x.ShipId == shipID);
            var dataID_Small = staticResponse.SizeByPartIapKey.Key;
            var dataID_Big = staticResponse.SizeByFullIapKey.Key;
            priceGold = staticResponse.SizeByGold.Key.ToString();

            dataSmallIAP = App.Purchaser.GetData(dataID_Small);
            dataFullIAP = App.Purchaser.GetData(dataID_Big);

            var sparePartCount = App.UI.NewUiShipYard.GetTotalNeededSparePartFromId(shipID);

            double priceGold_long = sparePartCount * staticResponse.SizeByGold.Value;
            double priceIAP_Full = sparePartCount * staticResponse.SizeByFullIapKey.Value;
            double priceIAP_Small = sparePartCount * staticResponse.SizeByPartIapKey.Value;

            buyAdditionalPartsSoftPrice.text = priceGold;
            buyAdditionalPartsHardLessPrice.text = dataSmallIAP.localizedPriceString;
            buyAdditionalPartsHardMorePrice.text = dataFullIAP.localizedPriceString;
            buyAdditionalPartsHardLessCount.text = priceIAP_Small.ToString();
            buyAdditionalPartsHardMoreCount.text = priceIAP_Full.ToString();
            buyAdditionalPartsSoftPriceCount.text = priceGold_long.ToString();

            var shipInfo = new UIShipInfo();
            shipInfo.SetShipForUI(shipID);

            foreach (var text in shipName)
            {
                text.text = shipInfo.nameOfShip;
            }
        }

        /// <summary>
        /// Consumes the back event once: closes the purchase panel if it is open, otherwise leaves
        /// the ship view.
        /// </summary>
        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
        {
            if (!e.flag)
            {
                e.flag = true;

                if (buyMorePartsShown)
                {
                    BuyMorePartsDisable();
                    return;
                }

                BackFromShipView();
            }
        }

        private void BuyMorePartsDisable()
        {
            buyMorePartsShown = false;
            App.UI.ShipStatsShipView.Show();
            buyAdditionalPartsPanel.SetActive(false);
        }

        /// <summary>
        /// Starts a store purchase of the small pack; shard analytics are sent only from the
        /// callback handed to BuyProductForReal, using SizeByPartIapKey.Value times the total
        /// needed parts.
        /// </summary>
        private void BuyMorePartsRealSmall()
        {
            App.BuyController.BuyProductForReal(dataSmallIAP, () => { 
                
                var staticResponse = this.staticResponse.Single(x => x.ShipId == shipID);
                var shardsCount = (int)(App.UI.NewUiShipYard.GetTotalNeededSparePartFromId(shipID) * staticResponse.SizeByPartIapKey.Value);

                AnalyticsData.ChangeShards(
                    $"buy/shards/{shipName}",
                    shardsCount,
                    name,

                    "buy_real");
            }, null);

            // Logged right after the purchase starts, whatever its outcome.
            Debug.LogError("BUY PART FOR REAL SMALL");
        }

        /// <summary>
        /// Same flow as the small pack but with the full-pack product and SizeByFullIapKey.Value.
        /// </summary>
        private void BuyMorePartsRealFull()
        {
            App.BuyController.BuyProductForReal(dataFullIAP, () => {
                
                var staticResponse = this.staticResponse.Single(x => x.ShipId == shipID);
                var shardsCount = (int) (App.UI.NewUiShipYard.GetTotalNeededSparePartFromId(shipID) *
                                         staticResponse.SizeByFullIapKey.Value);

                AnalyticsData.ChangeShards(
                    $"buy/shards/{shipName}",
                    shardsCount,
                    name,

                    "buy_real");
            }, null);

            Debug.LogError("BUY PART FOR REAL FULL");
        }

        private void BuyMorePartsSoft()
        {
            Debug.LogError("BUY PART FOR GOLD");
            BuyForGold();
        }

        /// <summary>
        /// Building parts happens in the shipyard, so this forces the return there with the current
        /// ship selected.
        /// </summary>
        private void CreateMoreParts()
        {
            BackFromShipView(shipID, true);
        }
    }
}
