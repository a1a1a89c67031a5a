/*
 * Drives a ship's support battery. Init creates four SupportWeaponSectors, one for each Broadside
 * value 0 to 3. It gives each small gun to the sector named by that gun's Sector, and it fetches
 * the hostile ship list once. Each UpdateWeapon call clears every sector's enemies and sends each
 * hostile ship within range to one sector. It then lets every sector try to fire. UpdateWeapon
 * does nothing until Init has set _inited. Deinit despawns the sectors and drops the enemy list,
 * so Init must run again before further use.
 */
using System.Collections.Generic;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using UnityEngine;

namespace DrataVia
{
    public class ShipSupportWeapon : BaseBehaviour
    {
        #region Properties
        public Ship Ship { get; private set; }

        public int MinDistance
        {
            get { return 5; }
        }

        public int MaxDistance
        {
            get { return Ship.Dummy.Support.MaxRange; }
        }

        public WeaponState State { get; private set; }

        public CannonballType BallType { get; private set; }

        public List<SupportWeaponSector> Sectors
        {
            get => _sectors;
        }

        #endregion //Properties

        #region Private Fields

        private List<SupportWeaponSector> _sectors = new List<SupportWeaponSector>();
        
        private float _prepareTime;
        private float _shootTime;

        private bool _inited = false;

        private List<Ship> _enemies;

        private int _shootingDistSquared;

        #endregion

        #region Public Methods

        public void Init(Ship ship, Transform gunsAnchors)
        {
            Ship = ship;

            // Sectors are added in Broadside byte order, so a sector's list index equals its
            // Broadside value.
            for (var i = 0; i < 4; i++)
            {
                _sectors.Add(Boot.Spawn<SupportWeaponSector>(transform).Init(Ship, (Broadside) (byte) i));
            }
            
            var weaponsData = new List<GunView>();
            // Only anchors whose parsed name marks them as small (support) guns are spawned here; other
            // anchors are left for other weapons.
            for (var i = 0; i < gunsAnchors.childCount; i++)
            {
                var anchor = gunsAnchors.GetChild(i);
                var info = GunInfoTools.ParseGunInfo(anchor.name);
                if (info.type == GunType.Small)
                {
                    weaponsData.Add(GunInfoTools.SpawnShipGun(info, anchor));
                }
            }
            
            for (var i = 0; i < weaponsData.Count; i++)
            {
                // Relies on the index order above: the gun's Sector, cast to int, must be 0 to 3.
                _sectors[(int) weaponsData[i].Sector].AddGun(weaponsData[i]);
            }

            _prepareTime = 0;
            _shootTime = 0;

            BallType = CannonballType.Support;

            _enemies = App.PlayersHolder.GetPlayersHostileShips(ship.Player);

            // Squared once so that UpdateWeapon can compare squared plane distances without a
            // square root. For example, MaxRange 60 gives 3600. The value is read only here, so
            // later changes to MaxRange are not picked up until Init runs again.
            _shootingDistSquared = MaxDistance * MaxDistance;

            _inited = true;
        }

        public void Deinit()
        {
            _inited = false;
            Ship = null;
            foreach (var sector in _sectors)
            {
                sector.Despawn();
            }

            _sectors.Clear();
            _enemies?.Clear();
            _enemies = null;
        }

        public void UpdateWeapon()
        {
            if (!_inited)
            {
                return;
            }
            
            // Sector enemy lists are rebuilt from scratch on every update.
            _sectors.ForEach(s => s.ClearEnemies()
                );

            _enemies.ForEach(e =>
            {
                // The comparison is strict, so an enemy exactly at MaxDistance is not targeted.
                if (Utils.PlaneDistSquared(e.transform.position, Ship.transform.position) < _shootingDistSquared)
                {
                    for (var i = 0; i < _sectors.Count; i++)
                    {
                        // Each enemy goes to the first sector whose arc holds its bearing, so it
                        // is counted in at most one sector.
                        if (_sectors[i].TryAddEnemy(e))
                        {
                            break;
                        }
                    }
                }
            });
            
            _sectors.ForEach(s => s.UpdateSector()
                );
        }

        #endregion //Public Methods
    }
}
