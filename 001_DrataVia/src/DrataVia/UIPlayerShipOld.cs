/*
 * An older player ship HUD that passes each health change to UIHealthBarOld bars as a restore or
 * damage amount, and eases the ship icon toward the given heading relative to the camera.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIPlayerShipOld : BaseUI
    {
        [SerializeField]
        private RectTransform _shipAnchor;

        [SerializeField]
        private UIHealthBarOld _sailsHealth;

        [SerializeField]
        private UIHealthBarOld _hullHealth;

        [SerializeField]
        private Text _playerName;

        [SerializeField]
        private Text _speed;

        /// <summary>
        /// Assigned nowhere in this class.
        /// </summary>
        private float _desiredSailsHealthFill;
        private float _desiredHullHealthFill;

        private int _hullHealthValue;
        private int _sailsHealthValue;

        private float _currentShipRot;
        private float _desiredShipRot;

        /// <summary>
        /// Cached in Init; Update reads it only while inited is true.
        /// </summary>
        private Transform _camSlotTransform;

        private bool inited;

        protected override void OnSpawn()
        {
            inited = false;
            Disable();
        }

        public void Init(string name, int maxHullHealth, int maxSailsHealth)
        {
            _playerName.text = name;

            _sailsHealth.Init(maxSailsHealth, -1);
            _hullHealth.Init(maxHullHealth, -1);

            _sailsHealthValue = maxSailsHealth;
            _hullHealthValue = maxHullHealth;

            _camSlotTransform = App.ShipCamera.CamSlot.transform;

            Enable();

            inited = true;
        }

        public void Deinit()
        {
            inited = false;

            Disable();
        }

        public void SetHealth(int hullHealth, int sailHealth)
        {
            // The change since the last call decides which call is made, e.g. hull 300 to 250
            // gives OnDamage(50); a change of zero goes to OnDamage(0).
            int hullDiff = hullHealth - _hullHealthValue;
            int sailDiff = sailHealth - _sailsHealthValue;

            if (hullDiff > 0)
                _hullHealth.OnRestore(hullDiff);
            else
                _hullHealth.OnDamage(-hullDiff);

            if (sailDiff > 0)
                _sailsHealth.OnRestore(sailDiff);
            else
                _sailsHealth.OnDamage(-sailDiff);

            // Stored so the next call works out its change from these values.
            _hullHealthValue = hullHealth;
            _sailsHealthValue = sailHealth;
        }

        /// <summary>
        /// Only the heading is eased in Update; the speed text is written at once on every call.
        /// </summary>
        public void UpdateProperites(float rotation, int speed)
        {
            _desiredShipRot = rotation;
            _speed.text = speed.ToString();
        }

        private void Update()
        {
            if (!inited)
                return;

            // Plain Lerp on raw angle values, so a change from 350 to 10 passes through the values
            // in between and does not cross 0.
            _currentShipRot = Mathf.Lerp(_currentShipRot, _desiredShipRot, 2.0f * Time.deltaTime);

            _shipAnchor.rotation = Quaternion.Euler(0.0f, 0.0f, _camSlotTransform.rotation.eulerAngles.y - _currentShipRot);
        }
    }
}
