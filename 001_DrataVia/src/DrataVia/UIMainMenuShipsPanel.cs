/*
 * Builds the main-menu row of ship items for the Favorites, Shop and Port tabs and passes on which
 * ship the player selects. Awake clears placeholder children and subscribes Refresh to tab
 * toggles. Refresh unhooks and destroys the current items, then spawns new ones from the shipyard
 * lobby list, filtered by ownership, spare parts or favorites. The Shop tab can move one random
 * ship from a fixed id set into a separate premium slot and layout. Each spawned item joins its
 * container's ToggleGroup, and toggling an item sets CurrentShipSelected and raises ShipSelected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Warship.Rest.Contracts.Responses.Shipyards;

namespace DrataVia
{
    using System;

    public class UIMainMenuShipsPanel : MonoBehaviour
    {
        /// <summary>
        /// Заглушки
        /// </summary>
        private float pos = 0.1f;
        private float step = 0.005f;

        [Header("Common Elements")]
        [SerializeField] private UIMainMenuTabPanel tabsPanel;
        [SerializeField] private UIMainMenuShipItem shipItemPrefab;
        [SerializeField] private RectTransform noFavoritesPanel;
        
        /// <summary>
        /// Init selects the starting tab through this method.
        /// </summary>
        public void ForceTab(MainMenuTabs.TabsIndex tab)
        {
            tabsPanel.ForceSetTab(tab, true);
        }

        public MainMenuTabs.TabsIndex CurrentTab
        {
            get { return tabsPanel.CurrentActiveTab; }
        }
        
        [Header("Premium Layout")]
        [SerializeField] private RectTransform premiumLayout;
        [SerializeField] private HorizontalLayoutGroup premShipsContainerGroup; 
        [SerializeField] private ScrollRect premScroll;
        [SerializeField] private UIMainMenuShipItem premiumShipSlot;

        [Header("Simple Layout")]
        [SerializeField] private RectTransform simpleLayout;
        [SerializeField] private HorizontalLayoutGroup shipsContainerGroup; 
        [SerializeField] private ScrollRect scroll;  

        public event Action<int> ShipSelected; 

        public int CurrentShipSelected
        {
            get;
            private set;
        }

        /// <summary>
        /// Clears children placed in the scene so that only spawned items remain, and hooks Refresh
        /// so that each tab toggle rebuilds the list.
        /// </summary>
        private void Awake()
        {
            foreach (Transform b in shipsContainerGroup.transform)
                Destroy(b.gameObject);   
            
            foreach (Transform b in premShipsContainerGroup.transform)
                Destroy(b.gameObject);  
            
            tabsPanel.TabToggledEvent += Refresh;
        }

        /// <summary>
        /// A tab outside the three cases throws only after the current list has already been
        /// cleared.
        /// </summary>
        public void Refresh(MainMenuTabs.TabsIndex tab)
        {
            Debug.Log($"Refreshing {tab}");
            ClearShipsList();
            noFavoritesPanel.gameObject.SetActive(false);
            
            switch (tab)
            {
                case MainMenuTabs.TabsIndex.Favorites:
                    SpawnFavorites();
                    break;
                
                case MainMenuTabs.TabsIndex.Shop:
                    SpawnUnowned();
                    break;
                
                case MainMenuTabs.TabsIndex.Port:
                    SpawnOwned();
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException(nameof(tab), tab, null);
            }  
        }

        public void Init(MainMenuTabs.TabsIndex tab)
        {
            Debug.Log($"{name} Init({tab})");
            ForceTab(tab);
        }

        /// <summary>
        /// Unity's Destroy runs at the end of the frame, so waiting one frame keeps the search from
        /// matching an old item with the same id. Only the simple container is searched; the first
        /// match is switched on and scrolled into view.
        /// </summary>
        public void ForceToggleItem(int shipId)
        {
            Boot.WaitFrames(1, () =>
            {
                foreach (Transform container in shipsContainerGroup.transform)
                {
                    var comp = container.GetComponent<UIMainMenuShipItem>();
                    if (comp != null && comp.shipId == shipId)
                    {
                        comp.ForceToggle(true);
                        scroll.HorizontalSnapToElement(container.GetComponent<RectTransform>());
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Waits two frames, switches on only the matching item, then moves the scroll one step per
        /// frame until the item is within 20 px of screen centre or the scroll is within pos of an
        /// end.
        /// </summary>
        private IEnumerator SelectShipRoutine(int shipId)
        {
            yield return null;
            yield return null;

            foreach (Transform container in shipsContainerGroup.transform)
            {
                var go = container.gameObject;
                UIMainMenuShipItem comp = go.GetComponent<UIMainMenuShipItem>();
                
                comp.ForceToggle(comp.shipId == shipId);
                    
                if (comp.shipId == shipId)
                    while (Mathf.Abs(comp.transform.position.x - Screen.width / 2f) > 20f)
                    {
                        yield return null;
                        if (comp.transform.position.x < Screen.width / 2f)
                        {
                            if (scroll.horizontalNormalizedPosition < pos)
                                break;
                            scroll.horizontalNormalizedPosition -= step;
                        }
                        else
                        {
                            if (scroll.horizontalNormalizedPosition > 1f - pos)
                                break;
                            scroll.horizontalNormalizedPosition += step;
                        }
                    }
            }
        }
        
        /// <summary>
        /// Only children that carry a UIMainMenuShipItem are unhooked and destroyed; any other
        /// children stay.
        /// </summary>
        private void ClearShipsList()
        {
            foreach (Transform shipItem in shipsContainerGroup.transform)
            {
                var un = shipItem.GetComponent<UIMainMenuShipItem>();
                if (un != null)
                {
                    un.ItemToggled -= ShipToggled;
                    Destroy(shipItem.gameObject);
                }
            }
            
            foreach (Transform shipItem in premShipsContainerGroup.transform)
            {
                var un = shipItem.GetComponent<UIMainMenuShipItem>();
                if (un != null)
                {
                    un.ItemToggled -= ShipToggled;
                    Destroy(shipItem.gameObject);
                }
            }
        }

        /// <summary>
        /// Ship ids that can fill the Shop premium slot; an id counts only while
        /// App.Backend.LackShip is true for it.
        /// </summary>
        private int[] forcedShipIds = new[] {21, 20, 31, 33, 32, 16, 34, 22, 19};

        /// <summary>
        /// Every spawned item's ItemToggled feeds this handler, and the value is the item's ship
        /// id.
        /// </summary>
        private void ShipToggled(int value)
        {
            
            CurrentShipSelected = value;
            ShipSelected?.Invoke(value);
        }
        
        private void SpawnOwned()
        {
            premiumLayout.gameObject.SetActive(false);
            simpleLayout.gameObject.SetActive(true);
            scroll.horizontalNormalizedPosition = 0f;

            // Switch-off stays allowed while items join the group and is turned off at the end, so
            // after that the player cannot switch off the item that is on.
            shipsContainerGroup.GetComponent<ToggleGroup>().allowSwitchOff = true;
            
            var lobby = App.UI.NewUiShipYard.GetLobbyList();
            // Keeps lobby entries whose id the player has, ordered by Position and then ShipId; a
            // null lobby list leaves the tab empty.
            var list = lobby?.Where(ship => ship.ShipId.HasValue && App.Backend.HasShip(ship.ShipId.Value))
                .OrderBy(ship => ship.Position)
                .ThenBy(ship => ship.ShipId)
                .Select(ship=>ship.ShipId)
                .ToArray();

            if (list == null)
                return;
            
            foreach (int? ship in list)
            {
                if (!ship.HasValue)
                    continue;
                UIMainMenuShipItem item = Instantiate(shipItemPrefab, shipsContainerGroup.transform);
                item.ItemToggle.group = shipsContainerGroup.GetComponent<ToggleGroup>();
                item.Init(ship.Value);
                item.ItemToggled += ShipToggled;

            }
            // The player's current ship is switched on one frame later, after allowSwitchOff has
            // already been set to false.
            ForceToggleItem(App.Backend.PlayerData.Player.CurrentShip);
            shipsContainerGroup.GetComponent<ToggleGroup>().allowSwitchOff = false;
        }

        private void SpawnUnowned()
        {
            var baseList = App.UI.NewUiShipYard.GetLobbyList();
            if (baseList == null)
                return;
            // Working on a copy keeps the Remove below from touching the list the shipyard
            // returned.
            var restShips = new List<LobbyShipResponse>(baseList);
            if (restShips == null)
                return;

            var forcedShips = restShips.Where(ship =>
                ship.ShipId.HasValue && forcedShipIds.Contains(ship.ShipId.Value) && App.Backend.LackShip(ship.ShipId.Value))
                .ToArray();

            HorizontalLayoutGroup layoutGroup;
            ScrollRect scrollRect;
            
            // If, say, ids 20 and 33 are both in the lobby and lacked, one is picked at random,
            // shown in premiumShipSlot, and removed from restShips so that it is not repeated in
            // the row.
            if (forcedShips.Any())
            {
                premiumLayout.gameObject.SetActive(true);
                simpleLayout.gameObject.SetActive(false);
                layoutGroup = premShipsContainerGroup;
                scrollRect = premScroll;
                layoutGroup.GetComponent<ToggleGroup>().allowSwitchOff = true;
                
                var ship = forcedShips.RandomElement();
                
                Debug.Log($"Randomship: selected random ship id {ship.ShipId} name {App.Backend.GetShipName(ship.ShipId.Value)}");
                restShips.Remove(ship);
                
                premiumShipSlot.Init(ship.ShipId.Value);
                
                // Removing the handler before adding it keeps the reused slot from gaining an
                // extra subscription on each Shop refresh.
                premiumShipSlot.ItemToggled -= ShipToggled;
                premiumShipSlot.ItemToggled += ShipToggled;
                premiumShipSlot.ItemToggle.group = layoutGroup.GetComponent<ToggleGroup>();
                Boot.WaitFrames(1, () =>
                {
                    premiumShipSlot.ForceToggle(true);
                
                });
            }
            else
            {
                premiumLayout.gameObject.SetActive(false);
                simpleLayout.gameObject.SetActive(true);
                layoutGroup = shipsContainerGroup;
                scrollRect = scroll;
                layoutGroup.GetComponent<ToggleGroup>().allowSwitchOff = true;
            }
            
            scrollRect.horizontalNormalizedPosition = 0f;

            
            // The row keeps lacked ships that also appear in sparePartsFromStatic, ordered by
            // Position and then ShipId, and goes into whichever container was chosen above.
            var unownedNofrshList = restShips?.Where(ship => ship.ShipId.HasValue && App.Backend.LackShip(ship.ShipId.Value))
                .Where(ship => App.UI.NewUiShipYard.sparePartsFromStatic.Any(parts => parts.ShipId == ship.ShipId))
                .OrderBy(ship => ship.Position)
                .ThenBy(ship => ship.ShipId)
                .Select(ship => ship.ShipId)
                .ToArray() ;
            
            
            if (unownedNofrshList == null)
                return;

            foreach (int ship in unownedNofrshList)
            {
                UIMainMenuShipItem item = Instantiate(shipItemPrefab, layoutGroup.transform);
                item.Init(ship);
                item.ItemToggled += ShipToggled;
                item.ItemToggle.group = layoutGroup.GetComponent<ToggleGroup>();
            }

            layoutGroup.GetComponent<ToggleGroup>().allowSwitchOff = false;
        }

        private void SpawnFavorites()
        {
            premiumLayout.gameObject.SetActive(false);
            simpleLayout.gameObject.SetActive(true);
            scroll.horizontalNormalizedPosition = 0f;
            
            shipsContainerGroup.GetComponent<ToggleGroup>().allowSwitchOff = true;
            
            var favList = App.Backend.FavoritedShipsList;
            
            var lobby = App.UI.NewUiShipYard.GetLobbyList();
            // Sorts by Position plus total upgrade levels, highest first, and a null sum counts as
            // 0. Position 4 with 3 upgrades (7) comes before position 6 with none (6); ties put
            // the higher id first.
            var list = lobby?.Where(ship => ship.ShipId.HasValue && favList.Contains(ship.ShipId.Value))
                .OrderByDescending(ship => (ship.Position + App.Backend.TotalUpgradeLevels(ship.ShipId.Value)) ?? 0)
                .ThenByDescending(ship => ship.ShipId)
                .Select(ship => ship.ShipId)
                .ToArray() ;

            // An empty or null result shows noFavoritesPanel in place of items.
            if (list == null || list.Length == 0)
            {
                noFavoritesPanel.gameObject.SetActive(true);
            }
            else
            {
                noFavoritesPanel.gameObject.SetActive(false);
            
                foreach (var id in list)
                {
                    UIMainMenuShipItem item = Instantiate(shipItemPrefab, shipsContainerGroup.transform);
                    item.ItemToggle.group = shipsContainerGroup.GetComponent<ToggleGroup>();
                    // The ids are int?, but the filter above kept only ids that have a value.
                    item.Init(id.Value);
                    item.ItemToggled += ShipToggled;
                }
            }
            shipsContainerGroup.GetComponent<ToggleGroup>().allowSwitchOff = false;
        }

        /// <summary>
        /// Does nothing on the Shop tab; otherwise it refreshes the star of each item in the simple
        /// container whose id matches.
        /// </summary>
        public void TryToggleStar(int shipId)
        {
            if (CurrentTab == MainMenuTabs.TabsIndex.Shop)
                return;
            
            foreach (Transform b in shipsContainerGroup.transform)
            {
                var un = b.GetComponent<UIMainMenuShipItem>();
                
                if (un != null && un.shipId == shipId)
                {
                    un.RefreshStar();
                }
            }
        }
    }
}
