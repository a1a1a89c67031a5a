/*
 * Workshop panel where the player picks one of four cannon or falconet variants, upgrades its
 * stats or buys a premium variant. Init must run first, then Setup, which selects the toggle for
 * the installed part. Every state change goes through SetState and Refresh. Refresh hides
 * everything and asks the backend to install the selected variant. Its callback reloads the data
 * and shows the upgrade panel if the install succeeded, or the buy panel if it failed. Upgrade
 * clicks only check money and raise CannonUpgradeEvent. Buy clicks call BuyPremiumPart and refresh
 * on success.
 */
using System;
using Common.Models.Price;
using Common.Models.Results;
using UnityEngine;
using UnityEngine.UI;
using Warship.Models.Data.Ship;
using Warship.Models.State.ShipState;

namespace DrataVia
{
    /// <summary>
    /// MountState is cast to MainState for cannon variants and to SupportState for falconet
    /// variants, so it has to belong to the group being shown.
    /// </summary>
    public class UICannonsUpgradeData
    {
        public MainData MainData;
        public SupportData SupportData;
        public MountState MountState;
    }

    /// <summary>
    /// Payload of CannonUpgradeEvent. cannonsOrFalconets is true for either falconet. cannonsState
    /// is 1 only for the premium cannon, and falconState is 1 only for the premium falconet;
    /// otherwise both are 0.
    /// </summary>
    public class CompassData
    {
        public double chance;
        public string mode;
        public string cost;
        public bool cannonsOrFalconets;
        public int cannonsState;
        public int falconState;
    }

    public class UICannonsUpgrade : BaseObj
    {
        public event EventHandler<CompassData> CannonUpgradeEvent;

        /// <summary>
        /// The int value of each member is handed to Bind in Init and cast back in OnCannonChange,
        /// so the member order carries meaning.
        /// </summary>
        public enum cannonType
        {
            normalCannon,
            premiumCannon,
            normalFalconet,
            premiumFalconet,
        }

        #region NumbersThatShouldBeToggles

        [Header("Middle Lines")]
        [SerializeField] private ToggleGroup falconetsToggleGroup;
        [SerializeField] private ToggleGroup cannonsToggleGroup;

        [Header("Buttons of Middle Lines")]
        [SerializeField] private Toggle normalCannonToggle;
        [SerializeField] private Toggle premiumCannonToggle;
        [SerializeField] private Toggle normalFalconetToggle;
        [SerializeField] private Toggle premiumFalconetToggle;

        [Header("Selected Ticks")]
        [SerializeField] private Image normalCannonInstalled;
        [SerializeField] private Image premiumCannonInstalled;
        [SerializeField] private Image normalFalconetInstalled;
        [SerializeField] private Image premiumFalconetInstalled;

        #endregion

        [Header("Sub-Panels")]
        [SerializeField] private UIUpgradeCannonPanel upgradeCannonPanel;
        [SerializeField] private UIBuyPremiumCannonPanel buyPremiumCannonPanel;

        private UIShipInfo shipInfo;
        private UICannonsUpgradeData cannonsData;
        /// <summary>
        /// Stays at its previous value if SetupInit finds no matching Installed string.
        /// </summary>
        private cannonType state = cannonType.normalCannon;
        /// <summary>
        /// True only while SetupInit runs. The condition passed to Bind is then false, so the
        /// toggles SetupInit switches on need not call OnCannonChange as well; SetupInit calls
        /// SetState itself.
        /// </summary>
        private bool inInit;

        /// <summary>
        /// Call once before Setup. A second call would subscribe both sub-panel handlers again.
        /// </summary>
        public void Init()
        {
            #region ButtonsBinding

            // The last two arguments are this variant's int value and a condition that is false
            // while inInit is set.
            App.UIManager.Bind(normalCannonToggle, UIEnums.UIWorkshop_CannonChange, OnCannonChange, (int) cannonType.normalCannon, () => !inInit);
            App.UIManager.Bind(premiumCannonToggle, UIEnums.UIWorkshop_CannonChange, OnCannonChange, (int) cannonType.premiumCannon, () => !inInit);
            App.UIManager.Bind(normalFalconetToggle, UIEnums.UIWorkshop_CannonChange, OnCannonChange, (int) cannonType.normalFalconet, () => !inInit);
            App.UIManager.Bind(premiumFalconetToggle, UIEnums.UIWorkshop_CannonChange, OnCannonChange, (int) cannonType.premiumFalconet, () => !inInit);
            upgradeCannonPanel.Init();
            buyPremiumCannonPanel.Init();

            upgradeCannonPanel.UpgradeButtonClick += OnUpgradeCannonStatButtonClick;
            buyPremiumCannonPanel.BuyPremiumCannonClick += OnBuyPremiumCannonClick;

            #endregion
        }

        /// <summary>
        /// Buys the premium variant of the current state. Only premiumCannon and premiumFalconet
        /// have a price read here.
        /// </summary>
        private void OnBuyPremiumCannonClick(object sender, EventArgs e)
        {
            CannonTypeStrings cannonTypeStrings = CannonTypeToStrings(state);
            // Used only for analytics and logs, for example "buy/" + nameOfShip + "/ft42" for the
            // premium cannon.
            var path = "buy/" + shipInfo.nameOfShip + "/" + cannonTypeStrings.Caliber;
            MoneyPrice premiumPrice = null;

            if (state == cannonType.premiumCannon)
            {
                // "as" yields null if the price is not a MoneyPrice, which also ends in the throw
                // below.
                premiumPrice = cannonsData.MainData.Ft42.Price as MoneyPrice;
            }
            else if (state == cannonType.premiumFalconet)
            {
                premiumPrice = cannonsData.SupportData.Ft14.Price as MoneyPrice;
            }
            else
            {
                // For a normal variant premiumPrice stays null, so the check below throws after
                // this log.
                Debug.LogError(name + " OnBuyPremiumCannonClick: wrong state! State = " + state);
            }

            if (premiumPrice == null)
            {
                throw new NullReferenceException($@"Price of {cannonTypeStrings} of ship {shipInfo.nameOfShip} is null!");
            }

            // If the player cannot pay, a dialog offers a link to the bank for this price's Kind,
            // and no purchase request is sent.
            if (!premiumPrice.Check(App.Backend.PlayerData))
            {
                App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"), Boot.Localization.Get("popup_nomoney_ref"), () =>
                {
                    App.UI.ShowBank(premiumPrice.Kind);
                });

                return;
            }

            // Position and caliber come from CannonTypeToStrings; for premiumFalconet the call
            // sends "support" and "ft14".
            App.Backend.Actions.Ships.Part.BuyPremiumPart(
                player: App.Backend.PlayerData,
                shipId: shipInfo.shipID,
                partName: cannonTypeStrings.Position,
                premiumPartName: cannonTypeStrings.Caliber,
                callback: buyResult =>
                {
                    if (buyResult.Success)
                    {
                        Debug.Log($@"{name} buy {cannonTypeStrings} prem cannon: path == {path}, price.kind == {premiumPrice.Kind}, price.value = {premiumPrice.Value}, this.name == {name}");
                        AnalyticsData.ChangeMoney(path, "buy", premiumPrice, name);
                        // Refresh sends the install request for the current state again, so the
                        // panel can switch from the buy view to the upgrade view.
                        Refresh();
                    }
                    else
                    {
                        // A failed purchase is only logged; the panel keeps showing the buy view.
                        Debug.LogWarning($@"{name} FAILED to buy {cannonTypeStrings} reason = {buyResult.Message}: path == {path}, price.kind == {premiumPrice.Kind}, price.value = {premiumPrice.Value}, this.name == {name}");
                    }
                });
        }

        /// <summary>
        /// Does not perform the upgrade. It works out the chance and cost of the next level of the
        /// clicked stat, checks the player's money, and leaves the upgrade to CannonUpgradeEvent
        /// listeners.
        /// </summary>
        private void OnUpgradeCannonStatButtonClick(object sender, UIUpgradeCannonPanel.CannonUpgradeType upgradeType)
        {
            CannonData cannonData = null;
            CannonState cannonState = null;
            bool haveFalconAtAll;
            int cannonsState;
            int falconetState;
            // Picks the data, the per-variant level state and the CompassData flags for the
            // selected variant. Cannon cases read MountState as MainState; falconet cases read it
            // as SupportState.
            switch (state) // Get data of current cannon/falconet
            {
                case cannonType.normalCannon:
                    cannonData = cannonsData.MainData.Ft36;
                    cannonState = (cannonsData.MountState as MainState).Ft36;
                    haveFalconAtAll = false;
                    cannonsState = 0;
                    falconetState = 0;
                    break;
                case cannonType.premiumCannon:
                    cannonData = cannonsData.MainData.Ft42;
                    cannonState = (cannonsData.MountState as MainState).Ft42;
                    haveFalconAtAll = false;
                    cannonsState = 1;
                    falconetState = 0;
                    break;
                case cannonType.normalFalconet:
                    cannonData = cannonsData.SupportData.Ft8;
                    cannonState = (cannonsData.MountState as SupportState).Ft8;
                    haveFalconAtAll = true;
                    cannonsState = 0;
                    falconetState = 0;
                    break;
                case cannonType.premiumFalconet:
                    cannonData = cannonsData.SupportData.Ft14;
                    cannonState = (cannonsData.MountState as SupportState).Ft14;
                    haveFalconAtAll = true;
                    cannonsState = 0;
                    falconetState = 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            double chance = 0;
            MoneyPrice upgradeCost = null;
            string mode = null;
            int levelIdxToCheck;
            switch (upgradeType) // Assigning chance, cost and mode
            {
                case UIUpgradeCannonPanel.CannonUpgradeType.Damage:
                    // Targets the next level, clamped to the last one. With Count 5 and Level 2
                    // the index is 3. With Level 4 it stays 4, so at max level the last level's
                    // chance and price are reported again.
                    levelIdxToCheck = cannonState.Damage.Level >= cannonData.Damage.Count - 1
                        ? cannonData.Damage.Count - 1
                        : cannonState.Damage.Level + 1;
                    chance = cannonData.Damage[levelIdxToCheck].Chance;
                    // The price must be a MoneyPrice, or the explicit cast throws.
                    upgradeCost = (MoneyPrice) cannonData.Damage[levelIdxToCheck].Price;
                    mode = "DmgCannon";
                    break;
                case UIUpgradeCannonPanel.CannonUpgradeType.Range:
                    levelIdxToCheck = cannonState.Range.Level >= cannonData.Range.Count - 1
                        ? cannonData.Range.Count - 1
                        : cannonState.Range.Level + 1;
                    chance = cannonData.Range[levelIdxToCheck].Chance;
                    upgradeCost = (MoneyPrice) cannonData.Range[levelIdxToCheck].Price;
                    mode = "RangeCannon";
                    break;
                case UIUpgradeCannonPanel.CannonUpgradeType.Reload:
                    levelIdxToCheck = cannonState.Reload.Level >= cannonData.Reload.Count - 1
                        ? cannonData.Reload.Count - 1
                        : cannonState.Reload.Level + 1;
                    chance = cannonData.Reload[levelIdxToCheck].Chance;
                    upgradeCost = (MoneyPrice) cannonData.Reload[levelIdxToCheck].Price;
                    mode = "ReloadCannon";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(upgradeType), upgradeType, null);
            }

            // Uses the same no-money dialog as the purchase path, and no event is raised.
            if (!upgradeCost.Check(App.Backend.PlayerData)) // Not have enough money
            {
                App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"), Boot.Localization.Get("popup_nomoney_ref"), () =>
                {
                    App.UI.ShowBank(upgradeCost.Kind);
                });
                return;
            }

            var eventData = new CompassData();
            eventData.mode = mode;
            // Cost travels as text, formatted with the default ToString of Value.
            eventData.cost = upgradeCost.Value.ToString();
            eventData.chance = chance;
            eventData.cannonsOrFalconets = haveFalconAtAll;
            eventData.cannonsState = cannonsState;
            eventData.falconState = falconetState;
            CannonUpgradeEvent?.Invoke(this, eventData);
        }

        /// <summary>
        /// Must follow Init. SetupInit immediately triggers Refresh and with it an install request.
        /// </summary>
        public void Setup(UIShipInfo info, UICannonsUpgradeData data)
        {
            this.shipInfo = info;
            this.cannonsData = data;
            SetupInit();
        }

        /// <summary>
        /// Clears both groups first, so only the installed variant's toggle ends up on. If
        /// Installed matches none of the four strings, all toggles stay off and no Refresh runs.
        /// </summary>
        private void SetupInit()
        {
            inInit = true;
            cannonsToggleGroup.SetAllTogglesOff();
            falconetsToggleGroup.SetAllTogglesOff();
            switch (cannonsData.MountState.Installed)
            {
                case "ft36":
                    // SetState, and with it Refresh, runs before the toggle turns on, while inInit
                    // is still true.
                    SetState(cannonType.normalCannon);
                    normalCannonToggle.isOn = true;
                    break;
                case "ft42":
                    SetState(cannonType.premiumCannon);
                    premiumCannonToggle.isOn = true;
                    break;
                case "ft8":
                    SetState(cannonType.normalFalconet);
                    normalFalconetToggle.isOn = true;
                    break;
                case "ft14":
                    SetState(cannonType.premiumFalconet);
                    premiumFalconetToggle.isOn = true;
                    break;
            }

            inInit = false;
        }

        /// <summary>
        /// Public entry used by toggles and setup. Any change of state issues a backend install
        /// through Refresh.
        /// </summary>
        public void SetState(cannonType newState)
        {
            state = newState;
            Refresh();
        }

        /// <summary>
        /// Everything stays hidden until the install callback arrives, because the panels and ticks
        /// are only shown inside it.
        /// </summary>
        public void Refresh()
        {
            cannonsToggleGroup.gameObject.SetActive(false);
            falconetsToggleGroup.gameObject.SetActive(false);

            upgradeCannonPanel.gameObject.SetActive(false);
            buyPremiumCannonPanel.gameObject.SetActive(false);

            normalCannonInstalled.gameObject.SetActive(false);
            premiumCannonInstalled.gameObject.SetActive(false);
            normalFalconetInstalled.gameObject.SetActive(false);
            premiumFalconetInstalled.gameObject.SetActive(false);

            TryInstallCannon(state, installResult =>
            {
                // Replaces the data given to Setup with the workshop's current data, so the
                // installed ticks reflect the state after the install attempt.
                cannonsData = App.UI.Workshop.GetCurrentCannonData;

                // Exactly one sub-panel is shown: upgrade on a successful install, buy otherwise.
                upgradeCannonPanel.gameObject.SetActive(installResult.Success);
                buyPremiumCannonPanel.gameObject.SetActive(!installResult.Success);

                switch (state)
                {
                    case cannonType.normalCannon:
                        upgradeCannonPanel.Setup(cannonsData.MainData.Ft36);
                        upgradeCannonPanel.Refresh(((MainState) cannonsData.MountState).Ft36);

                        // Normal variants set up the buy panel but do not refresh it; only the
                        // premium cases call its Refresh.
                        buyPremiumCannonPanel.Setup(cannonsData.MainData.Ft36);

                        cannonsToggleGroup.gameObject.SetActive(true);

                        // Only the ticks of the shown group are updated; the other group's ticks
                        // stay hidden from the reset above.
                        normalCannonInstalled.gameObject.SetActive(cannonsData.MountState.Installed == "ft36");
                        premiumCannonInstalled.gameObject.SetActive(cannonsData.MountState.Installed == "ft42");

                        break;
                    case cannonType.premiumCannon:
                        upgradeCannonPanel.Setup(cannonsData.MainData.Ft42);
                        upgradeCannonPanel.Refresh(((MainState) cannonsData.MountState).Ft42);

                        buyPremiumCannonPanel.Setup(cannonsData.MainData.Ft42);
                        buyPremiumCannonPanel.Refresh();

                        cannonsToggleGroup.gameObject.SetActive(true);

                        normalCannonInstalled.gameObject.SetActive(cannonsData.MountState.Installed == "ft36");
                        premiumCannonInstalled.gameObject.SetActive(cannonsData.MountState.Installed == "ft42");

                        break;
                    case cannonType.normalFalconet:
                        upgradeCannonPanel.Setup(cannonsData.SupportData.Ft8);
                        upgradeCannonPanel.Refresh(((SupportState) cannonsData.MountState).Ft8);

                        buyPremiumCannonPanel.Setup(cannonsData.SupportData.Ft8);

                        falconetsToggleGroup.gameObject.SetActive(true);

                        normalFalconetInstalled.gameObject.SetActive(cannonsData.MountState.Installed == "ft8");
                        premiumFalconetInstalled.gameObject.SetActive(cannonsData.MountState.Installed == "ft14");

                        break;
                    case cannonType.premiumFalconet:
                        upgradeCannonPanel.Setup(cannonsData.SupportData.Ft14);
                        upgradeCannonPanel.Refresh(((SupportState) cannonsData.MountState).Ft14);

                        buyPremiumCannonPanel.Setup(cannonsData.SupportData.Ft14);
                        buyPremiumCannonPanel.Refresh();

                        falconetsToggleGroup.gameObject.SetActive(true);

                        normalFalconetInstalled.gameObject.SetActive(cannonsData.MountState.Installed == "ft8");
                        premiumFalconetInstalled.gameObject.SetActive(cannonsData.MountState.Installed == "ft14");


                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        }

        /// <summary>
        /// Passes the caller's callback straight to InstallPart, using the variant's position as
        /// the part name and its caliber as the part to activate.
        /// </summary>
        private void TryInstallCannon(cannonType cannonType, Action<ITransactionResult> installResult)
        {
            CannonTypeStrings typeStrings = CannonTypeToStrings(cannonType);

            App.Backend.Actions.Ships.Part.InstallPart(
                player: App.Backend.PlayerData,
                shipId: shipInfo.shipID,
                partName: typeStrings.Position,
                activatingPartName: typeStrings.Caliber,
                callback: installResult);
        }

        /// <summary>
        /// The caliber strings match the values that SetupInit and Refresh compare against
        /// MountState.Installed.
        /// </summary>
        private CannonTypeStrings CannonTypeToStrings(cannonType type)
        {
            switch (type)
            {
                case cannonType.normalCannon:
                    return new CannonTypeStrings("main", "ft36");
                case cannonType.premiumCannon:
                    return new CannonTypeStrings("main", "ft42");
                case cannonType.normalFalconet:
                    return new CannonTypeStrings("support", "ft8");
                case cannonType.premiumFalconet:
                    return new CannonTypeStrings("support", "ft14");
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// ToString joins position and caliber, for example "main ft42", for log and exception
        /// messages.
        /// </summary>
        private class CannonTypeStrings
        {
            public string Position;
            public string Caliber;

            public CannonTypeStrings(string position, string caliber)
            {
                Position = position;
                Caliber = caliber;
            }

            public override string ToString()
            {
                return Position + " " + Caliber;
            }
        }

        private void OnCannonChange(cannonType cannonType) => SetState(cannonType);

        /// <summary>
        /// obj.val is the int given to Bind in Init, cast back to the variant.
        /// </summary>
        private void OnCannonChange(ComplexKey<UIEnums, int> obj) => SetState((cannonType) obj.val);
    }
}
