/*
 * Shows the three cannon upgrade tracks (damage, range and reload), each with a level bar, a
 * current/next value text and either an upgrade button or a max-level image. Setup stores the
 * static cannon data, and Refresh must come after it, because Refresh indexes that data with the
 * levels from the given cannon state. A click on any of the three buttons is reported through a
 * single event carrying which track was chosen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Warship.Models.Data.Ship;
using Warship.Models.State.ShipState;

namespace DrataVia
{
    public class UIUpgradeCannonPanel : BaseObj
    {
        public enum CannonUpgradeType
        {
            Damage,
            Range,
            Reload
        }

        [HeaderAttribute("Damage")]
        [SerializeField] private Image  damagePointsFill;
        [SerializeField] private Text   damageStatValueText;
        [SerializeField] private Button upgradeDamageButton;
        [SerializeField] private Image  damageOnMaxImage;

        [HeaderAttribute("Range")]
        [SerializeField] private Image  rangePointsFill;
        [SerializeField] private Text   rangeStatValueText;
        [SerializeField] private Button upgradeRangeButton;
        [SerializeField] private Image  rangeOnMaxImage;

        [HeaderAttribute("Reload")]
        [SerializeField] private Image  reloadPointsFill;
        [SerializeField] private Text   reloadStatValueText;
        [SerializeField] private Button upgradeReloadButton;
        [SerializeField] private Image  reloadOnMaxImage;

        private CannonData cannonData;

        public event EventHandler<CannonUpgradeType>           UpgradeButtonClick;
        
        public void Init()
        {
            // Each button is bound with its track's enum value as an int, which OnUpgradeState
            // casts back.
            App.UIManager.Bind(upgradeDamageButton, UIEnums.UIWorkshop_UpgradeState, OnUpgradeState, (int) CannonUpgradeType.Damage);
            App.UIManager.Bind(upgradeRangeButton, UIEnums.UIWorkshop_UpgradeState, OnUpgradeState, (int) CannonUpgradeType.Range);
            App.UIManager.Bind(upgradeReloadButton, UIEnums.UIWorkshop_UpgradeState, OnUpgradeState, (int) CannonUpgradeType.Reload);
        }

        public void Setup(CannonData data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data), "cannon's static data should not be null!");
            cannonData = data;
        }
        public void Refresh(CannonState state)
        {
            if (state == null)
                throw new ArgumentNullException(nameof(state), "cannon's state should not be null!");

            var currentDamageLvl = state.Damage.Level;
            var currentRangeLvl  = state.Range.Level;
            var currentReloadLvl = state.Reload.Level;
            // Limits are last indices, so a track with 5 levels tops out at level 4.
            int damageLvlLimit = cannonData.Damage.Count - 1;
            int rangeLvlLimit  = cannonData.Range.Count  - 1;
            int reloadLvlLimit = cannonData.Reload.Count - 1;

            var currentDamage = cannonData.Damage[currentDamageLvl].Value;
            var currentRange  = cannonData.Range[currentRangeLvl].Maximum;
            var currentReload = Math.Round(cannonData.Reload[currentReloadLvl].Value, 2);

            var maxLvlDamage = cannonData.Damage[damageLvlLimit].Value;
            var maxLvlRange  = cannonData.Range[rangeLvlLimit].Maximum;
            var maxLvlReload = cannonData.Reload[reloadLvlLimit].Value;

            var maximumDamageUpgExceeded  = currentDamageLvl >= damageLvlLimit;
            var maximumRangeUpgExceeded   = currentRangeLvl  >= rangeLvlLimit;
            var maximumReloadUpgExceeded  = currentReloadLvl >= reloadLvlLimit;

            // At the limit, the next index is clamped to the limit so the lookup stays in range;
            // the text then shows only the max value.
            var nextDamage = cannonData.Damage[maximumDamageUpgExceeded ? damageLvlLimit : currentDamageLvl + 1].Value;
            var nextRange  = cannonData.Range[maximumRangeUpgExceeded   ? rangeLvlLimit  : currentRangeLvl  + 1].Maximum;
            var nextReload = Math.Round(cannonData.Reload[maximumReloadUpgExceeded ? reloadLvlLimit : currentReloadLvl + 1].Value, 2);
            
            // Fill is level over limit, e.g. level 2 with limit 4 gives 0.5.
            damagePointsFill.fillAmount = (float) currentDamageLvl / (float) damageLvlLimit;
            rangePointsFill.fillAmount = (float) currentRangeLvl / (float) rangeLvlLimit;
            reloadPointsFill.fillAmount = (float) currentReloadLvl / (float) reloadLvlLimit;

            upgradeDamageButton.gameObject.SetActive(!maximumDamageUpgExceeded);
            damageOnMaxImage.gameObject.SetActive(maximumDamageUpgExceeded);
            // At max, only the top value is shown; otherwise it shows current, next and the gain.
            damageStatValueText.text = maximumDamageUpgExceeded ? $"<color=#FBC459FF>{maxLvlDamage}</color>" :
                $"{currentDamage}<color=#FBC459FF> / {nextDamage}</color> <color=#79F22FFF>(+{nextDamage - currentDamage})</color>";

            upgradeRangeButton.gameObject.SetActive(!maximumRangeUpgExceeded);
            rangeOnMaxImage.gameObject.SetActive(maximumRangeUpgExceeded);
            rangeStatValueText.text = maximumRangeUpgExceeded ? $"<color=#FBC459FF>{maxLvlRange}</color>" :
                $"{currentRange}<color=#FBC459FF> / {nextRange}</color> <color=#79F22FFF>(+{nextRange - currentRange})</color>";

            upgradeReloadButton.gameObject.SetActive(!maximumReloadUpgExceeded);
            reloadOnMaxImage.gameObject.SetActive(maximumReloadUpgExceeded);
            // Reload differences are rounded to two places and shown without a forced "+", so a
            // drop appears as a negative value.
            reloadStatValueText.text = maximumReloadUpgExceeded ? $"<color=#FBC459FF>{maxLvlReload}</color>" :
                $"{currentReload}<color=#FBC459FF> / {nextReload}</color> <color=#79F22FFF>({Math.Round(nextReload - currentReload, 2)})</color>";
        }

        /// <summary>
        /// Converts the bound int back to CannonUpgradeType for listeners.
        /// </summary>
        private void OnUpgradeState(ComplexKey<UIEnums, int> obj) => 
            UpgradeButtonClick?.Invoke(this, (CannonUpgradeType) obj.val);
    }
}
