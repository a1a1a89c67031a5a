/*
 * Shows one ship on the minimap. Init records the ship, picks a sprite by category and a colour
 * for an own, allied or enemy ship, and shows the icon. SetDead swaps in the dead sprite and
 * disables the icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIMiniShip : BaseUI
    {
        public Ship Ship { get; private set; }
        [SerializeField] private Image imageShip;
        [SerializeField] private Sprite deadPic;
        [SerializeField] private List<Sprite> shipTypes;
        [SerializeField] private Color myShip = Color.white;
        [SerializeField] private Color teamShip = Color.green;
        [SerializeField] private Color enemyShip = Color.red;

        public void SetDead()
        {
            imageShip.sprite = deadPic;
            Disable();
        }

        public UIMiniShip Init(Ship ship)
        {
            Ship = ship;
            imageShip.sprite = shipTypes[(int) Ship.Category];
            if (Ship.IsMine)
            {
                imageShip.color = myShip;
            }
            else
                imageShip.color = App.PlayersHolder.SelfPlayer.IsEnemy(Ship.Player) ? enemyShip : teamShip;
            SetShow(true);
            // Returns itself so spawning and Init can be chained when the icon is added to the
            // list.
            return this;
        }

        protected override void OnDespawn()
        {
            Ship = null;
        }
    }
}
