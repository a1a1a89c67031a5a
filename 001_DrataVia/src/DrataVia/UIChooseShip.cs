using System;
using UnityEngine;

namespace DrataVia
{
    /// <summary>
    /// The in-battle ship picker: one UIChooseShipItem per ship the server offers. The ship chosen when the time is
    /// up goes to the server (ActionController.ChosenShip), and the picker locks until the next offer.
    /// </summary>
    public class UIChooseShip : BaseUI
    {
        public static int currentShip;
        public static bool lockInterface;
        public static event Action CheckActiveHarborItem;

        public float timeLeft;
        /// <summary>
        /// How many more ships the player may still sail in this battle (the server's estimate).
        /// </summary>
        public int availableShipsCount;

        public static void CheckHarborItem()
        {
            CheckActiveHarborItem?.Invoke();
        }

        public void Init(byte[] shipIds, byte estimated, byte timeLeft)
        {
            this.timeLeft = timeLeft;
            availableShipsCount = estimated;
            lockInterface = false;
            if (shipIds.Length > 0 && Array.IndexOf(shipIds, (byte)currentShip) < 0)
                currentShip = shipIds[0];

            var items = GetComponentsInChildren<UIChooseShipItem>(true);
            for (var i = 0; i < items.Length; i++)
            {
                items[i].gameObject.SetActive(i < shipIds.Length);
                if (i < shipIds.Length)
                    items[i].Init(shipIds[i]);
            }
        }

        /// <summary>
        /// The time runs only while the picker is shown; Match takes off the time it waited for the map.
        /// </summary>
        private void Update()
        {
            if (lockInterface || !Showed)
                return;

            timeLeft -= Time.deltaTime;
            if (timeLeft > 0)
                return;

            lockInterface = true;
            App.Match.Battle.Actions.ChosenShip((byte)App.PlayersHolder.SelfPlayer.Id, (byte)currentShip);
        }
    }
}
