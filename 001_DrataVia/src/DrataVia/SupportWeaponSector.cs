/*
 * One quarter arc of a ship's support battery. It owns SupportGuns spawned on gun views and holds
 * the enemies found in its arc. On each update it fires at most one gun per cooldown at the enemy
 * with the best score. ShipSupportWeapon calls ClearEnemies, then TryAddEnemy for each candidate
 * in range, then UpdateSector. The arc bounds are fixed in Init from the Broadside type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using UnityEngine;

namespace DrataVia
{
    public class SupportWeaponSector : BaseObj
    {
        #region Private Fields

        private List<SupportGun> _guns = new List<SupportGun>();
        
        private float _cooldownEnd;

        private List<Ship> _enemies = new List<Ship>();
        
        private Ship _target;

        private float _startAngle;

        private float _endAngle;
        
        private List<SupportGun> _readyGunsTemp = new List<SupportGun>();

        #endregion //Private Fields

        
        #region Properties

        public Ship Ship { get; private set; }

        public Broadside Type { get; private set; }
        
        #endregion //Properties

        #region Public Methods

        public SupportWeaponSector Init(Ship ship, Broadside type)
        {
            Ship = ship;
            Type = type;
            // Clearing the gun list means a sector that is initialized again starts with no guns.
            _guns.Clear();

            // Arcs are in degrees from the bow, clockwise toward starboard; for example, Front
            // spans 316 to 45 and wraps through 0.
            switch (type)
            {
                case Broadside.Front:
                    _startAngle = 316;
                    _endAngle = 45;
                    break;
                case Broadside.Right:
                    _startAngle = 46;
                    _endAngle = 135;
                    break;
                case Broadside.Back:
                    _startAngle = 136;
                    _endAngle = 225;
                    break;
                case Broadside.Left:
                    _startAngle = 226;
                    _endAngle = 315;
                    break;
                // Only the four sides are accepted. None or any other value throws.
                default:
                    throw new Exception($"Unknown Sector Type \"{type}\"");
            }
            
            return this;
        }
        
        public void AddGun(GunView gun)
        {
            // The SupportGun is spawned under the gun view's transform, so Fire measures from that
            // gun's position.
            _guns.Add(Boot.Spawn<SupportGun>(gun.transform));
            _guns.GetLast().Init(gun, Ship, Type);
        }

        public bool ContainsAngle(float angle)
        {
            // When start is less than end, the arc is a plain range. Otherwise, as for Front, it
            // wraps past 360, so meeting either bound is enough: 350 and 10 both match, and 200
            // does not. Bounds are whole degrees and inclusive, so a bearing such as 45.5 falls
            // between Front and Right and matches neither.
            if (_startAngle < _endAngle)
            {
                return angle >= _startAngle && angle <= _endAngle;
            }
            else
            {
                return angle >= _startAngle || angle <= _endAngle;
            }
        }

        public void ClearEnemies()
        {
            _enemies.Clear();
        }

        public bool TryAddEnemy(Ship enemyShip)
        {
            // The bearing uses only XZ positions, so height is ignored.
            var dir =
                (enemyShip.transform.position.GetXZ() - Ship.transform.position.GetXZ()).normalized;
            var angle = Utils.Angle360(
                new Vector2(Ship.transform.forward.x, Ship.transform.forward.z),
                dir,
                new Vector2(Ship.transform.right.x, Ship.transform.right.z));
            if (ContainsAngle(angle))
            {
                _enemies.Add(enemyShip);
                return true;
            }
            else
            {
                return false;
            }
        }
        
        public void UpdateSector()
        {
            // Checks run from cheapest to costliest: no enemies, then sector cooldown, then no
            // loaded guns, then target selection.
            if (_enemies.Count < 1)
            {
                return;
            }
            
            if (_cooldownEnd > Time.time)
            {
                return;
            }

            // Rebuilt on every call; ToList makes a new list each time.
            _readyGunsTemp = _guns.Where(a => a.IsReady).ToList();
            if (_readyGunsTemp.Count <= 0)
            {
                return;
            }

            _target = TargetEnemySelector(Ship, _enemies);
            if (_target == null)
            {
                return;
            }

            // One ready gun, picked at random, fires per call, aimed at the target's current
            // position.
            _readyGunsTemp.RandomElement().Fire(_target.transform.position);

            // A sector-wide delay, separate from each gun's own reload.
            _cooldownEnd = Time.time + Constants.SupportGetGunShootDelay();
        }

        /// <summary>
        /// Picks the enemy with the highest score. Dead, null or blocked enemies are skipped, and it
        /// returns null if none remain.
        /// </summary>
        private static Ship TargetEnemySelector(Ship me, List<Ship> enemies)
        {
            var maxScore = float.MinValue;
            Ship target = null;

            for (var i = 0; i < enemies.Count; i++)
            {
                var enemy = enemies[i];
                if (enemy == null || enemy.Dead || Utils.AreShotObstacles(me, enemy))
                {
                    continue;
                }
                
                var dist = Vector2.Distance(me.transform.position.GetXZ(), enemy.transform.position.GetXZ());
                // The score is 0.4 divided by current hull plus sails health, plus 0.6 divided by
                // (distance over Weapon.MaxDistance, times total max health). Weaker and nearer
                // ships therefore score higher. Example: health 50 + 50, max 100 + 100, distance
                // 30 and MaxDistance 60 give 0.4 / 100 = 0.004 plus 0.6 / (0.5 × 200) = 0.006, for
                // a total of 0.01.
                var d = 1f / (enemy.HullHealth + enemy.SailsHealth) * 0.4f +
                        1 / (dist / me.Weapon.MaxDistance * (enemy.SailsHealthMax + enemy.HullsHealthMax)) * 0.6f;
                if (d > maxScore)
                {
                    maxScore = d;
                    target = enemy;
                }
            }
            
            return target;
        }
        #endregion //Public Methods
    }
}
