/*
 * Shows a ship in the shipyard with its base stats (no skin bonuses), its price and currency icon,
 * and the purchase buttons that fit its state. It also carries out the purchase. Silver purchases
 * can fall back to a gold-to-silver exchange, a gold shortage opens a dialog linking to the bank,
 * real-money ships go through Purchaser, and VIP ships route to the chest bank. A refresh runs
 * whenever UIExtensions.SendIdOfShip fires. When a refresh finds the player already owns the ship,
 * it makes that ship current and switches to the harbor.
 */
using System.Linq;
using static DrataVia.Purchaser;
using UnityEngine;
using UnityEngine.UI;


namespace DrataVia
{
    public class UIShipStatsShipView : BaseUI
    {
        [HeaderAttribute("Text Fields")]
        public Text nameOfShip;
        public Text numberOfMainGuns;        
        public Text numberOfSupportGuns;        
        public Text hullStrength;
        public Text dmg;
        public Text speed;
        public Text handWheel;
        [SpaceAttribute(10)]
        public Text shipPrice;


        [SpaceAttribute(2)]
        [HeaderAttribute("Buttons")]
        public Tapper buyButton;
        public Image MoneyIcon;
        public Tapper notAvailableButton;

        public Tapper buyVipButton;
        public Image ChestIcon;
        public Sprite SilverChestSprite;
        public Sprite GoldChestSprite;
        public Sprite VipChestSprite;



        public Text unavaliableText;

        /// <summary>
        /// Supplies the VipShips list that decides whether the regular or the VIP purchase button
        /// is shown.
        /// </summary>
        public UIStartCounter data;

        [HeaderAttribute("PopUps")]
        [SerializeField]
        GameObject noMoneyPopUp;

        [SerializeField]
        GameObject successBuy;

        int shipID = 0;
        int premiumBuyID;
        /// <summary>
        /// Set by each refresh and read by the purchase methods, so the buy handlers depend on a
        /// prior UpDateShipYardStatsFunc call for the ship being bought.
        /// </summary>
        UIShipInfo shipinfo;


        /// <summary>
        /// Order matters here: shipID and shipinfo must be set before UpdateVizualElements runs,
        /// because it reads the shipID field rather than its parameter.
        /// </summary>
        public void UpDateShipYardStatsFunc(int id)
        {
            // Unity's overloaded equality treats a destroyed component as null, so a SendIdOfShip
            // call that reaches a destroyed view returns before touching its text fields.
            if (this == null)
                return;
                      

            shipID = id;
                           shipinfo = new UIShipInfo();         
            shipinfo.SetShipForUI(id);

            nameOfShip.text = shipinfo.nameOfShip;
			numberOfMainGuns.text = shipinfo.countOfCannons.ToString();
            numberOfSupportGuns.text = shipinfo.numberOfSupportGuns.ToString();
            hullStrength.text = shipinfo.hullStrenght.ToString();
            dmg.text = shipinfo.dmgSummary.ToString();
            speed.text = shipinfo.maxSpeed.ToString();
            handWheel.text = shipinfo.handWheel.ToString();
            UpdateVizualElements(id);


            shipPrice.text = shipinfo.shipPrice.ToString();
           
            // Silver and gold prices show the numeric price beside the money icon in a 57-wide
            // text box. Real-money prices use the store's price string with the icon hidden and a
            // 95-wide box. Any other type keeps the numeric text written above and leaves the icon
            // and width as they were.
            if (shipinfo.shipPriceType == "silver" || shipinfo.shipPriceType == "gold")
            {
                shipPrice.text = shipinfo.shipPrice.ToString();                
                MoneyIcon.gameObject.SetActive(true);
                RectTransform rectRight = shipPrice.gameObject.GetComponent<RectTransform>() as RectTransform;
                // The width is only written when it differs, so repeated refreshes leave an
                // unchanged RectTransform alone.
                if (rectRight.sizeDelta.x != 57)
                {
                    rectRight.sizeDelta = new Vector2(57, rectRight.sizeDelta.y);
                }


            }
            else if (shipinfo.shipPriceType == "real")
            {
				shipPrice.text = shipinfo.shipPremiumPrice;
                MoneyIcon.gameObject.SetActive(false);
                RectTransform rectRight = shipPrice.gameObject.GetComponent<RectTransform>() as RectTransform;
                rectRight.sizeDelta = new Vector2(95, rectRight.sizeDelta.y);
            }

            // Also runs after a successful premium purchase refreshes the view. When ownership is
            // reported, the player is moved straight to the harbor with this ship selected.
            if (shipinfo.PlayerHaveThisShip(id))
            {
                UIExtensions.ChangeCurrentShip(id);
                App.UI.ShowHarbor();
            }

        }
		  
		/// <summary>
		/// Picks one of three button states: owned hides every button, locked shows only the
		/// unavailable button, and available shows the unavailable button hidden with the regular
		/// or VIP buy button chosen by VipBuyButtonActive.
		/// </summary>
		void UpdateVizualElements(int id) 
		{
            if (shipinfo.playerOwnThisShip)
            {
                buyButton.gameObject.SetActive(false);
                buyVipButton.gameObject.SetActive(false);
                notAvailableButton.gameObject.SetActive(false);
                
            }
            else if (!shipinfo.unLockedShip)
            {
                notAvailableButton.gameObject.SetActive(true);
                buyButton.gameObject.SetActive(false);
                buyVipButton.gameObject.SetActive(false);
            }
            else
            {
                notAvailableButton.gameObject.SetActive(false);
                buyButton.gameObject.SetActive(true);
                VipBuyButtonActive();
            }

            buyButton.gameObject.SetActive(false);
            buyVipButton.gameObject.SetActive(false);

	        // From here the unavailable button depends only on the shipyard level check.
	        int? currentShipYardLevel = App.UI.NewUiShipYard.GetCurrentShipyardLevel();
            int? requiredShipYardLevel = App.UI.NewUiShipYard.GetRequiredShipyardLevel(shipID);


            notAvailableButton.gameObject.SetActive(false);
            // Comparison on nullable ints is false when either level is null, so a missing level
            // leaves the button hidden.
            if (requiredShipYardLevel > currentShipYardLevel)
            {
                notAvailableButton.gameObject.SetActive(true);
			    // Example: with required level 3 and current level 2, the button appears and "{0}"
			    // in the localized text becomes "3".
			    var text = Boot.Localization.Get("shipyard_level_needed").Replace("{0}", requiredShipYardLevel.ToString());
			    unavaliableText.text = text;
            }
			


		}
              
        /// <summary>
        /// Exactly one of the two purchase buttons is left active. VIP ships get a chest icon
        /// matching their ID.
        /// </summary>
        void VipBuyButtonActive()
        {
            bool isVIPShip = data.VipShips.Contains(shipID);
            buyVipButton.gameObject.SetActive(isVIPShip);
            buyButton.gameObject.SetActive(!isVIPShip);
            if (isVIPShip)
            {
                // Only IDs 16, 17 and 18 have chest sprites; a VIP list entry with any other ID
                // throws here. BuyVipFunc uses the same mapping.
                switch (shipID)
                {
                    case 16:
                        ChestIcon.sprite = VipChestSprite;
                        break;
                    case 17:
                        ChestIcon.sprite = SilverChestSprite;
                        break;
                    case 18:
                        ChestIcon.sprite = GoldChestSprite;
                        break;

                    default:
                        {
                            throw new System.Exception ($"Unknown Ship \"{shipID}\" For VipBuyButtonActive");
                        }
                }
               
            }
        }
        

        /// <summary>
        /// Reads the price and currency from shipinfo, so it buys whatever ship the last refresh
        /// loaded.
        /// </summary>
        void BuyShipFunc()
        {
            Debug.Log("HERE >>>>>");
            var shipPriceType = shipinfo.shipPriceType;            
            var parent = GetComponentInParent<Canvas>().transform;
            if (shipPriceType == "silver")
            {
                // Example: price 5000 silver with 3000 held opens the exchange popup for 5000. If
                // the exchange succeeds, the method calls itself again and re-checks the balance
                // before buying.
                if (App.Backend.PlayerData.Player.Money.Silver < shipinfo.shipPrice)
                {
                    App.UI.ShowMoneyExchangePopup(shipinfo.shipPrice, Warship.Rest.Contracts.Common.ExchangePriceType.Gold, Warship.Rest.Contracts.Common.ExchangePriceType.Silver,(bool result) =>
                    {
                        if (result)
                            BuyShipFunc();
                    });
                    return;
                }
                else
                {
                    // On success the purchase event is raised, the cached offers are marked stale,
                    // the bought popup is shown and the ship ID is broadcast. The result is logged
                    // either way.
                    Backend.BuyShip(shipID, (result) =>
                    {
                        if (result.Success)
                        {
                            App.EventsManager.Raise(EventLogic.BuyShip, new EventArgsGeneric<object[]>(new object[] { shipID }));

                            BackendEx.offersIsCached = false;

                            App.UI.ShowShipBuyedPopup(shipID);
                            UIExtensions.EventSendIDofCurrentShip(shipID);
                        }
                        Debug.Log("########### BUY SHIP RESULT :  " + result);
                    });
                    // Returning here keeps a silver purchase from reaching the real-money branch
                    // below.
                    return;
                }
                
            }
            else if (shipPriceType == "gold" && App.Backend.PlayerData.Player.Money.Gold < shipinfo.shipPrice)
            {

                // Offers a link to the gold tab of the bank instead of buying.
                App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"), Boot.Localization.Get("popup_nomoney_ref"), () =>
                {
                    App.UI.ShowBank("gold");
                });

            }

            if (shipPriceType == "real")
            {
                BuyPremium();
            }
        }

        /// <summary>
        /// After the store reports success, this shows the success popup on the parent canvas and
        /// refreshes the view, which may redirect to the harbor. It then raises the premium
        /// purchase event and marks cached offers stale.
        /// </summary>
        void SuccessPremiumBuy()
        {
            var parent = GetComponentInParent<Canvas>().transform;
            UIExtensions.InstanceForUI(successBuy, parent);
            UpDateShipYardStatsFunc(shipID);
			App.EventsManager.Raise(EventLogic.BuyShipPremium, new EventArgsGeneric<object[]>(new object[] { shipID }));
            BackendEx.offersIsCached = false;
        }

        void BuyPremium()
        {
            if (shipinfo.shipPriceType == "real")
            {
                // Linear search for the first store product whose ship ID matches. If no product
                // matches, nothing is bought and no callback runs. A failed purchase calls no
                // handler here, because the failure callback is null.
                for (int i = 0; i < App.Purchaser.Ships.Count; i++)
                {
                    if (shipinfo.shipID == App.Purchaser.Ships[i].GetShipId())
                    {
                        premiumBuyID = i;
                        App.Purchaser.Buy(App.Purchaser.Ships[premiumBuyID], SuccessPremiumBuy, null);
                        break;
                    }

                }
            }
        }
        /// <summary>
        /// Opens the chest tab of the bank, then prepares the chest view for the chest that grants
        /// this VIP ship.
        /// </summary>
        void BuyVipFunc()
        {

            App.UI.ShowBank("chest");

			switch (shipID)
			{
				case 16:
				App.UI.ChestView.Init(ChestsType.vip, false, false);
                    UIExtensions.ShowVipChestForBuyEventCall();                    
                    break;
				case 17:
				App.UI.ChestView.Init(ChestsType.silver, false, false);
                    UIExtensions.ShowSilverChestForBuyEventCall();
                    break;
				case 18:
				App.UI.ChestView.Init(ChestsType.gold, false, false);
                    UIExtensions.ShowGoldChestForBuyEventCall();
                    break;
                default:
                    {
                        throw new System.Exception($"Unknown Ship \"{shipID}\" For BuyVipFunc");
                    }
            }
			}
               
        /// <summary>
        /// The button bindings and the SendIdOfShip subscription are made once, when the view
        /// spawns.
        /// </summary>
        protected override void OnSpawn()
        {

            App.UIManager.Bind(buyButton, UIEnums.UIShipStatsShipView_buyButton, BuyShipFunc);
            App.UIManager.Bind(buyVipButton, UIEnums.UIShipStatsShipView_buyVipButton, BuyVipFunc);            
            UIExtensions.SendIdOfShip += UpDateShipYardStatsFunc;
        }
    }
}
