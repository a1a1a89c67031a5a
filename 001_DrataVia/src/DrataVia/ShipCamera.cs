/*
 * Drives a follow camera for a target ship in two modes: a far orbit view and a zoomed aim view in
 * front of the ship. The rig is this transform for yaw, _pivot for height and pitch, cameraShaker
 * for shake, and _camSlot where the camera is placed. OnSpawn builds missing children and
 * subscribes to the zoom button, and Init must supply a target before Update does anything. Each
 * frame Update feeds App.CamRot to Rotate, measures the shooting distance from the last water hit,
 * places the rig for the mode, then casts a ray from the camera to refresh HitObject, HitShip and
 * Point.
 */
using System;
using EZCameraShake;
using UnityEngine;
using CnControls;

namespace DrataVia
{

    public class ShipCamera : BaseObj
    {
        public enum Mode
        {
            Far,
            Zoom
        }


        [SerializeField] private float _farModeDistCoeff = 82;
        [SerializeField] private float _zoomHeightMin = 2.5f;
        [SerializeField] private float _zoomAngle = 10;
        [SerializeField] private float _zoomFOV = 10;

        [SerializeField] private float _smoothTurning = 10;

        [SerializeField] private float _startOrbitX = 7;
        [SerializeField] private float _startOrbitY = -7;



        /// <summary>
        /// Far distance the collision pass eases back to when nothing blocks; seeded by Init and
        /// moved by UpdateDistance between desiredMinDistance and maxDistance.
        /// </summary>
        [SerializeField] [ShowOnly] private float _farModeDist;
        [SerializeField] private LayerMask hitMask;



        [SerializeField] [ShowOnly] private Mode _mode;


        /// <summary>
        /// The desired value is the target camera distance behind the pivot, set by CalcFarMode and
        /// the collision pass; _modeDistance is the current one, lerped toward it each frame.
        /// </summary>
        [SerializeField] [ShowOnly] private float _desiredModeDistance;
        [SerializeField] [ShowOnly] private float _modeDistance;

        [ShowOnly] [SerializeField] private float _zoomDist;
        [ShowOnly] [SerializeField] private float _zoomHeightMax;

        [SerializeField] private float minDistance = 35;
        [SerializeField] private float maxDistance = 100;
        [SerializeField] private float maxAngleToUnlock = 45;

        public event EventHandler RotationChanged;

        public bool IsZoom => _mode == Mode.Zoom;

        /// <summary>
        /// While set, Rotate returns at once, so input changes no angles and RotationChanged is not
        /// raised; Update still follows the target.
        /// </summary>
        private bool _isLock = false;
        public void Lock()
        {
            _isLock = true;
            Debug.Log("LOCK CAMERA");
        }
        public void Unlock()
        {
            _isLock = false;
            Debug.Log("UNLOCK LOCK CAMERA");
        }

        /// <summary>
        /// Object under the mouse/glass
        /// </summary>
        public GameObject HitObject { get; private set; }

        /// <summary>
        /// Attacking ship under the mouse/glass
        /// </summary>
        public Ship HitShip { get; private set; }

        /// <summary>
        /// WaterSurface point under the mouse/glass
        /// </summary>
        public Vector3 Point => _hitPoint;

        public float OrbitX => _orbitX;
        public float OrbitY => _orbitY;



        [SerializeField] private float _zoomScrollSpeed;
        [SerializeField] private float _zoomHorizontalSpeed;

        [ShowOnly] [SerializeField] private float _zoomHeightCurrent;
        private float _zoomAngleTanCoeff;
        [ShowOnly] [SerializeField] private Transform _target;

        [SerializeField] private Transform _pivot;
        [SerializeField] private Transform cameraShaker;
        [SerializeField] private Transform _camSlot;
        public Transform CamSlot => _camSlot;




        private float _pivotHeight;
        private float _desiredPivotHeight;
        private float _minDist;

        private Vector3 _hitPoint;
        private Vector3 _hitWaterplanePoint;

        /// <summary>
        /// Pitch limits in degrees, both negative so the camera looks down; filled by
        /// CalcAngleRestrictions.
        /// </summary>
        [SerializeField] private float _minDistAngle;
        [SerializeField] private float _maxDistAngle;
        private float desiredMinDistance;

        /// <summary>
        /// Reused buffer for the aim raycast; hits beyond ten are dropped.
        /// </summary>
        private RaycastHit[] _hits = new RaycastHit[10];


        [ShowOnly] [SerializeField] private float _orbitX;
        [ShowOnly] [SerializeField] private float _orbitY;

        private Vector3 _desiredZoomPos;
        private Vector3 _desiredZoomRot;
        private Vector3 _currentPositionAdd;

        [SerializeField] private float _pivotHeightCoeff = 2.14f;


        [SerializeField] [ShowOnly] private float _rot1;
        [SerializeField] [ShowOnly] private float _rot2;
        [SerializeField] [ShowOnly] private float _targetYAngle;

        private float _minShootingDistance;
        private float _maxShootingDistance;
        private float _currentShootingDistance;
        private float _shipHeightCoeff;

        /// <summary>
        /// Builds any child the prefab lacks so the chain pivot, shaker, slot exists, then stays
        /// disabled until Init.
        /// </summary>
        protected override void OnSpawn()
        {
            if (_pivot == null)
            {
                var pivot = new GameObject("Pivot");
                _pivot = pivot.transform;
                _pivot.SetParent(transform, false);
            }
            if (cameraShaker == null)
            {
                var shaker = new GameObject("CameraShaker");
                cameraShaker = shaker.transform;
                cameraShaker.SetParent(_pivot, false);
                var s = shaker.AddComponent<CameraShaker>();
                s.DefaultPosInfluence = new Vector3(0.15f, 0.15f, 0.15f);
                s.DefaultRotInfluence = new Vector3(1, 1, 1);
            }

            if (_camSlot == null)
            {
                var camSlot = new GameObject("CamSlot");
                _camSlot = camSlot.transform;
                _camSlot.SetParent(cameraShaker, false);
            }

            App.EventsManager.Subscribe(EventLogic.ZoomBtn, OnZoom);

            Disable();
        }

        /// <summary>
        /// The zoom button toggles: far goes to zoom, zoom returns to far.
        /// </summary>
        private void OnZoom(object sender, EventArgs e)
        {
            switch (_mode)
            {
                case Mode.Far:
                    CamUp();
                    break;
                case Mode.Zoom:
                    CamDown();
                    break;
            }
        }

        /// <summary>
        /// CamDown runs first to fill the desired distance, pivot height and pitch limits; the
        /// current values are then snapped to them so the first frames do not lerp from stale
        /// values, and the pitch ZoomOut set is replaced by _startOrbitY. Yaw starts relative to
        /// the ship's heading, e.g. a ship yawed 90 with _startOrbitX 7 gives 97.
        /// </summary>
        public void Init(Transform target, float frontDist, float minShootDistance, float maxShootDistance, float heightCoeff)
        {
            _zoomDist = frontDist;
            _minDist = frontDist;
            _shipHeightCoeff = heightCoeff;
            Boot.PlaceCam(_camSlot);
            _target = target;
            _minShootingDistance = minShootDistance;
            _maxShootingDistance = maxShootDistance;
            // Positive angle gives a positive tangent, so zoom height rises as shooting distance
            // grows past frontDist.
            _zoomAngleTanCoeff = Mathf.Tan(_zoomAngle * Mathf.Deg2Rad);
            // Example: frontDist 40, _zoomAngle 10 (tangent about 0.176) and max shooting distance
            // 400 give a ceiling of 360 * 0.176, about 63.5.
            _zoomHeightMax = (_maxShootingDistance - _zoomDist) * _zoomAngleTanCoeff;
            _mode = Mode.Far;
            CamDown();
            _farModeDist = _desiredModeDistance;
            _orbitX = _startOrbitX + _target.rotation.eulerAngles.y;
            _orbitY = _startOrbitY;
            _modeDistance = _desiredModeDistance;
            _pivotHeight = _desiredPivotHeight;

            transform.position = _target.position;
            _pivot.localPosition = Vector3.up * _pivotHeight;
            _camSlot.localPosition = -Vector3.forward * _modeDistance;
            // A zero rotation still applies the pitch clamp and raises RotationChanged.
            Rotate(Vector2.zero);

            Enable();
        }

        /// <summary>
        /// Clearing _target makes Update return early until the next Init.
        /// </summary>
        public void Deinit()
        {
            _mode = Mode.Far;
            _target = null;
            Disable();
        }

        private void CamUp()
        {
            _mode = Mode.Zoom;
            ZoomIn();
        }

        private void CamDown()
        {
            _mode = Mode.Far;
            CalcFarMode();
            CalcAngleRestrictions();
            ZoomOut();
        }

        private void ZoomIn()
        {
            _orbitY = _zoomAngle;
            // Height follows the current aim distance, e.g. a larger distance raises the camera
            // toward _zoomHeightMax.
            _zoomHeightCurrent = (_currentShootingDistance - _zoomDist) * _zoomAngleTanCoeff;
            // With the example ceiling 63.5, a shooting distance of 200 gives 160 * 0.176, about
            // 28.2, inside the clamp; distances at or below frontDist fall to _zoomHeightMin.
            _zoomHeightCurrent = Mathf.Clamp(_zoomHeightCurrent, _zoomHeightMin, _zoomHeightMax);
            Boot.UnityCamera.SetFovSmoothly(_zoomFOV, .5f);
            _pivot.localRotation = Quaternion.Euler(-_orbitY, 0, 0);
            App.UI.SetZoom(true);
        }

        private void ZoomOut()
        {
            // The camera ray runs through the pivot, which settles _desiredPivotHeight above the
            // target, so a downward pitch of atan(height / distance) aims it at water the current
            // shooting distance away, taking water level as the target's height.
            _orbitY = -Mathf.Atan(_desiredPivotHeight / _currentShootingDistance) * Mathf.Rad2Deg;
            _pivot.localRotation = Quaternion.Euler(-_orbitY, 0, 0);
            Boot.UnityCamera.SetFovSmoothly(60, .5f);
            App.UI.SetZoom(false);
        }

        private void Rotate(Vector2 rot)
        {
            if (_isLock)
                return;

            // A lock is dropped once the locked ship or its view is gone, so the locked branch
            // below only runs with both present.
            if (targetShip == null || targetShip.View == null)
            {
                shipLocked = false;
            }

            // In zoom the pitch stays at _zoomAngle and vertical input moves the camera height
            // instead: the height changes by minus the pitch change, so rot.y 2 with
            // _zoomScrollSpeed 0.5 raises it by 1 before the clamp.
            if (_mode == Mode.Zoom)
            {
                _orbitX += rot.x * _zoomHorizontalSpeed;
                _orbitX = Utils.WrapAngle(_orbitX);
                var oldOrbitY = _orbitY;
                _orbitY -= rot.y;
                _zoomHeightCurrent -= (_orbitY - oldOrbitY) * _zoomScrollSpeed;
                _zoomHeightCurrent = Mathf.Clamp(_zoomHeightCurrent, _zoomHeightMin, _zoomHeightMax);
                _orbitY = _zoomAngle;
            }
            else if (shipLocked)
            {
                var targetRotation = Quaternion.LookRotation(targetShip.View.transform.position - transform.position).eulerAngles;
                var lockRotation = new Vector3(Utils.WrapAngle(targetRotation.y),
                                               Mathf.Clamp(targetRotation.x, _minDistAngle, _maxDistAngle));

                // With touch, mouse or rotation input the player orbits freely within the pitch
                // limits; without it the yaw follows the direction to the locked ship, while pitch
                // input still applies.
                if ((Input.touchCount == 1 || Input.GetMouseButton(0) || rot.magnitude > 0))
                {
                    _orbitX += rot.x;
                    _orbitX = Utils.WrapAngle(_orbitX);
                    _orbitY += rot.y;
                    _orbitY = Mathf.Clamp(_orbitY, _minDistAngle, _maxDistAngle);
                }
                else
                {
                    _orbitX = lockRotation.x;
                    _orbitY += rot.y;
                    _orbitY = Mathf.Clamp(_orbitY, _minDistAngle, _maxDistAngle);
                }

                // Turning more than maxAngleToUnlock degrees of yaw away from the ship asks the
                // battle UI to release the lock.
                if (rot.magnitude > 0.1f && Mathf.Abs(_orbitX - lockRotation.x) > maxAngleToUnlock)
                    UnLockOnShip();

            }
            else
            {
                _orbitX += rot.x;
                _orbitX = Utils.WrapAngle(_orbitX);
                _orbitY += rot.y;
                _orbitY = Mathf.Clamp(_orbitY, _minDistAngle, _maxDistAngle);
            }


            RotationChanged.SafeRaise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Scales far distance, pivot height and minimum distance by the ship's height coefficient
        /// and front distance. Example with default fields: heightCoeff 40 gives (40 - 25) / 35 =
        /// 0.43, front distance 40 gives (40 - 25) / 72 = 0.21, so ratio is 1 + 0.21 + 0.10 = 1.32;
        /// distance becomes 1.32 * 82 = 108, pivot height 108 / 2.14 = 50.5 and minimum 1.32 * 35 =
        /// 46.
        /// </summary>
        private void CalcFarMode()
        {
            var shipHeightCoeffMin = 25;
            var shipHeightCoeffMax = 60;
            var distMin = 25;
            var distMax = 47;
            var heightRatio = (_shipHeightCoeff - shipHeightCoeffMin) / (shipHeightCoeffMax - shipHeightCoeffMin);
            var distRatio = (_minDist - distMin) / (distMax - -distMin);
            var ratio = 1 + heightRatio * 0.5f + distRatio * 0.5f;

            _desiredModeDistance = ratio * _farModeDistCoeff;
            _desiredPivotHeight = _desiredModeDistance / _pivotHeightCoeff;
            desiredMinDistance = ratio * minDistance;
        }

        /// <summary>
        /// Picks the nearest hit along the camera's forward axis that lies past the target,
        /// ignoring the target itself and anything between camera and target. A ship hit counts
        /// only if that ship is an enemy, so a nearer friendly ship is skipped and a farther hit
        /// can win. With no qualifying hit HitObject and HitShip stay null and Point keeps its last
        /// value.
        /// </summary>
        private void UpdateAimRaycast()
        {
            HitObject = null;
            HitShip = null;


            var hits = Physics.RaycastNonAlloc(_camSlot.position, _camSlot.forward, _hits);

            var minHitDist = float.MaxValue;
            var camTargetDist = Vector3.Distance(_camSlot.position, _target.position);

            for (int i = 0; i < hits; i++)
            {
                var curHit = _hits[i];
                var curHitObject = curHit.rigidbody?.gameObject ?? curHit.collider.gameObject;

                if (curHitObject == _target.gameObject || curHit.distance < camTargetDist)
                    continue;

                if (curHit.distance < minHitDist)
                {
                    var curHitShipCollider = curHitObject.GetComponentInChildren<ShipCollider>();
                    if (curHitShipCollider == null || curHitShipCollider.Ship.IsEnemyToSelf)
                    {
                        HitShip = curHitShipCollider?.Ship;
                        minHitDist = curHit.distance;
                        _hitPoint = curHit.point;
                        HitObject = curHitObject;
                    }
                }

                // Layer 4 is Unity's built-in Water layer; if several water hits occur the last
                // one in the buffer wins, whatever its distance. Update reads this point to
                // measure the shooting distance.
                if (curHit.collider.gameObject.layer == 4)
                    _hitWaterplanePoint = curHit.point;
            }
        }

        /// <summary>
        /// These are the pitches at which the camera ray meets water at the max and min shooting
        /// distance; e.g. pivot height 50 with distances 100 and 400 gives -26.6 and -7.1 degrees,
        /// so the min-distance angle is the lower clamp bound.
        /// </summary>
        private void CalcAngleRestrictions()
        {
            _maxDistAngle = -Mathf.Atan(_desiredPivotHeight / _maxShootingDistance) * Mathf.Rad2Deg;
            _minDistAngle = -Mathf.Atan(_desiredPivotHeight / _minShootingDistance) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Sphere-casts with radius 1 backward from the pivot, up to the far distance, against
        /// hitMask, to keep scenery from between pivot and camera. An obstacle nearer than the
        /// camera snaps the desired distance to 1 unit short of it, or to 1 if the camera is
        /// already that close; otherwise the distance eases at 150 units per second toward the
        /// obstacle distance less 1, clamped to minDistance..maxDistance, or toward _farModeDist
        /// when nothing is hit.
        /// </summary>
        private void UpdateCollisionRaycast()
        {
            var hit = new RaycastHit[1];

            var hits = Physics.SphereCastNonAlloc(_pivot.position, 1f, -_pivot.forward, hit, _farModeDist, (int)hitMask);
            if (hits > 0)
            {
                var collisionDist = Vector3.Distance(_pivot.position, hit[0].point);
                var currentDist = Vector3.Distance(_camSlot.position, _pivot.position);

                if (collisionDist < currentDist)
                {
                    if (currentDist > 1)
                    {
                        _desiredModeDistance = collisionDist - 1;
                    }
                    else
                    {
                        _desiredModeDistance = 1;
                    }
                }
                else
                {
                    if (currentDist > 1)
                    {
                        _desiredModeDistance = Mathf.MoveTowards(_desiredModeDistance, Mathf.Clamp(collisionDist - 1, minDistance, maxDistance), 150f * Time.deltaTime);
                    }
                    else
                    {
                        _desiredModeDistance = Mathf.MoveTowards(_desiredModeDistance, 1, 150f * Time.deltaTime);
                    }
                }
            }
            else
            {
                _desiredModeDistance = Mathf.MoveTowards(_desiredModeDistance, _farModeDist, 150f * Time.deltaTime);
            }
        }

        private RaycastHit hit;
        private bool R;
        private int layerMask = 1 << 18;
        public bool tutorRayCasterIsActive { get; set; }

        /// <summary>
        /// Rotate runs first, the shooting distance uses the water point from the previous frame's
        /// aim raycast, and UpdateAimRaycast runs last against the rig's new pose.
        /// </summary>
        private void Update()
        {
            if (_target == null)
                return;

            Rotate(App.CamRot);

            // Tutorial raycast against layer 18 only, including trigger colliders, lets an
            // AreaTrigger flagged as a raycast target react when the camera looks at it.
            if (tutorRayCasterIsActive)
            {
                Physics.Raycast(CamSlot.position, CamSlot.forward * 10000, out hit, 100000, layerMask, QueryTriggerInteraction.Collide);

                if (hit.collider != null)
                {
                    var area = hit.collider.gameObject.GetComponent<AreaTrigger>();
                    if (area != null && area.isRaycastTarget)
                        area.RayCastTrigger();
                }
            }

            _currentShootingDistance = Vector2.Distance(_target.position.GetXZ(), _hitWaterplanePoint.GetXZ());

            if (_mode == Mode.Zoom)
            {
                // Zoom places the camera in front of the ship at _zoomDist and _zoomHeightCurrent,
                // with no pivot offset or pivot rotation, and pitches the slot itself.
                transform.position = _target.position;
                _pivot.localPosition = Vector3.zero;
                _camSlot.localPosition = Vector3.forward * _zoomDist + Vector3.up * _zoomHeightCurrent;
                _pivot.localRotation = Quaternion.identity;
                _camSlot.localRotation = Quaternion.Euler(-_orbitY, 0, 0);
            }
            else
            {
                UpdateDistance();
                UpdateCollisionRaycast();
                transform.position = _target.position;
                _pivot.localPosition = Vector3.up * _pivotHeight;
                _camSlot.localPosition = -Vector3.forward * _modeDistance;
                Quaternion pivotRotation = Quaternion.Euler(-_orbitY, 0, 0);

                // Far mode eases pitch, distance and height toward their targets each frame, so
                // mode switches and collision changes blend rather than jump.
                _pivot.localRotation = Quaternion.Slerp(_pivot.localRotation, pivotRotation, _smoothTurning * Time.deltaTime);
                _camSlot.localRotation = Quaternion.identity;
                _modeDistance = Mathf.Lerp(_modeDistance, _desiredModeDistance, 15 * Time.deltaTime);
                _pivotHeight = Mathf.Lerp(_pivotHeight, _desiredPivotHeight, 15 * Time.deltaTime);
            }


            var wantedRotation = Quaternion.Euler(0, _orbitX, 0);
            transform.localRotation = Quaternion.Slerp(transform.localRotation, wantedRotation, _smoothTurning * Time.deltaTime);
            UpdateAimRaycast();
        }

        /// <summary>
        /// Sensitivity maps the 0..1 setting to 0.05..0.4 and the step is twice that per frame, not
        /// scaled by frame time; e.g. setting 0.5 gives 0.225 and a step of 0.45. Slash or CamDown
        /// moves the far distance toward maxDistance, Quote or CamUp toward desiredMinDistance.
        /// </summary>
        private void UpdateDistance()
        {
            var sensivity = 0.05f + 0.35f * Mathf.Clamp01(Settings.Inst.Sensitivity.Float);
            if (Input.GetKey(KeyCode.Slash) || CnInputManager.GetButton("CamDown"))
                _farModeDist = Mathf.MoveTowards(_farModeDist, maxDistance, 2f * sensivity);
            else if (Input.GetKey(KeyCode.Quote) || CnInputManager.GetButton("CamUp"))
                _farModeDist = Mathf.MoveTowards(_farModeDist, desiredMinDistance, 2f * sensivity);
        }
        private bool shipLocked;
        private Ship targetShip;

        /// <summary>
        /// A null ship leaves the camera unlocked.
        /// </summary>
        public void LockOnShip(Ship lockedShip)
        {
            targetShip = lockedShip;
            shipLocked = targetShip != null;
        }

        /// <summary>
        /// Clears no field itself; it only notifies the battle UI.
        /// </summary>
        public void UnLockOnShip()
        {
            App.UI.Battle.UnLockOnShip();
        }
    }
}
