using Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace DrataVia
{
    /// <summary>
    /// An AI ship that is driven only on the master client. The enemy list refreshes every 0.04 s
    /// and movement or shooting runs per frame according to State.
    /// </summary>
    public class Bot : BaseObj
    {
        #region Private variables

        private bool _inited;
        private Ship _ship;
        private BotEnemies _enemies;
        private BotMove _move;
        private BotEnemyStats _shootingTarget;

		#endregion
		#region Public variables

        public Transform botTransform;
		
		#endregion
		#region Properties

        public bool Inited { get { return _inited; } }
        public BotEnemies Enemies { get { return _enemies; } }
        public Ship Ship { get { return _ship; } }
        public Vector2 PlanarPosition { get { return botTransform.position.GetXZ(); } }
        public int PlayerId { get; private set; }
        public Vector3 MoveTarget { get { return _move.Target; } }
        public NavMeshAgent NavAgent { get { return _move.NavAgent; } }

		#endregion

        #region Private variables only for debug
        private Vector3 _lastShotPosition;
        
		#endregion		
		
        public BotState State { get; private set; }

        public void Init(int playerId, Ship ship)
        {
            PlayerId = playerId;
            _inited = true;

            _ship = ship;
            botTransform = ship.transform;
            
            _enemies = new BotEnemies();
            _enemies.Init(this);
            // The coroutine loops while _inited is true, so Deinit ends it on its next step.
            StartCoroutine(RefreshEnemies());

            _move = new BotMove(this);
            App.GameLoop.FixedUpdateEvent += OnFixedUpdate;
            App.GameLoop.UpdateEvent += OnUpdate;

            State = BotState.GoShooting;

            App.EventsManager.Subscribe(EventLogic.PlayerResurrected, RefillEnemies);
        }

        private void RefillEnemies(object sender, EventArgsGeneric<object[]> e)
        {
            Enemies.RefillEnemies();
        }

        /// <summary>
        /// Disabling the object unhooks the game loop and events. Init must run again to restart
        /// the bot.
        /// </summary>
        public override void OnDisable()
        {
            Deinit();
        }

        public void Deinit()
        {
            _inited = false;

            App.GameLoop.FixedUpdateEvent -= OnFixedUpdate;
            App.GameLoop.UpdateEvent -= OnUpdate;
            App.EventsManager.UnSubscribe(EventLogic.PlayerResurrected, RefillEnemies);
        }

        public void SetState(BotState state)
        {
            State = state;

            // Every state other than DontMove and StoppedShooting resumes movement.
            if(state == BotState.DontMove || state == BotState.StoppedShooting)
                _move.Stop();
            else
                _move.Play();
        }

        private void OnUpdate(object sender, EventArgs e)
        {
            if (!_inited)
                return;

            // Only the master client runs bot logic, so other clients never decide bot actions
            // twice.
            if (!PhotonNetwork.isMasterClient)
                return;

            if (_ship.Dead)
                return;
            
            switch(State)
            {
                case BotState.GoNoShooting:
                    UpdateMove();
                    
                    break;
                case BotState.GoShooting:
                    UpdateMove();
                    UpdateShooting();
                    
                    break;
                case BotState.StoppedShooting:
                    UpdateShooting();
                    
                    break;
            }
        }

        /// <summary>
        /// Update of ship physics
        /// </summary>
        private void OnFixedUpdate(object sender, EventArgs e)
        {
            if (!PhotonNetwork.isMasterClient)
                return;

            if (this.Ship == null)
            {
                return;
            }

            this.Ship.OnFixedUpdate();
        }

        private void UpdateMove()
        {
            // A ship whose sails are destroyed is stopped instead of steered.
            if (!_ship.NotSailsDead)
            {
                _move.Stop();
                return;
            }

            _move.Update();
        }

        private void UpdateShooting()
        {
            _shootingTarget = RefreshShootingTargets();

            if (_shootingTarget != null)
            {
                if (_ship.Weapon.State == WeaponState.Ready)
                {
                    // While the weapon is not ready it still tracks the target, with false passed
                    // as the second argument.
                    _ship.Weapon.UpdateWeapon(_shootingTarget.PredictedPos);
                }
                else
                {
                    _ship.Weapon.UpdateWeapon(_shootingTarget.PredictedPos, false);
                }
                _ship.SupportWeapon.UpdateWeapon();
            }
        }

        private BotEnemyStats RefreshShootingTargets()
        {
            var currTarget = float.MaxValue;
            BotEnemyStats target = null;
            // The maximum weapon range is the range cutoff and also the scale for the distance
            // term below.
            var candidate = _ship.Weapon.MaxDistance;


            for (var i = 0; i < _enemies.AllEnemies.Count; i++)
            {
                var enemy = _enemies.AllEnemies[i];
                if (enemy.Ship == null)
                    continue;

                if (enemy.Ship.Dead)
                    continue;

                if (enemy.Ship.HullDead)
                    continue;

                if (_ship == null)
                    continue;

                if (_ship.Weapon == null)
                    continue;

                if (enemy.Dist > candidate)
                    continue;

				//есть ли у игрока цель, соответсвующая стороне бота
				var xPos = enemy.Dist * Mathf.Cos(enemy.Angle * Mathf.Deg2Rad);
                if (xPos > BotConfig.SideFireZone / 2 || xPos < -BotConfig.SideFireZone / 2)
                {
                    float zPos = enemy.Dist * Mathf.Sin(enemy.Angle * Mathf.Deg2Rad);
                    if (zPos > BotConfig.FrontFireZone / 2 || zPos < -BotConfig.FrontFireZone / 2)
                        continue;

                    if (xPos > 0)
                    {
                        if (!_ship.Weapon.Sectors[0].IsTotallyReady())
                            continue;
                    }
                    else
                    {
                        if (!_ship.Weapon.Sectors[1].IsTotallyReady())
                            continue;
                    }

                }
                else
                {
                    if (enemy.Angle > 0)
                    {
                        if (!_ship.Weapon.Sectors[3].IsTotallyReady())
                            continue;
                    }
                    else
                    {
                        if (!_ship.Weapon.Sectors[2].IsTotallyReady())
                            continue;
                    }
                }

                // Lower is better. The health term shrinks as health rises, and the distance term
                // shrinks as the target gets farther. Example with range 100, dist 50, max health
                // 200: the distance term is 1/(0.5*200)=0.01 times its coeff. At dist 0 it becomes
                // infinite, and at zero health the health term becomes infinite too.
                var temp = (1f / (enemy.Ship.HullHealth + enemy.Ship.SailsHealth) * BotConfig.HealthTargetChoiseCoeff) + (1f / (enemy.Dist / candidate * (enemy.Ship.SailsHealthMax + enemy.Ship.HullsHealthMax)) * BotConfig.DistanceTargetChoiseCoeff);

                if (temp < currTarget)
                {
                    currTarget = temp;
                    target = enemy;
                }
            }

            return target;
        }
        
        public void DrawGizmo()
        {
            if (_move != null)
                _move.DrawGizmo();
        }

        private IEnumerator RefreshEnemies()
        {
            var step = new WaitForSeconds(0.04f);
            while (_inited)
            {
                _enemies.Refresh();
                yield return step;
            }
        }
    }


    /// <summary>
    /// Struct for Bot target for fire
    /// </summary>
    public class BotEnemyStats
    {
        /// <summary>
        /// Russian: reference.
        /// </summary>
        public Ship Ship;           //Cправка
        /// <summary>
        /// Russian: the position to fire at.
        /// </summary>
        public Vector3 PredictedPos;    //Позиция, куда нужно стрелять
        /// <summary>
        /// Russian: distance to the target.
        /// </summary>
        public float Dist;          //Расстояние до цели
        /// <summary>
        /// Russian: angle to the target's flight path.
        /// </summary>
        public float Angle;         //Угол до траектории полета цели
    }

    public class BotEnemies
    {
        public List<BotEnemyStats> AllEnemies = new List<BotEnemyStats>();
        public List<BotEnemyStats> EnemiesInFront = new List<BotEnemyStats>();
        public List<BotEnemyStats> EnemiesBehind = new List<BotEnemyStats>();
        
		//цель, выбранная для таранки
		public BotEnemyStats ClosestEnemyInFront;
        public BotEnemyStats ClosestEnemyBehind;

		//ссылка на бота
		private Bot _bot;

        public void Init(Bot bot)
        {
            _bot = bot;
            RefillEnemies();
        }

        /// <summary>
        /// Called on resurrection so ships that respawned become targets again.
        /// </summary>
        public void RefillEnemies()
        {
            AllEnemies.Clear();

            EnemiesInFront.Clear();
            EnemiesBehind.Clear();
            App.PlayersHolder.FillEnemies(AllEnemies, _bot);
        }

        public void Refresh()
        {
            var closestEnemyInFrondDist = float.MaxValue;
            var closestEnemyBehindDist = float.MaxValue;

            ClosestEnemyInFront = null;
            ClosestEnemyBehind = null;
            EnemiesInFront.Clear();
            EnemiesBehind.Clear();

			// Dead ships keep their last Dist and Angle, which is why RefreshShootingTargets
			// checks Dead again.
			AllEnemies.ForEach(e =>
			{
				//Если корабль мертв, перескакиваем дальше.
				//Нет адекватного способа удалить корабль из итератора, поэтому он будет приходить и целью пока не умрет
				if (e.Ship.Dead)
					return;

				//высчитываем подходящую цель для стрельбы
				e.PredictedPos = GetPredictedPosition(e.Ship);

				//растояние до цели
				e.Dist = Vector2.Distance(_bot.PlanarPosition, e.PredictedPos.GetXZ());

				//угол для стрельбы
				e.Angle = -Vector2.SignedAngle(_bot.Ship.transform.forward.GetXZ(), (e.PredictedPos - _bot.Ship.transform.position).GetXZ());

				//заполняем необходимые поля в зависимости от положения цели
				if (e.Angle < 90 && e.Angle > -90)
				{
					EnemiesInFront.Add(e);
					if (e.Dist < closestEnemyInFrondDist)
					{
						closestEnemyInFrondDist = e.Dist;
						ClosestEnemyInFront = e;
					}
				}
				else
				{
					EnemiesBehind.Add(e);
					if (e.Dist < closestEnemyBehindDist)
					{
						closestEnemyBehindDist = e.Dist;
						ClosestEnemyBehind = e;
					}
				}
			});
        }

        private Vector3 GetPredictedPosition(Ship target)
        {
            // Lead equals flight time, planar distance over ball speed, scaled by 0.89. Example:
            // distance 60 at speed 30 gives 2 s, and a target at speed 5 is led by 5*2*0.89=8.9
            // along its heading.
            var time = (_bot.PlanarPosition - target.transform.position.GetXZ()).magnitude / _bot.Ship.Weapon.BallType.GetBallSpeed();
            var movingOffset = target.transform.forward * target.Speed * time * 0.89f;

            return target.transform.position + movingOffset;
        }
    }
}
