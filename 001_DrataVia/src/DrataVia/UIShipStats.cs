/*
 * Fills the shipyard stats panel with a ship's figures, adding any bonuses granted by the skin
 * equipped on that ship. Each refresh builds a fresh UIShipInfo for the ship ID, computes one
 * bonus per stat kind from the skin's effects, then writes base plus bonus into the text fields.
 * Refreshes happen when the panel is shown, when player data changes and when UIShipYardStats
 * raises ShipYardStatsUpdate. The handlers are attached in OnSpawn and detached in OnDespawn. The
 * upgrade button opens the workshop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static DrataVia.Purchaser;
using Warship.Models.Data.Effects;


namespace DrataVia
{
    [System.Serializable]
    public class UIShipStats : BaseUI
    {         
        [HeaderAttribute("Text Fields")]
        public Text nameOfShip;
        public Text numberOfMainGuns;
        [SerializeField]
        Text mainCannonReload;
        [SerializeField]
        Text mainCannonDistance;
        public Text numberOfSupportGuns;
        [SerializeField]
        Text supportCannonReload;
        [SerializeField]
        Text supportCannonDistance;
        public Text hullStrength;
        public Text dmg;
		public Text speed;
        public Text handWheel;

        [HeaderAttribute("Buttons")]
        public Tapper upgradeButton;



        public delegate void upDateShipYardStats(int id);
        /// <summary>
        /// The empty lambda initializer means the event holds a delegate even before anyone
        /// subscribes, so raising it never calls a null delegate.
        /// </summary>
        public static event upDateShipYardStats OnShipYardStatsUpdate = (int a) => { };
		  

        int shipID = 0;
        UIShipInfo shipinfo;
       
      
        /// <summary>
        /// Recomputes every displayed value from scratch for the given ship ID. Nothing from an
        /// earlier call is reused except the fields that are overwritten here.
        /// </summary>
        public void UpDateShipYardStatsFunc(int id)
        {
            
            shipID = id;                       
            shipinfo = new UIShipInfo();          
            shipinfo.SetShipForUI(id);
            // Runs after SetShipForUI and before dmgSummary is read below, both for the damage
            // bonus and for the damage text.
            shipinfo.CurrentDmg(id);
            double additionHullStrength = 0;
            double additionDmg = 0;
            double additionmaxSpeed = 0;
            double additionhandWheel = 0;
            double additionrangeOfCurrentCannons = 0;
            double additionrangeOfCurrentSupportCannons = 0;
            double additionreloadOfCurrentCannons = 0;
            double additionreloadOfCurrentSupportCannons = 0;

            

            // Skin bonuses apply only to ships the player owns; for any other ID every addition
            // stays 0 and the base values are shown.
            if (App.Backend.PlayerData.Player.Ships.ContainsKey(id)) {

            
            // Only a composite AndEffect is examined; a skin whose effect is some other type
            // yields null here and adds no bonuses.
            var str = App.Backend.EffectsData.Skins[App.Backend.PlayerData.Player.Ships[id].Skin].Effect as AndEffect;
                if (str != null)
                {
                    for (int i = 0; i < str.Effects.Count; i++)
                    {
                        if (str.Effects[i].Type == "ship")
                        {

                            var ship = str.Effects[i] as ShipEffect;
                            // A zero value is skipped, so it can never reset a bonus set by an
                            // earlier effect of the same kind.
                            if (ship.Value != 0) {

                                switch (ship.Kind) {
                                    case "damage":
                                        // Each bonus is the base stat times the effect value, and
                                        // it is assigned rather than summed, so when two effects
                                        // share a kind the later one wins. Example: dmgSummary 200
                                        // with Value 0.15 gives an addition of 30, so 230 is
                                        // shown.
                                        additionDmg = shipinfo.dmgSummary * ship.Value;
                                        break;
                                    case "health":
                                        additionHullStrength = shipinfo.hullStrenght * ship.Value;
                                        break;
                                    case "maxspeed":
                                        additionmaxSpeed = shipinfo.maxSpeed * ship.Value;
                                        break;
                                    case "turntime":
                                        additionhandWheel = shipinfo.handWheel * ship.Value;
                                        break;
                                    // Range and reload bonuses scale the main and support cannons
                                    // together with the same factor.
                                    case "range":
                                        additionrangeOfCurrentCannons = shipinfo.distanceOfCurrentCannons * ship.Value;
                                        additionrangeOfCurrentSupportCannons = shipinfo.distanceOfCurrentSupportCannons * ship.Value;
                                        break;
                                    case "reload":
                                        additionreloadOfCurrentCannons = shipinfo.reloadOfCurrentCannons * ship.Value;
                                        additionreloadOfCurrentSupportCannons = shipinfo.reloadOfCurrentSupportCannons * ship.Value;
                                        break;
                                    default:
                                        break;
                                }

                            }

                        }
                    }
                }

            }
          

            nameOfShip.text = shipinfo.nameOfShip;
			numberOfMainGuns.text = shipinfo.countOfCannons.ToString();           
			numberOfSupportGuns.text = shipinfo.numberOfSupportGuns.ToString ();
            // Math.Round without a digit count rounds to a whole number using banker's rounding,
            // so 1100.5 shows as 1100 and 1101.5 as 1102.
            hullStrength.text = System.Math.Round(shipinfo.hullStrenght + additionHullStrength).ToString();
			dmg.text = System.Math.Round(shipinfo.dmgSummary + additionDmg).ToString();
			// Speed and turning are shown with one decimal, and cannon distance and reload further
			// down with two.
			speed.text = System.Math.Round(shipinfo.maxSpeed + additionmaxSpeed,1).ToString();
			handWheel.text = System.Math.Round(shipinfo.handWheel + additionhandWheel,1).ToString();
            mainCannonDistance.text = System.Math.Round(shipinfo.distanceOfCurrentCannons + additionrangeOfCurrentCannons,2).ToString();
            mainCannonReload.text = System.Math.Round(shipinfo.reloadOfCurrentCannons + additionreloadOfCurrentCannons,2).ToString();
            supportCannonDistance.text = System.Math.Round(shipinfo.distanceOfCurrentSupportCannons + additionrangeOfCurrentSupportCannons,2).ToString();
            supportCannonReload.text = System.Math.Round(shipinfo.reloadOfCurrentSupportCannons + additionreloadOfCurrentSupportCannons,2).ToString();



        }

        /// <summary>
        /// The path argument is ignored; any player data change refreshes the ship currently
        /// selected in the backend.
        /// </summary>
        void UpdateTest(string path)
        {
            UpDateShipYardStatsFunc(App.Backend.CurrentShip);
        }
           
        protected override void OnShow()
        {
            UpDateShipYardStatsFunc(App.Backend.CurrentShip);
        }    

        void UpgradeButtonFunc()
        {
            App.UI.ShowWorkshop();
        }

        /// <summary>
        /// Lets other code broadcast a ship ID to every subscriber of OnShipYardStatsUpdate without
        /// holding a reference to this panel.
        /// </summary>
        public static void OnShipYardStatsUpdateTrigger(int id)
        {
            if (OnShipYardStatsUpdate != null)
            {
                OnShipYardStatsUpdate(id);
            }
        }

        protected override void OnSpawn()
        {
            App.UIManager.Bind(upgradeButton, UIEnums.UIShipStats_upgradeButton, UpgradeButtonFunc);
            // This handler is removed in OnDespawn, like the player data handler below.
            UIShipYardStats.ShipYardStatsUpdate += UpDateShipYardStatsFunc;
            App.Backend.PlayerData.OnUpdate += OnPlayerDataUpdate;
        }

        protected override void OnDespawn()
        {
            App.Backend.PlayerData.OnUpdate -= OnPlayerDataUpdate;
            UIShipYardStats.ShipYardStatsUpdate -= UpDateShipYardStatsFunc;
        }
        /// <summary>
        /// Forwarded through UpdateTest so player data changes and manual refreshes follow the same
        /// path.
        /// </summary>
        void OnPlayerDataUpdate(string path)
        {
            UpdateTest(path);
        }
    }
}
