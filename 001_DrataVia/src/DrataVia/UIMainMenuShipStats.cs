/*
 * Fills the main-menu stats card for one ship id. Init stores the id, creates a UIShipInfo, takes
 * the localization and calls Refresh, so Refresh must not run before Init because shipInfo is null
 * until then. Refresh reloads base stats and, when App.Backend.HasShip is true, turns the skin's
 * "ship" effects into bonuses. It shows either the available header (upgrade total, favorite
 * buttons) or the unavailable one, and picks a build footer from shipyard levels when
 * playerOwnThisShip is false. The favorite buttons flip IsFavored and raise FavoriteChanged with
 * the ship id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Warship.Models.Data;
using Warship.Models.Data.Effects;

namespace DrataVia
{
    /// <summary>
    /// UI Компонент в главном меню, 
    /// показывает характеристики корабля
    /// </summary>
    public class UIMainMenuShipStats : BaseObj
    {
        [Header("Unavailable header")]
        [SerializeField] private RectTransform headerUnavailable;
        [SerializeField] private Text unavailableShipName;
        [SerializeField] private Image unavailableShipClassIcon;
        
        [Header("Available header")]
        [SerializeField] private RectTransform headerAvailable;
        [SerializeField] private Button favoriteButton;
        [SerializeField] private Button unFavoriteButton;
        [SerializeField] private Text nameOfShip; // name of ship
        [SerializeField] private Text upgradeLevelsTotalText;
        [SerializeField] private Image shipClassIcon;
        
        [Header("Text Lines")]
        [SerializeField] private Text mainCannonDistance;
        [SerializeField] private Text hullStrength;
        [SerializeField] private Text dmg;
        [SerializeField] private Text speed;
        
        [Header("Footers")]
        [SerializeField] private RectTransform canBuildFooter;
        [SerializeField] private RectTransform cannotBuildFooter;
        [SerializeField] private Text requiredShipyardLevelText;

        /// <summary>
        /// Set in Init from Boot.Localization and read only for the cannot-build footer text.
        /// </summary>
        private Localization loc = null;

        public event Action<int> FavoriteChanged;
        
        /// <summary>
        /// Both buttons bind under the same UI id; only one of them is visible at a time, swapped
        /// by FavoriteShip and Refresh.
        /// </summary>
        private void Start()
        {
            App.UIManager.Bind(favoriteButton, UIEnums.UIMainMenu_ShipStats_Favorite, _ =>
            {
                FavoriteShip(true);
            });
            
            App.UIManager.Bind(unFavoriteButton, UIEnums.UIMainMenu_ShipStats_Favorite, _ =>
            {
                FavoriteShip(false);
            }, 1);
        }

        /// <summary>
        /// Does nothing before Init because shipInfo is still null; listeners receive the ship id,
        /// not the new flag.
        /// </summary>
        private void FavoriteShip(bool value)
        {
            if (shipInfo != null)
            {
                Debug.Log($"Favoriting ship {shipInfo.shipID} == {value}");
                shipInfo.IsFavored = value;
                favoriteButton.gameObject.SetActive(!value);
                unFavoriteButton.gameObject.SetActive(value);
                FavoriteChanged?.Invoke(shipId);
            }
        }

        /// <summary>
        /// Stays -1 until Init.
        /// </summary>
        private int shipId = -1;
        private UIShipInfo shipInfo;
        
        /// <summary>
        /// A new UIShipInfo is created on each call, so nothing from a previously shown ship
        /// carries over.
        /// </summary>
        public void Init(int shipId)
        {
            this.shipId = shipId;
            shipInfo = new UIShipInfo();
            loc = Boot.Localization;

            Refresh();
        }

        public void Refresh()
        {
            // Base stats have to be loaded first, since every bonus below is computed from them.
            shipInfo.SetShipForUI(shipId);

            // Диспетчировка бонусов
            double hullBonus = 0;
            // Bonuses are added to base values, not used as multipliers: dmgSummary 120 with a
            // skin damage value of 0.1 gives dmgBonus 12, and the card shows 132.
            double dmgBonus = 0;
            double speedBonus = 0;
            double distanceBonus = 0;

            if (App.Backend.HasShip(shipId))
            {
            // The skin comes from the player's entry for this ship id; if the skin effect is not
            // an AndEffect, every bonus stays 0.
            if (App.Backend.EffectsData.Skins[App.Backend.PlayerData.Player.Ships[shipId].Skin].Effect is AndEffect skinEffect)
            {
                for (int i = 0; i < skinEffect.Effects.Count; i++)
                {
                    if (skinEffect.Effects[i].Type == "ship")
                    {
                        var shipEffect = skinEffect.Effects[i] as ShipEffect;
                        if (shipEffect.Value == 0)
                            continue;

                        // When two effects share a kind, the later one overwrites the bonus
                        // instead of adding to it; turntime and reload have no line on this card
                        // and change nothing.
                        switch (shipEffect.Kind)
                        {
                            case "damage":
                                dmgBonus = shipInfo.dmgSummary * shipEffect.Value;
                                break;
                            case "health":
                                hullBonus = shipInfo.hullStrenght * shipEffect.Value;
                                break;
                            case "maxspeed":
                                speedBonus = shipInfo.maxSpeed * shipEffect.Value;
                                break;
                            case "turntime":
                                break;
                            case "reload":
                                break;
                            
                            case "range":
                                distanceBonus = shipInfo.distanceOfCurrentCannons * shipEffect.Value;
                                break;
                            
                            default:
                                break;
                        }
                    }
                }
            }
            
            headerUnavailable.gameObject.SetActive(false);
            headerAvailable.gameObject.SetActive(true);
                

            var totalLevels = App.Backend.TotalUpgradeLevels(shipId);
                
            // A null or zero total shows the bare upper-cased name; a total of 3 appends "+3" in
            // lime.
            if (totalLevels == null || totalLevels == 0)
                nameOfShip.text = $"{shipInfo.nameOfShip.ToUpper()}";
            else 
                nameOfShip.text = $"{shipInfo.nameOfShip.ToUpper()} <color=lime>+{totalLevels}</color>";
                
            favoriteButton.gameObject.SetActive(!shipInfo.IsFavored);
            unFavoriteButton.gameObject.SetActive(shipInfo.IsFavored);
            // Through the null-conditional, a missing App.ViewData leaves the icon with no sprite.
            shipClassIcon.sprite = App.ViewData?.ShipType(App.Backend.Ships[shipId].Category).right;
            } else {
                headerUnavailable.gameObject.SetActive(true);
                headerAvailable.gameObject.SetActive(false);
                
                unavailableShipName.text = $"{shipInfo.nameOfShip.ToUpper()}";
                unavailableShipClassIcon.sprite = App.ViewData?.ShipType(App.Backend.Ships[shipId].Category).right;
            }
            
            // Both footers are hidden first, so at most one shows, and neither shows when either
            // level is null or playerOwnThisShip is true.
            canBuildFooter.gameObject.SetActive(false);
            cannotBuildFooter.gameObject.SetActive(false);
            
            if (!shipInfo.playerOwnThisShip)
            {
                var required = App.UI.NewUiShipYard.GetRequiredShipyardLevel(shipId);
                var current = App.UI.NewUiShipYard.GetCurrentShipyardLevel();

                if (required != null && current != null)
                {
                    // Required 5 against current 3 shows the cannot-build footer with "5" placed
                    // into the localized format.
                    if (current < required)
                    {
                        cannotBuildFooter.gameObject.SetActive(true);
                        requiredShipyardLevelText.text = string.Format(loc.Get("main_menu_stats_cannot_build"), required.ToString());
                    }
                    else
                    {
                        canBuildFooter.gameObject.SetActive(true);
                    }
                }
            }

            // Hull and damage round to whole numbers, speed to one decimal and range to two.
            hullStrength.text = Math.Round(shipInfo.hullStrenght + hullBonus).ToString();
            dmg.text = Math.Round(shipInfo.dmgSummary + dmgBonus).ToString();
            speed.text = Math.Round(shipInfo.maxSpeed + speedBonus, 1).ToString();
            mainCannonDistance.text = (Math.Round(shipInfo.distanceOfCurrentCannons + distanceBonus, 2).ToString());
        }
    }
}
