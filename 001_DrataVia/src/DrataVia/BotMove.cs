/*
 * Drives a bot ship by making it chase a NavMeshAgent that runs ahead along the navmesh. The agent
 * spawns in front of the ship and moves from waypoint to waypoint. Each Update advances the
 * waypoint chain and measures the angle and distance from the ship to the agent. It holds the
 * agent back when the agent gets too far ahead, then turns these values into a speed level and a
 * steer value for the ship. The first waypoint is picked near the map center; later ones are
 * picked near the chosen enemy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace DrataVia
{
    public class BotMove
    {
        /// <summary>
        /// Created in the constructor; the ship steers toward this agent rather than toward the
        /// waypoint itself.
        /// </summary>
        private NavMeshAgent _agent;
        public NavMeshAgent NavAgent { get { return _agent; } }
        private Transform agentTransform;

        /// <summary>
        /// _prevTarget and _target bound the current leg, and _nextTarget is queued after it.
        /// _targetDist is the leg's planar length, used to decide when to advance.
        /// </summary>
        private Vector3 _prevTarget;
        private Vector3 _target;
        public Vector3 Target { get { return _target; } }
        private Vector3 _nextTarget;
        private float _targetDist;

        private BotMoveConfig _config;
        private Bot _bot;

        private List<Transform> _waypoints;

        /// <summary>
        /// Per-frame values from the ship-to-agent vector: the angle in degrees, the planar
        /// distance, and its forward (Z) and sideways (X) parts in the ship's frame.
        /// </summary>
        private float _courseAngle;
        private float _distToAgent;
        private float _distToAgentProjZ;
        private float _distToAgentProjX;

        private bool _isOnCourse;
        private int _speedIdx;
        private float _steering;

        /// <summary>
        /// Scratch list shared by both waypoint choosers; each clears it before use.
        /// </summary>
        private List<Transform> _fitPointsTemp = new List<Transform>();

        /// <summary>
        /// Places the agent 20 units ahead of the ship along its facing, flattened to height 0. The
        /// agent stays stopped until InitTargets gives it a destination.
        /// </summary>
        public BotMove(Bot bot)
        {
            _config = BotConfig.MoveConfig;
            _bot = bot;

            // agent init
            _agent = UnityEngine.Object.Instantiate(Bootstrapper.ResourcesManager.Load<GameObject>("BotNavAgent")).GetComponent<NavMeshAgent>();
            _agent.transform.parent = _bot.Ship.transform.parent;
            _agent.transform.position = _bot.Ship.transform.position + _bot.Ship.transform.rotation * Vector3.forward * 20;

            agentTransform = _agent.transform;
            _agent.transform.position = new Vector3(_agent.transform.position.x, 0, _agent.transform.position.z);

            _agent.enabled = true;
            _agent.isStopped = true;

            _waypoints = App.MapBattle.BotWaypoints;

            InitTargets();
        }

        /// <summary>
        /// The first leg starts at the agent's spawn point, so _targetDist is measured from the
        /// agent rather than between two waypoints.
        /// </summary>
        private void InitTargets()
        {
            _prevTarget = agentTransform.position;
            _target = ChooseFirstWaypoint().position;
            _nextTarget = ChooseNewWaypoint();

            _agent.SetDestination(_target);
            _agent.isStopped = false;
            _targetDist = Vector2.Distance(agentTransform.position.GetXZ(), _target.GetXZ());
        }

        private void SetNewTarget()
        {
            // The leg length must be measured before _target is overwritten; it becomes the
            // distance between the two waypoints of the new leg.
            _targetDist = Vector2.Distance(_target.GetXZ(), _nextTarget.GetXZ());
            _prevTarget = _target;
            _target = _nextTarget;
            _agent.SetDestination(_target);
            _nextTarget = ChooseNewWaypoint();
        }

        /// <summary>
        /// Order matters. The course angle feeds the distance projections, and UpdateAgent runs
        /// before UpdateIsOnCourse, so it sees the previous frame's on-course flag.
        /// </summary>
        public void Update()
        {
            UpdateTarget();
            CalculateCourseAngle();
            CalculateDistToAgent();
            UpdateAgent();
            UpdateIsOnCourse();
            UpdateSpeedIndex();
            UpdateSteering();
            _bot.Ship.SetSpeed(_speedIdx);
            _bot.Ship.SetSteer(_steering);
        }

        private void UpdateAgent()
        {
            // The agent waits once it is AgentMaxDist (50) or more away from the ship, but only if
            // the ship is on course or the agent is already nearer the target than the ship.
            if (_distToAgent >= _config.AgentMaxDist && (_isOnCourse || _agent.transform.position.PlaneDistSquared(_target) < _bot.botTransform.position.PlaneDistSquared(_target)))
                _agent.isStopped = true;
            else
                _agent.isStopped = false;

            // The agent runs 20% faster than the ship, with a floor of 3: a ship speed of 10 gives
            // 12, and a stationary ship gives 3.
            _agent.speed = Mathf.Max(_bot.Ship.Speed * 1.2f, 3);
        }

        private void UpdateIsOnCourse()
        {
            // The agent counts as on course when it is in front and within CourseRange sideways.
            // With 12, an agent 5 units aside counts and one 13 units aside does not.
            _isOnCourse = _distToAgentProjZ > 0 && _distToAgentProjX > -_config.CourseRange && _distToAgentProjX < _config.CourseRange;
        }

        private void UpdateSpeedIndex()
        {
            var inSectorSpeeds = _isOnCourse ? _config.InSectorDist : _config.OutSectorDist;

            // Takes the first threshold the distance is below, or else the last index. With {0, 2,
            // 6, 13}, a distance of 1 gives 1, 4 gives 2 and 20 gives 3; index 0 is never reached
            // because a distance is never below 0.
            _speedIdx = inSectorSpeeds.Length - 1;
            for (var i = 0; i < inSectorSpeeds.Length; i++)
                if (_distToAgent < inSectorSpeeds[i])
                {
                    _speedIdx = i;
                    break;
                }
        }

        private void UpdateSteering()
        {
            // Off course the gain is ten times higher. At 0.4, any angle past 2.5 degrees gives
            // full lock; on course, 10 degrees gives 0.4.
            var k = _isOnCourse ? 0.04f : 0.4f;
            _steering = Mathf.Clamp(_courseAngle * k, -1, 1);
        }

        private void UpdateTarget()
        {
            // Advances once the agent is within half the leg length of the target: for a 400-unit
            // leg, the switch happens at 200. A zero-length leg advances at once.
            if (_targetDist <= 0f || Vector2.Distance(agentTransform.position.GetXZ(), _target.GetXZ()) < _targetDist * 0.5f)
                SetNewTarget();
        }

        /// <summary>
        /// The next Update recomputes speed and steering and sends them to the ship again.
        /// </summary>
        public void Stop()
        {
            _speedIdx = 0;
            _agent.isStopped = true;
            _bot.Ship.SetSpeed(0);
            _bot.Ship.SetSteer(0);
        }

        /// <summary>
        /// Only resumes the agent; the ship's speed and steering come back on the next Update.
        /// </summary>
        public void Play()
        {
            _agent.isStopped = false;
        }

        private void CalculateCourseAngle()
        {
            // Signed angle in degrees, from -180 to 180, between the ship's planar forward and the
            // direction to the agent; 0 means the agent is straight ahead.
            _courseAngle = -Vector2.SignedAngle(_bot.botTransform.forward.GetXZ(), (agentTransform.position - _bot.botTransform.position).normalized.GetXZ());
        }

        private void CalculateDistToAgent()
        {
            _distToAgent = Vector2.Distance(_bot.PlanarPosition, agentTransform.position.GetXZ());
            // Splits the distance into forward and sideways parts: at 10 units and 30 degrees,
            // forward is about 8.66 and sideways is 5.
            _distToAgentProjZ = _distToAgent * Mathf.Cos(_courseAngle * Mathf.Deg2Rad);
            _distToAgentProjX = _distToAgent * Mathf.Sin(_courseAngle * Mathf.Deg2Rad);
        }

        private Transform ChooseFirstWaypoint()
        {
            _fitPointsTemp.Clear();

            // With no waypoints on the map, the ship's own transform stands in as the target.
            if (_waypoints.Count == 0)
                return _bot.Ship.transform;

            _waypoints.ForEach(p =>
            {
                // Prefers waypoints within 800 planar units of the map center; if none qualify,
                // any waypoint may be chosen.
                if (Vector2.Distance(App.MapBattle.MapCenter.GetXZ(), p.position.GetXZ()) > 800)
                    return;

                _fitPointsTemp.Add(p);
            });

            return _fitPointsTemp.Count > 0 ? _fitPointsTemp.RandomElement() : _waypoints.RandomElement();
        }

        private Vector3 ChooseNewWaypoint()
        {
            // Cases are checked in this order: no waypoints gives the ship's position, a random
            // roll gives any waypoint, no enemy in front or behind gives the map center, and
            // otherwise a point near the chosen enemy is used.
            if (_waypoints.Count == 0)
                return _bot.Ship.transform.position;

            _fitPointsTemp.Clear();

            if (BotConfig.RandomActionChance > 0 && UnityEngine.Random.value < BotConfig.RandomActionChance)
                return _waypoints.RandomElement().position;

            // All three limits are squared distances: a point must lie 150 to 600 units from the
            // bot, and being within 100 units of the enemy counts as a full fit.
            var minPointDist = 150 * 150;
            var maxPointDist = 600 * 600;
            var rangeFromTargetEnemy = 10000;

            var enemies = _bot.Enemies;
            if (enemies.ClosestEnemyInFront == null && enemies.ClosestEnemyBehind == null)
                return App.MapBattle.MapCenter;

            var target = GetTarget();
            if (target == null)
                return _waypoints.RandomElement().position;

            var targetEnemyPos = target.transform.position.GetXZ();

            var minDistFromEnemy = float.MaxValue;
            Transform semiFitPoint = null;
            var botPlanarPos = _bot.PlanarPosition;
            _waypoints.ForEach(p =>
            {
                var pos = p.position;
                // The waypoint already being driven to is left out of the candidates.
                if (pos == _target)
                    return;

                var planarPos = pos.GetXZ();

                var distFromPointToBot = Utils.DistSquared(botPlanarPos, planarPos);

                if (distFromPointToBot < minPointDist || distFromPointToBot > maxPointDist)
                    return;

                var distFromPointToTargetEnemy = Utils.DistSquared(targetEnemyPos, planarPos);

                if (distFromPointToTargetEnemy < rangeFromTargetEnemy)
                {
                    _fitPointsTemp.Add(p);
                    return;
                }

                // Points in range of the bot but more than 100 units from the enemy are only a
                // fallback; the one nearest the enemy wins.
                if (distFromPointToTargetEnemy < minDistFromEnemy)
                {
                    minDistFromEnemy = distFromPointToTargetEnemy;
                    semiFitPoint = p;
                }
            });

            // A random full fit comes first, then the nearest fallback, then any waypoint when no
            // point lay 150 to 600 units from the bot.
            if (_fitPointsTemp.Count > 0)
                return _fitPointsTemp.RandomElement().position;

            if (semiFitPoint != null)
                return semiFitPoint.position;

            return _waypoints.RandomElement().position;
        }

        /// <summary>
        /// Debug drawing raised 7 units above height 0. Yellow shows the current leg. Red shows
        /// ship to agent and agent to target, with a sphere of radius 20 at the agent. Green shows
        /// both queued waypoints joined by a line.
        /// </summary>
        public void DrawGizmo()
        {
            if (_bot.Ship.Dead)
                return;

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(_prevTarget.GetX0Z() + Vector3.up * 7, _target.GetX0Z() + Vector3.up * 7);

            Gizmos.color = Color.red;

            Gizmos.DrawLine(_bot.Ship.transform.position.GetX0Z() + Vector3.up * 7, agentTransform.position.GetX0Z() + Vector3.up * 7);
            Gizmos.DrawSphere(agentTransform.position.GetX0Z() + Vector3.up * 7, 20);
            Gizmos.DrawLine(agentTransform.position.GetX0Z() + Vector3.up * 7, _target.GetX0Z() + Vector3.up * 7);

            Gizmos.color = Color.green;
            Gizmos.DrawCube(_target.GetX0Z() + Vector3.up * 7, Vector3.one * 8);

            Gizmos.DrawCube(_nextTarget.GetX0Z() + Vector3.up * 7, Vector3.one * 8);
            Gizmos.DrawLine(_target.GetX0Z() + Vector3.up * 7, _nextTarget.GetX0Z() + Vector3.up * 7);
        }

        /// <summary>
        /// If only one side has an enemy, that enemy is picked, and the front enemy wins when it is
        /// not farther than the rear one. Otherwise the rear enemy is picked if the front one is
        /// out of weapon range, or over 200 away and more than twice the rear distance. With weapon
        /// range above 300, front 300 and rear 120 give the rear (150 &gt; 120), while front 300
        /// and rear 160 give the front.
        /// </summary>
        private Ship GetTarget()
        {
            var enemies = _bot.Enemies;
            if (enemies.ClosestEnemyBehind == null && enemies.ClosestEnemyInFront == null)
            {
                return null;
            }

            Ship target = null;
            if (enemies.ClosestEnemyBehind == null)
            {
                target = enemies.ClosestEnemyInFront.Ship;
            }
            else if (enemies.ClosestEnemyInFront == null)
            {
                target = enemies.ClosestEnemyBehind.Ship;
            }
            else if (enemies.ClosestEnemyInFront.Dist > enemies.ClosestEnemyBehind.Dist)
            {
                if (enemies.ClosestEnemyInFront.Dist > _bot.Ship.Weapon.MaxDistance)
                {
                    target = enemies.ClosestEnemyBehind.Ship;
                }
                else if (enemies.ClosestEnemyInFront.Dist > 200f)
                {
                    if (enemies.ClosestEnemyInFront.Dist / 2f > enemies.ClosestEnemyBehind.Dist)
                    {
                        target = enemies.ClosestEnemyBehind.Ship;
                    }
                    else
                    {
                        target = enemies.ClosestEnemyInFront.Ship;
                    }
                }
                else
                {
                    target = enemies.ClosestEnemyInFront.Ship;
                }
            }
            else
            {
                target = enemies.ClosestEnemyInFront.Ship;
            }

            return target;
        }

    }

    [Serializable]
    public class BotMoveConfig
    {
        /// <summary>
        /// Speed thresholds used on course and off course; their length sets the number of speed
        /// levels.
        /// </summary>
        public float[] InSectorDist;
        public float[] OutSectorDist;

        /// <summary>
        /// Sideways half-width, in world units, of the band in which the agent counts as on course.
        /// </summary>
        public float CourseRange;

        /// <summary>
        /// Ship-to-agent distance at which the agent may be held back.
        /// </summary>
        public float AgentMaxDist;

    }
}
