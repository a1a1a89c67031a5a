/*
 * Draws one player's HUD slot: only the image for the player's ship category shows, tinted by
 * team, and SetDead blackens every image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Warship.PhotonPlugin.Common;

namespace DrataVia
{
    public class UIMatchShip : BaseUIBehaviour
    {
        public int PlayerId { get; private set; }
        [SerializeField] Color dead = Color.black;
        [SerializeField] List<Image> types;

        public void Init(int playerId, ShipCategory category, bool isEnemy)
        {
            PlayerId = playerId;
            for (var i = 0; i < types.Count; i++)
            {
                // Example: category value 2 shows only types[2].
                types[i].gameObject.SetActive(i == (int)category);
                types[i].color = isEnemy ? App.ViewData.enemyColor : App.ViewData.teamColor;
            }

            Enable();
        }

        public void SetDead()
        {
            foreach (var image in types)
            {
                image.color = dead;
            }
        }

        public void Deinit()
        {
            // -1 marks the slot as unbound.
            PlayerId = -1;
            Disable();
        }
    }
}
