/*
 * Shows the player's owned ships as a list of harbor items and handles leaving the screen. On
 * first spawn it binds the back button and creates one item per owned ship index. Each time the
 * screen is shown it lines the existing items up with the player's current ships and then raises a
 * static event so listeners can refresh. The back action depends on which UI state opened the
 * harbor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace DrataVia
{
    public class UIHarbor : BaseUICloseable
    {
        public GameObject harborItem;
        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers does nothing.
        /// </summary>
        public static event Action CheckActiveHarborItem = delegate {  };
        public static void CheckHarborItem()
        {
            if (Equals(CheckActiveHarborItem, null) == false)
            {
                CheckActiveHarborItem();
            }
        }
        [SerializeField] private Button backButton;
        [SerializeField] private Transform boxItems;
        [SerializeField] private Tapper tapToShipYard;
        List<UIHarborItem> items = new List<UIHarborItem>();
        protected override void OnShow()
        {
            ShowShips();
            CheckHarborItem();
        }
        protected override void OnSpawn()
        {
            App.UIManager.Bind(backButton, UIEnums.UIHarbor_BackBtn, HandleBackButton);
            CreateShips();
        }
        /// <summary>
        /// In any UI state other than the two checked, pressing back does nothing.
        /// </summary>
        private static void HandleBackButton()
        {
            if (Equals(App.UI.State, UIRoot.UIState.Harbor))
            {
                App.UI.GoBack();
            }
            else if (Equals(App.UI.State, UIRoot.UIState.HarborShipViewFromShipYard))
            {
                App.UI.ShowNewShipYard();
                App.UI.ShipYardStats.SetLastViewedShip();
            }
        }

        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
        {
            // The flag marks the event as handled, so a back press is acted on at most once.
            if (e.flag == false)
            {
                e.flag = true;
                HandleBackButton();
            }
        }

        private void CreateShips()
        {
            var shipsCount = App.Backend.Ships.Count;
            // Goes through indices in ascending order, creating items only for owned ships, so the
            // items start in the same order that ShowShips expects.
            for (var i = 0; i < shipsCount; i++)
            {
                if (App.Backend.HasShip(i))
                {
                    CreateShip(i);
                }
            }
        }

        private void ShowShips()
        {
            // Matches sorted ship keys to items by position and re-initializes only an item whose
            // index differs. For keys {0,2,5} and items for 0 and 5, items[1] becomes 2 and a new
            // item is created for 5. Items past the key count are left unchanged.
            var ships = App.Backend.PlayerData.Player.Ships.Select(ship => ship.Key).OrderBy(key => key).ToArray();
            for (var i = 0; i < ships.Length; i++)
            {
                if (i < items.Count)
                {
                    if (items[i].ShipIndex != ships[i])
                    {
                        items[i].Init(ships[i]);
                    }
                }
                else
                {
                    CreateShip(ships[i]);
                }
            }
        }

        private void CreateShip(int index)
        {
            var shipItem = Instantiate(harborItem, boxItems).GetComponent<UIHarborItem>();
            shipItem.Init(index);
            items.Add(shipItem);
        }
    }
}
