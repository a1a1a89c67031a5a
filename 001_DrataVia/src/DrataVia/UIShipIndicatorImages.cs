/*
 * Image-only ship marker showing health bars, a type icon, an enemy marker and trailing tweak bars
 * that slide down to the current health. SetHealth moves the main bars at once and starts a hold
 * of about one second. LateUpdate waits out the hold, then eases each tweak bar toward its main
 * bar. Update places the marker over the ship every frame and refreshes the hover icon three times
 * a second.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIShipIndicatorImages : BaseUI
    {
        [SerializeField] private GameObject box = null;
        [SerializeField] private Image imageSails = null;
        [SerializeField] private Image imageHulls = null;
        [SerializeField] private Image iconType = null;
        [SerializeField] private Image imageMarker = null;
        [SerializeField] private Image imageHullTweak = null;
        [SerializeField] private Image imageSailsTweak = null;
        
        private Ship ship;
        private float nextInternalUpdate;
        private const float InternalUpdate = 1f/3f;
        /// <summary>
        /// Minimum gap between tweak and main fill that starts a catch-up.
        /// </summary>
        private float _delta = 0.001f;

        /// <summary>
        /// Each flag stays set while its tweak bar is still easing toward its main bar.
        /// </summary>
        bool _updateHull;
        bool _updateSails;
        /// <summary>
        /// activateTimer and timer form the hold after SetHealth. While the hold is active,
        /// LateUpdate only counts time until timer passes timerTime seconds.
        /// </summary>
        bool activateTimer = false;
        float timer = 0;
        const int timerTime = 1;
        
        private const int DepthAdjust = 1000;
        

        public UIShipIndicatorImages Init(Ship _ship) {
            ship = _ship;
            imageHulls.color = App.ViewData.TeamEnemyColor(ship.IsEnemyToSelf);
            iconType.sprite = App.ViewData.ShipType(ship.Category).right;
            iconType.color = App.ViewData.TeamEnemyColor(ship.IsEnemyToSelf);
            // The marker image shows only for enemy ships.
            imageMarker.gameObject.SetActive(ship.IsEnemyToSelf);
            SetHealth(1, 1);

            nextInternalUpdate = Time.time + InternalUpdate;

            box.SetActive(false);
            Boot.WaitFrames(1, () => Enable());
        
            return this;
        }
        public UIShipIndicatorImages Deinit() {
            Disable();
            ship = null;
            return null;
        }
        /// <summary>
        /// Raises small positive values to 0.1 so a nearly empty bar stays visible: 0.03 becomes
        /// 0.1, while 0 and values of 0.1 or more are kept.
        /// </summary>
        public void SetHealth(float hulls, float sails) {
            if(hulls < 0.1f && hulls > 0f) { hulls = 0.1f;}
            if(sails < 0.1f && sails > 0f) { sails = 0.1f;}

            imageSails.fillAmount = sails;
            imageHulls.fillAmount = hulls;

            // Starts the hold, or lets a running one continue. timer is not reset here, so a call
            // during an active hold does not extend it.
            activateTimer = true;
        }

        void LateUpdate() {
            if(activateTimer) {
                timer += Time.deltaTime;
                // Strictly greater, so the hold lasts a little over one second before easing
                // begins.
                if(timer > timerTime) {
                    activateTimer = false;
                    timer = 0;
                }

                return;
            }

            // Easing starts only when the tweak bar stands at least _delta above the main bar. A
            // rise alone leaves the tweak bar where it is.
            if (!_updateHull) {
                if(imageHullTweak.fillAmount - imageHulls.fillAmount >= _delta) {
                    _updateHull = true;
                }
            }else {
                // A Lerp factor of deltaTime moves a share of the remaining gap each frame, about
                // 1.7% at 60 fps, so the bar slows as it closes. It stops once both fills are
                // approximately equal.
                imageHullTweak.fillAmount = Mathf.Lerp(imageHullTweak.fillAmount, imageHulls.fillAmount, Time.deltaTime);
                _updateHull = !Mathf.Approximately(imageHullTweak.fillAmount, imageHulls.fillAmount);
            }
                
            if(!_updateSails) {
                if(imageSailsTweak.fillAmount - imageSails.fillAmount >= _delta) {
                    _updateSails = true;
                }
            } else {
                imageSailsTweak.fillAmount = Mathf.Lerp(imageSailsTweak.fillAmount, imageSails.fillAmount, Time.deltaTime);
                _updateSails = !Mathf.Approximately(imageSailsTweak.fillAmount, imageSails.fillAmount);
            }
        }

        private void Update() {
            // Also skips the frame while either camera object is missing.
            if (ship == null || App.ShipCamera == null || Boot.UnityCamera == null) return;
        
            var split = App.ShipCamera.IsZoom ? ship.IndicatorHulls : ship.IndicatorSails;
            var position = Boot.UnityCamera.WorldToScreen(split.position);

            var success = position.z >= 0;
            box.SetActive(success);
            if (!success) return;

        
            transform.position = new Vector3(position.x, position.y, position.z / DepthAdjust);

            if (Time.time >= nextInternalUpdate) {
                nextInternalUpdate = Time.time + InternalUpdate;
                
                bool hitStatus = App.ShipCamera.HitShip == ship;
                
                iconType.gameObject.SetActive(hitStatus);
            }
        }
    }
}
