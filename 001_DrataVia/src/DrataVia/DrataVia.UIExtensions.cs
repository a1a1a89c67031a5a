/*
 * Static UI hub for ship selection, chest and daily-UI notifications, plus ship-state helpers.
 * Static events are raised through small wrapper methods, and subscribers elsewhere refresh their
 * views. The ship helpers read the player's ships, the shipyard conditions and the current ship
 * from App.Backend. ChangeCurrentShip and ChangeModelBackToCurrentID show a ship through
 * App.MapMenu. Extension methods instantiate UI prefabs in an active state, add a percentage bonus
 * to a price, and scroll a horizontal ScrollRect so that a chosen child comes into view.
 */
using System;
using Common.Models.Condition;
using Warship.Models.Data.Market;
using Object = UnityEngine.Object;
using Common.Models.Results;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public static class UIExtensions
    {
        /// <summary>
        /// Starts with an empty lambda so Invoke has a target even with no subscribers; Clean
        /// restores exactly that state, dropping every handler added since.
        /// </summary>
        public static event Action<int> SendIdOfShip = a => { };

        public static void Clean()
        {
            SendIdOfShip = a => { };
        }

        public static event Action UpDateDailyUIEvent = () => { };
        public static event Action UpDateStatsEvent = () => { };

        public static event Action ShowSilverChestForBuyEvent = () => { };
        public static event Action ShowGoldChestForBuyEvent = () => { };
        public static event Action ShowVipChestForBuyEvent = () => { };
        
        /// <summary>
        /// The chest wrappers call Invoke directly and rely on the empty initializer handler to
        /// keep the delegate non-null.
        /// </summary>
        public static void ShowSilverChestForBuyEventCall()
        {
            ShowSilverChestForBuyEvent.Invoke();
        }

        public static void ShowGoldChestForBuyEventCall()
        {
            ShowGoldChestForBuyEvent.Invoke();
        }

        public static void ShowVipChestForBuyEventCall()
        {
            ShowVipChestForBuyEvent.Invoke();
        }

        public static void SendUpDateDailyEvent()
        {
            UpDateDailyUIEvent?.Invoke();
        }

        public static void EventSendIDofCurrentShip(int id)
        {
            SendIdOfShip.Invoke(id);
        }

        /// <summary>
        /// The map view switches only after the backend confirms the change; on failure only an
        /// error is logged and the shown ship stays as it was.
        /// </summary>
        public static void ChangeCurrentShip(int id)
        {
            Backend.ChangeCurrentShipID(id, result =>
            {
                if (result.Success)
                {
                    App.MapMenu.ViewShip(id);
                }
                else
                {
                    Debug.LogError($"Cannot change ship to {id}");
                }
            });
        }

        /// <summary>
        /// При закрытии гаража никогда не должна меняться выбранная модель
        /// </summary>
        public static void ChangeModelBackToCurrentID()
        {
            App.MapMenu.ViewShip(App.Backend.PlayerData.Player.CurrentShip);
        }

        /// <summary>
        /// Получение текущего уровня корпуса в гараже
        /// </summary>
        public static int GetCurrentHullLvl(int shipID)
        {
            // Ownership is checked first because Ships is indexed by shipID, so an unowned ship
            // reports level 0 instead of being looked up.
            if (App.Backend.HasShip(shipID))
            {
                return App.Backend.PlayerData.Player.Ships[shipID].Hull.GetLevel(App.Backend.PlayerData);
            }

            return 0;
        }

        /// <summary>
        /// Доступен ли ship: условие покупки на верфи отсутствует или выполнено
        /// </summary>
        public static bool CheckUnlockedShip(int shipID)
        {
            Shop shop = App.Backend.Shipyard;
            // The shop key is built from the ID, e.g. 3 gives "ship_3_buy"; a ship whose buy entry
            // has no condition counts as unlocked.
            Condition conditions = shop["ship_" + shipID + "_buy"].Condition;

            return conditions == null || conditions.Check(App.Backend.PlayerData);
        }

        /// <summary>
        /// Получение текущего уровня паруса в гараже
        /// </summary>
        public static int GetCurrentSailLvl(int shipID)
        {
            if (App.Backend.HasShip(shipID))
            {
                return App.Backend.PlayerData.Player.Ships[shipID].Sail.GetLevel(App.Backend.PlayerData);
            }
            return 0;
        }

        public static GameObject InstanceForUI(this GameObject call, Transform callT)
        {
            // The clone is parented under callT and activated, so a prefab stored inactive still
            // appears.
            var back = Object.Instantiate(call, callT);

            if (!back.activeSelf) back.SetActive(true);

            return back;
        }

        public static int CalculateBonus(this int Price, int Bonus)
        {
            // Bonus is a percentage, e.g. Price 200 with Bonus 15 gives 230. Math.Round rounds
            // halves to even, so 10 with 25 gives 12.5, which becomes 12.
            return (int) Math.Round(Price * (1f + (Bonus * 0.01f)));
        }

        public static void HorizontalSnapToElement(this ScrollRect scrollRect, RectTransform targetChild)
        {
            if (targetChild == null)
            {
                Debug.LogWarning("HorizontalScrollToElement: Target child is null!");
                return;
            }

            var contentPanel = scrollRect.content;
           
            // Half the child width is added later so the child is offset by its own centre, not by
            // its pivot edge.
            var childOffsetFromCenter = targetChild.rect.width / 2;
            var halfScrollViewWidth = Mathf.Abs(scrollRect.viewport.sizeDelta.x / 2);

            var snappedPosition = contentPanel.anchoredPosition;

            // The difference between the content and child positions, in the scroll rect's local
            // space, is the shift that brings the child to the content origin. Adding half the
            // child width and half the viewport width moves it toward the middle of the view.
            snappedPosition.x = scrollRect.transform.InverseTransformPoint(contentPanel.position).x
                - scrollRect.transform.InverseTransformPoint(targetChild.position).x
                + childOffsetFromCenter + halfScrollViewWidth;

            // This is the leftmost allowed content position, viewport width minus content width.
            // For example, content 1000 wide in a 400 viewport gives -600, so the content's right
            // edge never passes the viewport's right edge.
            var minDistance = (-contentPanel.rect.width) + scrollRect.viewport.rect.width;

            // limit snapping
            snappedPosition.x = Mathf.Max(snappedPosition.x, minDistance);
            contentPanel.anchoredPosition = snappedPosition;

            // If the new position still falls outside the 0 to 1 normalized range, inertia is
            // stopped and the position is clamped back inside.
            if (scrollRect.horizontalNormalizedPosition > 1 || scrollRect.horizontalNormalizedPosition < 0)
            {
                scrollRect.StopMovement();
                scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition);
            }
        }
    }
}
