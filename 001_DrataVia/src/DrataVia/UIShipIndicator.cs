/*
 * Screen-space marker that follows one ship, showing health bars, player and ship names, a type
 * icon and distance. Init binds a ship and enables the marker a frame later. Update projects the
 * ship's anchor every frame and refreshes hover details and distance three times a second. Deinit
 * clears the ship, so Update stops doing anything.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia {
    public class UIShipIndicator : BaseUI {
        [SerializeField] private GameObject box = null;
        [SerializeField] private Image imageSails = null;
        [SerializeField] private Image imageHulls = null;
        [SerializeField] private Text textName = null;
        [SerializeField] private Image iconType = null;
        [SerializeField] private Text textShip = null;
        [SerializeField] private Text textDistance = null;
        /// <summary>
        /// Reusable builder of capacity 32 for the distance text, rebuilt on each refresh.
        /// </summary>
        private StringFast str = new StringFast(32);
        private Ship ship;
        private float nextInternalUpdate;
        /// <summary>
        /// One third of a second between refreshes of hover state and distance.
        /// </summary>
        private const float InternalUpdate = 1f/3f;
        /// <summary>
        /// Divisor that squeezes camera depth into the marker's z: a point 500 units deep gets z
        /// 0.5.
        /// </summary>
        private const int DepthAdjust = 1000;
        

        public UIShipIndicator Init(Ship _ship) {
            ship = _ship;
            imageHulls.color = App.ViewData.TeamEnemyColor(ship.IsEnemyToSelf);
            textName.text = ship.PlayerName;
            iconType.sprite = App.ViewData.ShipType(ship.Category).right;
            iconType.color = App.ViewData.TeamEnemyColor(ship.IsEnemyToSelf);
            textShip.text = ship.ShipName;
            SetHealth(1, 1);

            nextInternalUpdate = Time.time + InternalUpdate;

            // The box stays hidden until Enable runs a frame later; after that, Update decides its
            // visibility.
            box.SetActive(false);
            Boot.WaitFrames(1, () => Enable());
        
            return this;
        }
        /// <summary>
        /// Returns null so a caller can clear its reference in the same assignment.
        /// </summary>
        public UIShipIndicator Deinit() {
            Disable();
            ship = null;
            return null;
        }
        public void SetHealth(float hulls, float sails) {
            imageSails.fillAmount = sails;
            imageHulls.fillAmount = hulls;
        }
        private void Update() {
            if (ship == null) return;
        
            // The zoomed view anchors to the hull point; otherwise the sails point is used.
            var split = App.ShipCamera.IsZoom ? ship.IndicatorHulls : ship.IndicatorSails;
            var position = Boot.UnityCamera.WorldToScreen(split.position);

            // A negative z means the point is behind the camera. In that case the box is hidden
            // and nothing else updates this frame.
            var success = position.z >= 0;
            box.SetActive(success);
            if (!success) return;

        
            transform.position = new Vector3(position.x, position.y, position.z / DepthAdjust);

            if (Time.time >= nextInternalUpdate) {
                nextInternalUpdate = Time.time + InternalUpdate;
                
                // The type icon and ship name show only while the camera's HitShip is this ship.
                bool hitStatus = App.ShipCamera.HitShip == ship;
            
                iconType.gameObject.SetActive(hitStatus);
                textShip.gameObject.SetActive(hitStatus);

                var self = App.PlayersHolder.SelfShip;
                if (self == null) {
                    textDistance.text = string.Empty;
                } else {
                    // Measures from the player's own ship, or from the camera once that ship is
                    // dead.
                    Transform from = self.Dead ? Boot.UnityCamera.transform : self.transform;
                    // Distance on the XZ plane, ignoring height. For example, 1234.5 units prints
                    // as " 1.23 km".
                    float distance = (new Vector2(split.position.x, split.position.z) - new Vector2(from.position.x, from.position.z)).magnitude;
                    textDistance.text = str.S(" ").A((distance/1000).ToString("F2")).A(" km").ToString();
                }
            }
        }
    }
}
