/*
 * Drives the shipyard stats panel: for a ship id it builds a UIShipInfo, fills the text fields,
 * resizes the back panel for premium ships, picks the action buttons and formats the price by
 * currency. Redraws arrive through the static ShipYardStatsUpdate event, which the panel joins in
 * OnShow and leaves in OnDisable. Successful purchases fire that same event, so the panel redraws
 * after a buy. Button handlers are bound once in OnSpawn and read the shipID and shipinfo left by
 * the latest update, so an update must run before any button is used. Buying branches on price
 * type: silver and gold go through the backend after a balance check, real money through the
 * purchaser.
 */
namespace DrataVia
{
    using System;
    using Common.Models.Ship;
    using Common.Models.Results;
    using UnityEngine;
    using UnityEngine.UI;

    public class UIShipYardStats : BaseUI
    {
        /// <summary>
        /// Starts with an empty handler so raising it works with no subscribers; OnDestroy sets it
        /// to null, after which the trigger's null check matters.
        /// </summary>
        public static event Action<int> ShipYardStatsUpdate = (a) => {};

        [SerializeField] private RectTransform _backPanel;
        [SerializeField] private RectTransform _premPanel;
        /// <summary>
        /// Back panel height captured in OnSpawn; every resize starts from this base, so premium
        /// growth never accumulates across updates.
        /// </summary>
        private float _initialBackPanelSize;

        [Header("Text Fields")]
        public Text nameOfShip;
        public Text numberOfMainGuns;
        public Text numberOfSupportGuns;
        public Text hullStrength;
        public Text dmg;
        public Text speed;
        public Text handWheel;
        [UnityEngine.Space(15)]
        public Text shipPrice;
        public Image MoneyIcon;
        [UnityEngine.Space(15)]
        [SerializeField] private Text _premBonusAmount;

        [Header("Buttons")]
        public Tapper buyButton;
        public Tapper previewButton;
        public Tapper notAvailableButton;
        public Tapper upgradeButton;
        public Tapper buyVipButton;

        [SerializeField]
        public Image ChestIcon;
        public Sprite SilverChestSprite;
        public Sprite GoldChestSprite;
        public Sprite VipChestSprite;
        [Header("PopUps")]
        [SerializeField]
        private GameObject noMoneyPopUp;

        [SerializeField]
        private GameObject successBuy;

        //ID КОТОРЫЙ ПОКАЗЫВАЕТСЯ В ДАННЫЙ МОМЕНТ
        private int shipID = 0;
        /// <summary>
        /// Index into App.Purchaser.Ships, set by BuyPremium and then used by BuyShipFunc for a
        /// real-money purchase.
        /// </summary>
        private int premiumBuyID;

        private UIShipInfo shipinfo;
        //ID КОРАБЛЯ, КОТОРЫЙ ОТОБРАЖАЕТСЯ ПОСЛ КЛИКА НА ПРЕВЬЮ
        private int lastShipID = 0;

        public UIStartCounter data;

        [SerializeField]
        private Animator statAnimate;

        /// <summary>
        /// This one-argument overload matches Action&lt;int&gt;, so it is the one subscribed to the
        /// event; it always animates.
        /// </summary>
        public void UpDateShipYardStatsFunc(int id)
        {
            UpDateShipYardStatsFunc(id, true);
        }

        /// <summary>
        /// Rebuilds shipinfo for the id, then copies its values into the text fields; the bonus
        /// from BackendEx is shown as a percentage, e.g. 10 becomes "+10%".
        /// </summary>
        public void UpDateShipYardStatsFunc(int id, bool animated = true)
        {
            shipID = id;
            shipinfo = new UIShipInfo();

            shipinfo.SetShipForUI(id);

            shipinfo.CurrentDmg(id);
            _premBonusAmount.text = string.Format("+{0}%", BackendEx.GetPremiumShipSilverPercentBonus(id));
            nameOfShip.text = shipinfo.nameOfShip;
            numberOfMainGuns.text = shipinfo.countOfCannons.ToString();
            numberOfSupportGuns.text = shipinfo.numberOfSupportGuns.ToString();
            hullStrength.text = shipinfo.hullStrenght.ToString();
            dmg.text = shipinfo.dmgSummary.ToString();
            speed.text = shipinfo.maxSpeed.ToString();
            handWheel.text = shipinfo.handWheel.ToString();

            if (shipinfo.premium)
            {
                // Premium ships grow the back panel from the stored base by the premium panel's
                // height, e.g. base 300 plus 60 gives 360; non-premium ships go back to the base.
                _backPanel.sizeDelta = new Vector2(_backPanel.sizeDelta.x , _initialBackPanelSize + _premPanel.rect.height);
                _premPanel.gameObject.SetActive(true);
            }
            else
            {
                _backPanel.sizeDelta = new Vector2(_backPanel.sizeDelta.x, _initialBackPanelSize);

                _premPanel.gameObject.SetActive(false);
            }
         

            UpdateVizualElements(id);

            // Silver and gold show the numeric price with the currency icon in a 57-wide field;
            // real money shows the premium price string without the icon in a 95-wide field. Any
            // other price type leaves the previous text, icon and width as they were.
            if (shipinfo.shipPriceType == CurrencyKind.silver.ToString() || shipinfo.shipPriceType == CurrencyKind.gold.ToString())
            {
                shipPrice.text = shipinfo.shipPrice.ToString();
                MoneyIcon.gameObject.SetActive(true);

                RectTransform rt = shipPrice.gameObject.GetComponent<Transform>() as RectTransform;

                if (rt.sizeDelta.x != 57)
                {
                    rt.sizeDelta = new Vector2(57, rt.sizeDelta.y);
                }
            }
            else if (shipinfo.shipPriceType == "real")
            {
                shipPrice.text = shipinfo.shipPremiumPrice;
                MoneyIcon.gameObject.SetActive(false);

                RectTransform rt = shipPrice.gameObject.GetComponent<Transform>() as RectTransform;
                rt.sizeDelta = new Vector2(95, rt.sizeDelta.y);

            }

            // Non-negative ids switch the frame to active and negative ids switch it back to
            // normal.
            if (animated)
            {
                if (id >= 0)
                {
                    SwitchAnimation(false);
                }
                else
                {
                    SwitchAnimation(true);
                }
            }
        }

        /// <summary>
        /// Records which trigger was sent last, so each trigger fires only when the state actually
        /// changes.
        /// </summary>
        public bool frameActive { get; private set; }

        /// <summary>
        /// True sends "normal" only while the frame is active, and false sends "active" only while
        /// it is not, so a repeated call with the same flag does nothing.
        /// </summary>
        public void SwitchAnimation(bool isBack)
        {
            if (isBack)
            {
                if (frameActive)
                { statAnimate.SetTrigger("normal"); frameActive = false; }
            }
            else
            {
                if (!frameActive)
                { statAnimate.SetTrigger("active"); frameActive = true; }

            }
        }

        private void UpdateVizualElements(int id)
        {
   
            if (shipinfo.playerOwnThisShip)
            {
                buyButton.gameObject.SetActive(false);
                buyVipButton.gameObject.SetActive(false);
                notAvailableButton.gameObject.SetActive(false);
                // Owned ships get the upgrade button, and this is the only place that enables it.
                upgradeButton.gameObject.SetActive(true);
            }
            else
            {

                upgradeButton.gameObject.SetActive(false);
                // Locked ships show the not-available button and hide both buy buttons.
                if (!shipinfo.unLockedShip)
                {
                    notAvailableButton.gameObject.SetActive(true);
                    buyButton.gameObject.SetActive(false);
                    buyVipButton.gameObject.SetActive(false);
                }
                else
                {

                    notAvailableButton.gameObject.SetActive(false);
                    buyButton.gameObject.SetActive(true);
                }


            }

            buyButton.gameObject.SetActive(false);
            buyVipButton.gameObject.SetActive(false);
            notAvailableButton.gameObject.SetActive(false);
            return;
        }

        //ФУНКЦИИ КНОПОК


        private void BuyPremium()
        {
            // Scans every purchaser ship product and stores the index whose ship id matches; the
            // last match wins, and with no match premiumBuyID keeps its previous value.
            if (shipinfo.shipPriceType == CurrencyKind.real.ToString())
            {
                for (int i = 0; i < App.Purchaser.Ships.Count; i++)
                {
                    if (shipinfo.shipID == App.Purchaser.Ships[i].GetShipId())
                    {
                        premiumBuyID = i;
                    }
                }
            }
        }

        //новый метод кнопки апгрейда
        private void UpgradeButtonFunc()
        {
            // Asks the backend to make the shown ship current; only on success does the map show
            // it and the workshop open, otherwise an error is logged.
            Backend.ChangeCurrentShipID(shipID, (result) =>
            {
                if (result.Success) // Смена корабля получилась?
                {
                    App.MapMenu.ViewShip(shipID); // Показываем игроку новый корабль
                    App.UI.ShowWorkshop();
                }
                else
                {
                    Debug.LogError($"Cannot change ship to {shipID}");
                }
            });
        }

        /// <summary>
        /// Static, so any code can make every subscribed panel redraw for a given ship id.
        /// </summary>
        public static void OnShipYardStatsUpdateTrigger(int id)
        {
            if (ShipYardStatsUpdate != null)
                ShipYardStatsUpdate(id);
        }

        /// <summary>
        /// Opens the bank on its chest section, then sets up the chest view for the shown ship: 16
        /// maps to VIP, 17 to silver, 18 to gold. Any other id throws, and the bank is already open
        /// when it does.
        /// </summary>
        private void BuyVipFunc()
        {
            App.UI.ShowBank("chest");

            switch (shipID)
            {
                case 16:
                    UIExtensions.ShowVipChestForBuyEventCall();
                    App.UI.ChestView.Init(ChestsType.vip, false);
                    break;
                case 17:
                    UIExtensions.ShowSilverChestForBuyEventCall();
                    App.UI.ChestView.Init(ChestsType.silver, false);
                    break;
                case 18:
                    UIExtensions.ShowGoldChestForBuyEventCall();
                    App.UI.ChestView.Init(ChestsType.gold, false);
                    break;

                default:
                    throw new Exception($"Unknown Ship \"{shipID}\" For BuyVipFunc");
            }
        }

        /// <summary>
        /// Buys the given ship; on success it shows the bought popup with the shard and wood
        /// differences as text, where a null value interpolates to an empty string, and raises
        /// BuyShip. It passes true as the last BuyShip argument and does not fire
        /// ShipYardStatsUpdate.
        /// </summary>
        public void BuyForEnoughShards(int _shipID, int? difshards = null, int? difwood = null)
        {
            Backend.BuyShip(_shipID, (result) =>
                {
                    if (result.Success)
                    {
                        App.UI.ShowShipBuyedPopup(_shipID, $"{difshards}", $"{difwood}");
                        App.EventsManager.Raise
                            (
                            EventLogic.BuyShip,
                            new EventArgsGeneric<object[]>(new object[] { _shipID })
                            );
                    }

                    Debug.Log("########### BUY SHIP RESULT :  " + result);
                },true);
        }

        private void BuyShipFunc()
        {

            // The three price-type checks below are separate ifs, so only the branch matching
            // pricetype runs.
            string pricetype = shipinfo.shipPriceType;
            Transform Parent = gameObject.GetComponentInParent<Canvas>().transform;

            if (pricetype == CurrencyKind.silver.ToString())
            {
                if (App.Backend.PlayerData.Player.Money.Silver < shipinfo.shipPrice)
                {

                    // With too little silver, the exchange popup offers gold for the missing
                    // amount; if the exchange succeeds, the method calls itself again, which
                    // rechecks the balance before buying.
                    App.UI.ShowMoneyExchangePopup(shipinfo.shipPrice, Warship.Rest.Contracts.Common.ExchangePriceType.Gold, Warship.Rest.Contracts.Common.ExchangePriceType.Silver, (result) =>
                    {

                        if (result)
                        {
                            BuyShipFunc();
                        }

                    });
                }
                else
                {
                    // The path and price are held in locals that the success callback captures for
                    // the analytics call.
                    string analyticsPath = ("buy/ship/" + shipinfo.nameOfShip);
                    var price = new Common.Models.Price.MoneyPrice
                    {
                        Kind = pricetype,
                        Value = shipinfo.shipPrice,
                        Type = "money"
                    };
                    Backend.BuyShip(shipID, (result) =>
                     {
                         if (result.Success)
                         {
                             AnalyticsData.ChangeMoney(analyticsPath, "buy", price, this.name);
                             App.UI.ShowShipBuyedPopup(shipID, null, null);
                             // Fires the static event so every subscribed panel redraws the ship
                             // that is now owned.
                             OnShipYardStatsUpdateTrigger(shipID);
                             App.EventsManager.Raise
                                 (
                                 EventLogic.BuyShip,
                                 new EventArgsGeneric<object[]>(new object[] { shipID })
                                 );
                         }

                         Debug.Log("########### BUY SHIP RESULT :  " + result);
                     },false);
                }
            }

            if (pricetype == CurrencyKind.gold.ToString())
            {
                if (App.Backend.PlayerData.Player.Money.Gold < shipinfo.shipPrice)
                {

                    // Unlike silver, a gold shortfall offers no exchange: the dialog links to the
                    // bank's gold section and the purchase is not retried.
                    App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"), Boot.Localization.Get("popup_nomoney_ref"), () =>
                    {
                        App.UI.ShowBank("gold");
                    });
                }
                else
                {
                    string analyticsPath = ("buy/ship/" + shipinfo.nameOfShip);
                    var price = new Common.Models.Price.MoneyPrice
                    {
                        Kind = pricetype,
                        Type = "money",
                        Value = shipinfo.shipPrice,
                    };
                    Backend.BuyShip(shipID, (result) =>
                     {
                         if (result.Success)
                         {
                             AnalyticsData.ChangeMoney(analyticsPath, "buy", price, this.name);
                             App.UI.ShowShipBuyedPopup(shipID, null, null);
                             OnShipYardStatsUpdateTrigger(shipID);
                             App.EventsManager.Raise
                                 (
                                 EventLogic.BuyShip,
                                 new EventArgsGeneric<object[]>(new object[] { shipID })
                                 );
                         }

                         Debug.Log("########### BUY SHIP RESULT :  " + result);
                     },false);
                }

            }

            if (pricetype == CurrencyKind.real.ToString())
            {
                // BuyPremium must run first to set premiumBuyID; SuccessPremiumBuy is the
                // completion callback.
                BuyPremium();
                App.Purchaser.Buy(App.Purchaser.Ships[premiumBuyID], SuccessPremiumBuy, null);
            }



        }

        public void SuccessPremiumBuy()
        {

            // Returns early when shipID is outside App.Backend.Ships or that entry is null;
            // otherwise it shows the bought popup and redraws through the event.
            if (App.Backend.Ships.Count <= shipID || shipID < 0)
            {
                return;
            }
            if (App.Backend.Ships[shipID] == null)
            {
                return;
            }
            Transform Parent = gameObject.GetComponentInParent<Canvas>().transform;
            App.UI.ShowShipBuyedPopup(shipID, null, null);
            OnShipYardStatsUpdateTrigger(shipID);



        }

        public void PreviewShip(int id, bool fromMainMenu = false)
        {

            // Owned ships become the current ship before the ship view opens. For other ships the
            // view opens first and then the id is sent by event. This reads shipinfo, so an update
            // must have run.
            if (shipinfo.PlayerHaveThisShip(id))
            {
                UIExtensions.ChangeCurrentShip(id);
                App.UI.ShowShipViewFromShipYard(fromMainMenu);
                return;
            }

            App.UI.ShowShipViewFromShipYard(fromMainMenu);
            UIExtensions.EventSendIDofCurrentShip(id);
        }

        public void SetLastViewedShip()
        {
            // Replays the last id received from the ClickShip event through the update event.
            OnShipYardStatsUpdateTrigger(lastShipID);
        }




        protected override void OnSpawn()
        {

            // Remembers the clicked ship id, taken as the first element of Object1 and cast to
            // int.
            App.EventsManager.Subscribe(EventLogic.ClickShip, (sender, args) =>
            {
                lastShipID = (int)args.Object1[0];
            });

            App.UIManager.Bind(upgradeButton, UIEnums.UIShipYardStats_upgradeButton, UpgradeButtonFunc);
            App.UIManager.Bind(buyButton, UIEnums.UIShipYardStats_buyButton, BuyShipFunc);
            App.UIManager.Bind(previewButton, UIEnums.UIShipYardStats_previewButton, () =>
            {
                PreviewShip(shipID);
            });

            App.UIManager.Bind(buyVipButton, UIEnums.UIShipYardStats_buyVipButton, BuyVipFunc);
            // Read after the bindings; every later panel resize uses this as its base height.
            _initialBackPanelSize = _backPanel.rect.height;
        }



        protected override void OnShow()
        {
            // The method group resolves to the one-argument overload; OnDisable removes the same
            // handler.
            ShipYardStatsUpdate += UpDateShipYardStatsFunc;
        }

        private void OnDisable()
        {
            ShipYardStatsUpdate -= UpDateShipYardStatsFunc;

        }


        private void OnDestroy()
        {
            // Clears every subscriber of the static event, including those of other instances.
            ShipYardStatsUpdate = null;
        }
    }

}
