/*
 * Runs one broadside's guns as a staggered salvo followed by a reload. Fire fires gun 0
 * immediately, and each further gun fires from UpdateSquad, which must be polled every frame, once
 * Constants.GetGunShootDelay() has passed since the previous shot. Each shot goes out through
 * Ship.NetShootGunBall. When the last gun has fired, Reload sets the reload deadline and parks
 * gunIndex so polling stops. The Is* properties read these timers against Time.time.
 */
using System.Collections.Generic;
using UnityEngine;
using Warship.PhotonPlugin.Client.Contracts.Enums;


namespace DrataVia
{
    public class GunSquad : BaseObj
    {
        public List<GunView> guns = new List<GunView>();
        /// <summary>
        /// Index of the gun to fire next; UpdateSquad acts only while it is below LastIndex.
        /// </summary>
        private int gunIndex;
        private float reloadStart;
        private float reloadTimeEnd;
        /// <summary>
        /// Time after which the next gun in the salvo may fire.
        /// </summary>
        private float gunTime;
        private Vector3 targetPoint;
        private CannonballType ballType;

        public Ship Ship { get; private set; }
        public Broadside Sector { get; private set; }

        private int LastIndex => GunCount - 1;

        public bool IsFull => guns.Count == Ship.Dummy.Gunbattery;
        public int GunCount => guns.Count;

        public bool IsReady => IsLoaded && !IsFiring;
        public bool IsFiring => gunTime > Time.time;
        /// <summary>
        /// Init sets the deadline to 0, so a fresh squad counts as loaded.
        /// </summary>
        public bool IsLoaded => reloadTimeEnd < Time.time;

        public float ReloadTime {
            get {
                // Reload plus the stagger after the first gun: 3 guns, delay 0.5 and reload 4 give
                // 4 + 2 × 0.5 = 5 seconds from first shot to ready.
                var gunDelays = (guns.Count - 1) * Constants.GetGunShootDelay();
                return (float)Ship.Dummy.Main.Reload + gunDelays;
            }
        }


        public bool IsReloading => !IsLoaded;
        /// <summary>
        /// Measures only the reload after the last shot and is not clamped, so it keeps growing
        /// past 1.
        /// </summary>
        public float LoadProgress => (Time.time - reloadStart) / (float)Ship.Dummy.Main.Reload;


        public GunSquad Init(Ship ship, Broadside sector)
        {
            Ship = ship;
            Sector = sector;
            gunIndex = 0;
            gunTime = 0;
            reloadStart = 0;
            reloadTimeEnd = 0;
            return this;
        }


        protected override void OnDespawn()
        {
            Ship = null;
            foreach (var gun in guns) {
                gun.Deinit();
            }
            // Each gun despawns itself in Deinit before the list is emptied.
            guns.Clear();
        }


        public void AddGun(GunView gun)
        {
            guns.Add(gun);
            // Count is past LastIndex, so UpdateSquad stays idle while guns are added.
            gunIndex = guns.Count;
        }

        public void Fire(Vector3 _targetPoint, CannonballType type)
        {
            targetPoint = _targetPoint;
            ballType = type;
            gunIndex = 0;
            // guns must not be empty, or guns[0] throws here.
            FireGun();
        }

        public void FireGun()
        {
            var start = guns[gunIndex].transform.position;
            // Height is fixed at 1 and the target is flattened to that height, so every shot is
            // horizontal.
            start.y = 1;
            var target = start + guns[gunIndex].transform.forward*Ship.Dummy.Main.MaxRange;
            target.y = start.y;
            var last = target;

            // Since the flattened offset never exceeds MaxRange, the larger-of picks MaxRange
            // unless rounding up the length goes past it.
            var distance = Mathf.CeilToInt((target - start).magnitude);
            Ship.NetShootGunBall(start, last, distance > Ship.Dummy.Main.MaxRange ? distance : Ship.Dummy.Main.MaxRange, ballType, Sector);
            // With 3 guns, guns 0 and 1 schedule the next shot and gun 2 starts the reload.
            if (gunIndex < LastIndex) {
                gunTime = Time.time + Constants.GetGunShootDelay();
            }
            else {
                Reload();
            }
        }

        public void Reload()
        {
            // Parking at LastIndex stops UpdateSquad until Fire sets the index back to 0.
            gunIndex = LastIndex;
            reloadStart = Time.time;
            reloadTimeEnd = reloadStart + (float)Ship.Dummy.Main.Reload;
        }

        public void UpdateSquad()
        {
            // Fires one gun per call at most, so delays shorter than a frame still space shots a
            // frame apart.
            if (gunIndex < LastIndex && gunTime < Time.time) {
                gunIndex++;
                FireGun();
            }
        }
    }
}
