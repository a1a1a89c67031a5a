/*
 * Keeps a minimap of ship icons. Init restarts a coroutine that moves and rotates each icon to its
 * ship every 0.2 seconds, builds icons for living ships and subscribes to add, destroy and remove
 * events. Deinit stops the coroutine, despawns the icons and deactivates the object. Positions
 * come from the battle map's coordinates scaled by half the map image size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Warship.Runtime.IO;

namespace DrataVia
{
    public class UIMiniMap : BaseUI
    {
        [SerializeField] private Image mapImage;

        [SerializeField] private Transform _parentMiniship;

        private Coroutine _coroutine;
        private List<UIMiniShip> ships;

        /// <summary>
        /// Half the map image width and height, set in Init, used to scale map coordinates into
        /// icon positions.
        /// </summary>
        private float hWidth = 1f;
        private float hHeight = 1f;

        public Vector3 pos;
        public Vector3 scale;

        public void Deinit()
        {
            CloseCoroutine();
            App.PlayersHolder.ShipAdded -= Match_OnShipAdded;
            App.Match.ShipDestroyed -= Match_OnShipDestroyed;
            App.Match.ShipRemoved -= Match_OnShipRemoved;
            if (ships != null)
            {
                foreach (var item in ships)
                {
                    item.Despawn();
                }

                ships.Clear();
                ships = null;
            }

            gameObject.SetActive(false);
        }

        private void CloseCoroutine()
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
        }

        public Vector2 GetMinimapSize()
        {
            var bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(mapImage.rectTransform);
            // Extents are half sizes, so doubling them gives the full width and height in the
            // image's own space.
            return new Vector2(bounds.extents.x * 2f, bounds.extents.y * 2f);
        }

        public void AssignMapSprite(Sprite sprite)
        {
            if (mapImage != null)
            {
                mapImage.sprite = sprite;
            }
        }

        public void Init()
        {
            CloseCoroutine();
            // StartCoroutine runs UpdateShips up to its first yield right away. On a first Init
            // the list is still null at that point, so the loop waits a frame before using it.
            _coroutine = StartCoroutine(UpdateShips());
            if (ships != null)
            {
                ships = null;
            }
            ships = new List<UIMiniShip>();

            foreach (var ship in App.PlayersHolder.AllShips)
            {
                if (!ship.Dead)
                {
                    AddShip(ship);
                }
            }

            App.PlayersHolder.ShipAdded += Match_OnShipAdded;
            App.Match.ShipDestroyed += Match_OnShipDestroyed;
            App.Match.ShipRemoved += Match_OnShipRemoved;

            hWidth = mapImage.rectTransform.rect.width / 2f;
            hHeight = mapImage.rectTransform.rect.height / 2f;
        }

        private void Match_OnShipAdded(object sender, EventArgsGeneric<Ship> e)
        {
            // A ship already listed is skipped, so a repeated add event doesn't create a second
            // icon.
            if(HasShip(e.Object1 ))
                return;
            AddShip(e.Object1);
        }
        
        private void AddShip(Ship ship)
        {
            ships.Add(App.UI.SpawnMiniShip(_parentMiniship).Init(ship));
        }

        private void Match_OnShipDestroyed(Ship ship)
        {
            FindShip(ship).SetDead();
        }

        private void Match_OnShipRemoved(Ship ship)
        {
            var miniShip = FindShip(ship);
            if (miniShip != null)
            {
                // Removed ships are hidden, not despawned; the icon stays listed until Deinit.
                miniShip.SetShow(false);
            }
        }

        private UIMiniShip FindShip(Ship ship)
        {
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].Ship == ship)
                {
                    return ships[i];
                }
            }

            return null;
        }

        private bool HasShip(Ship ship)
        {
            return FindShip(ship) !=null;
        }
        
        private IEnumerator UpdateShips()
        {
            var tmp = new WaitForSeconds(0.2f);
            // The loop runs only while the object is active in the hierarchy, which Deinit's
            // SetActive(false) ends.
            while (gameObject.activeInHierarchy)
            {
                if (ships == null)
                {
                    yield return null;
                }

                for (int i = 0; i < ships.Count; i++)
                {
                    var ss = ships[i];
                    ss.Rect.anchoredPosition = GetMapImageCoords(ss.Ship.transform.position);
                    // Ship yaw turns clockwise seen from above while a UI Z rotation turns
                    // counterclockwise, so the angle is negated: a yaw of 90 gives -90.
                    ss.Rect.rotation = Quaternion.Euler(0f, 0f, -ss.Ship.transform.rotation.eulerAngles.y);
                }

                yield return tmp;
            }
        }

        private Vector2 GetMapImageCoords(Vector3 pos)
        {
            if (App.MapBattle != null)
            {
                // Example: map coordinates (1, -0.5) on a 400 by 300 image give (200, -75).
                // Without a battle map every icon sits at zero.
                var v = App.MapBattle.GetMapCoords(pos);
                v.x *= hWidth;
                v.y *= hHeight;
                return v;
            }

            return Vector2.zero;
        }
    }
}
