/*
 * A single support gun. Fire sends a support cannonball through the ship's network shot call and
 * starts the reload. IsReady becomes true once Time.time passes the end of that reload.
 */
using Warship.PhotonPlugin.Client.Contracts.Enums;
using UnityEngine;

namespace DrataVia
{
    public class SupportGun : BaseObj
    {
        private GunView _gun;
            
        private float _reloadEnd;

        public Ship Ship { get; private set; }

        public Broadside Sector { get; private set; }

        public bool IsReady => Time.time > _reloadEnd;

        public void Init(GunView gun, Ship ship, Broadside sector)
        {
            _gun = gun;
            Ship = ship;
            Sector = sector;
        }

        public void Fire(Vector3 targetPoint)
        {
            // The int overload of Random.Range excludes its maximum, so the aim point is raised by
            // 3, 4 or 5 units.
            var additionalHeight = Vector3.up * Random.Range(3, 6);
            var source = transform.position;
            var destination = Utils.DispersePoint(transform.position, targetPoint, CannonballType.Support) + additionalHeight;
            var distance = Mathf.CeilToInt((destination - source).magnitude);

                
            // The distance is rounded up and then capped at the support MaxRange.
            Ship.NetShootGunBall(source, destination, Mathf.Min(distance, Ship.Dummy.Support.MaxRange), CannonballType.Support, Sector);
            _reloadEnd = Time.time + (float)Ship.Dummy.Support.Reload;
        }
    }
}
