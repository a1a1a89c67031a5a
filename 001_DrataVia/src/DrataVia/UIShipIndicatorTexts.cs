/*
 * Text-only ship marker that shows player name, ship name and distance above a ship, coloring the
 * name by team. Init binds the ship and enables the box a frame later. Update recolors, projects
 * and places the box every frame, and refreshes hover and distance text three times a second.
 * Deinit clears the ship to stop updates.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIShipIndicatorTexts : BaseUI
    {
        [SerializeField] private GameObject box = null;
        [SerializeField] private Text textName = null;
        [SerializeField] private Text textShip = null;
        [SerializeField] private Text textDistance = null;
        private StringFast str = new StringFast(32);
        private Ship ship;
        private float nextInternalUpdate;
        private const float InternalUpdate = 1f/3f;
        private const int DepthAdjust = 1000;
        /// <summary>
        /// Name color for players on another team; _aliaseColor is used for the player's own team.
        /// </summary>
        [SerializeField] private Color _enemyColor;
        [SerializeField] private Color _aliaseColor;
    

        public UIShipIndicatorTexts Init(Ship _ship) {
            ship = _ship;
            textName.text = ship.PlayerName;
            textShip.text = ship.ShipName;

            nextInternalUpdate = Time.time + InternalUpdate;

            // Needs a self player to exist, since its Team is read here and in every Update.
            textName.color= _ship.Player.Team == App.PlayersHolder.SelfPlayer.Team ? _aliaseColor : _enemyColor;

            box.SetActive(false);
            Boot.WaitFrames(1, () => Enable());
        
            return this;
        }
        public UIShipIndicatorTexts Deinit() {
            Disable();
            ship = null;
            return null;
        }
        private void Update() {
            if (ship == null) return;

            // Recolored every frame, so a team change shows without calling Init again.
            textName.color= ship.Player.Team == App.PlayersHolder.SelfPlayer.Team ? _aliaseColor : _enemyColor;
        
            var split = App.ShipCamera.IsZoom ? ship.IndicatorHulls : ship.IndicatorSails;
            var position = Boot.UnityCamera.WorldToScreen(split.position);

            var success = position.z >= 0;
            box.SetActive(success);
            if (!success) return;

        
            transform.position = new Vector3(position.x, position.y, position.z / DepthAdjust);

            if (Time.time >= nextInternalUpdate) {
                nextInternalUpdate = Time.time + InternalUpdate;
                
                bool hitStatus = App.ShipCamera.HitShip == ship;
                
                // The ship name shows only while the camera's HitShip is this ship.
                textShip.gameObject.SetActive(hitStatus);

                var self = App.PlayersHolder.SelfShip;
                if (self == null) {
                    textDistance.text = string.Empty;
                } else {
                    Transform from = self.Dead ? Boot.UnityCamera.transform : self.transform;
                    float distance = (new Vector2(split.position.x, split.position.z) - new Vector2(from.position.x, from.position.z)).magnitude;
                    // Distance on the XZ plane from the player's own ship or, once it is dead,
                    // from the camera. For example, 2500 units prints as " 2.50 km".
                    textDistance.text = str.S(" ").A((distance/1000).ToString("F2")).A(" km").ToString();
                }
            }
        }
    }
}
