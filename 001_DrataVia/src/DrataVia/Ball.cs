/*
 * Pooled cannonball that flies along a precomputed parabola and reacts to what it hits. Fire
 * stores the start point, the direction on the XZ plane and the curve coefficients; Update then
 * places the ball at the position for the elapsed time each frame until the flight time runs out.
 * OnTriggerEnter handles ship hits. For the local player's shots on enemies it counts accuracy and
 * shows damage, and it sends hits for the local player or bots; water and ground contacts spawn
 * effects. OnSpawn and OnDespawn reset timing, collider radius and the sail-hit list so a pooled
 * instance can be fired again.
 */
#region Импорты

using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.Runtime.Entity;
using Warship.Runtime.Utils;
#endregion

namespace DrataVia
{
    public class Ball : BaseObj
    {

        #region Поля

        [SerializeField]
        private Rigidbody body = null;
        [SerializeField]
        private SphereCollider sphere = null;

        /// <summary>
        /// The shooter's ship; cleared on despawn, and a hit arriving while it is null just
        /// despawns the ball.
        /// </summary>
        private Ship ship = null;

        CannonballType type;

        [SerializeField]
        private int _curveDistance = 10000;

        // вид снаряда
        private BallView view = null;

        public bool IsSelf
        {
            get
            {
                return App.PlayersHolder.IsSelf(ship);
            }
        }

        // премиумный снаряд или нет
        private bool premium = false;
        // стартовая точка в проекции на плоскость XZ
        private Vector2 xz0;
        // конечная точка в проекции на плоскость XZ
        private Vector2 xzT;
        // высота стартовой точки
        private float y0;
        // направление движения по плоскости XZ
        private Vector2 dir;
        // длина обжитого пути
        private float xT, yT;
        // длина дуги траектории
        private float d;
        // p - расстояние до гребня параболы
        private float p;
        // итоговое время полёта снаряда
        private float maxTime;
        // скорость полёта снаряда
        private float speed;
        // коэффициенты полинома - уравнения траектории полёта
        //    a * x^2 + b * x
        private float a, b;
        // время, прошедшее со момента выстрела
        private float time = -1;
        // предыдущая позиция для расчёта поворота снаряда
        private Vector3 prevPos;
        // выпущен ли снаряд (выполняется ли Update)
        private bool fired = false;

        /// <summary>
        /// Ships whose sails this ball already hit, so a ball passing through several sail
        /// colliders of one ship is handled once per ship.
        /// </summary>
        private List<Ship> shipSailsHits = new List<Ship>();
        #endregion

        public override int PreSpawn
        {
            get
            {
                return 40;
            }
        }

        #region Pool

        public bool IsTypeSupport
        {
            get
            {
                return type == CannonballType.Support;
            }
        }

        public bool IsTypeNormal
        {
            get
            {
                return type == CannonballType.Normal;
            }
        }

        public bool IsTypeChain
        {
            get
            {
                return type == CannonballType.Chain;
            }
        }

        public bool IsTypeBomb
        {
            get
            {
                return type == CannonballType.Bomb;
            }
        }

        protected override void OnSpawn()
        {
            // The collider is a trigger with gravity off: motion comes only from the position set
            // in Update, and contacts arrive through OnTriggerEnter.
            body.isKinematic = false;
            body.useGravity = false;
            sphere.isTrigger = true;

            // Radius 0 until Fire sets the real size, so an unfired ball has no useful collider.
            sphere.radius = 0;
            this.time = -1;
            fired = false;
            shipSailsHits.Clear();
        }

        protected override void OnDespawn()
        {
            this.ship = null;
            this.view = this.view.DeinitDelayed();
            this.time = -1;
            fired = false;
            this.sphere.radius = 0;
            this.shipSailsHits.Clear();
        }
        #endregion

        #region Методы
        // стреляем
        public void Fire(Ship ship, bool premium, CannonballType type, Vector3 start, Vector3 end, int maxDistance)
        {
            this.ship = ship;
            this.type = type;

            speed = App.Backend.GetBallSpeed(type);

            this.premium = premium;

            if (type == CannonballType.Chain)
            {
                // Chain shot gets a larger collider (0.6) than the other types (0.2).
                sphere.radius = 0.6f;
            }
            else
            {
                sphere.radius = 0.2f;
            }

            view = App.ViewData.SpawnBall(type, this.transform);

            xz0 = new Vector2(start.x, start.z);
            xzT = new Vector2(end.x, end.z);
            // For the curve math the start height is measured to the ball's lower edge, so the
            // trajectory ends with the ball resting on y = 0 rather than its centre.
            y0 = start.y - sphere.radius;

            dir = xzT - xz0;
            xT = dir.magnitude;
            dir = dir.normalized;
            // xT is the horizontal distance to the target; dir becomes a unit vector so that
            // traveled distance maps directly to XZ position.
            yT = end.y - y0;


            if (type == CannonballType.Chain)
            {
                const float desiredMaxHeight = 15f;

                // Chooses b so the apex of the lowered curve reaches desiredMaxHeight, giving
                // chain shot a high arc. The square root requires the lowered start height to be
                // at most 15.
                b = 2 * (desiredMaxHeight - y0 + Mathf.Sqrt(desiredMaxHeight * (desiredMaxHeight - y0))) / maxDistance;
            }
            else
            {
                // Other ammo types get no linear term, so their curve only falls from the start
                // height.
                b = 0.0f;
            }

            // Makes the lowered curve reach zero at maxDistance: y0 + a·D² + b·D = 0. Example with
            // b = 0, y0 = 5 and D = 100: a = -0.0005, and the drop over 100 units is exactly 5.
            a = -y0 / (maxDistance * maxDistance) - b / maxDistance;

            // The real start height is restored for position calculation; with the lowered a, b
            // the centre ends at the radius height at maxDistance.
            y0 = start.y;

            time = 0;
            // Flight ends at twice the time needed to cover the target distance: 50 units at speed
            // 100 gives a 1 s lifetime.
            maxTime = 2 * xT / speed;

            this.transform.position = start;
            prevPos = start;

            fired = true;
            // A point 0.03 s along the curve gives the muzzle direction for the shot effect;
            // support shots spawn no effect.
            var end2 = CalcPosAtTime(0.03f);

            if (type != CannonballType.Support)
            {
                App.ViewData.Effects.SpawnShoot(start, (end2 - start).normalized, false);
            }
        }

        private Vector3 CalcPosAtTime(float time)
        {

            // Traveled distance
            float traveled = speed * time;
            // 2D position on XZ plane
            Vector2 xz = xz0 + dir * traveled;

            // quadratic curve based on traveled distance
            float y = y0 + (a * traveled * traveled) + (b * traveled);

            // Horizontal position grows linearly with traveled distance, and the curve's y is
            // added on top of the real start height.
            return new Vector3(xz.x, y, xz.y);
        }

        protected void Update()
        {
            if (!fired)
            {
                return;
            }

            if(!PhotonNetwork.inRoom)
            {
                Despawn();
            }
            

            prevPos = this.transform.position;
            // The position uses time before it is advanced, so the first frame places the ball
            // exactly at the start.
            this.transform.position = CalcPosAtTime(time);

            // Skipped at time 0, when the previous and current positions are equal and the look
            // direction would be a zero vector.
            if (time > 0)
                this.transform.rotation = Quaternion.LookRotation(this.transform.position - prevPos);

            // проверка на максимальное время полёта
            if (time > maxTime)
                Despawn();

            time += Time.deltaTime;
        }
        
        private void SpawnDamage(Vector3 position, PartType part, CannonballType ammo, Ship _ship)
        {
            // Distance flown on the XZ plane from the firing point, floored to whole units and
            // stored in a short.
            short miss_distance = (short)Mathf.FloorToInt((new Vector2(transform.position.x, transform.position.z) - xz0).magnitude);
            WorldEntity WorldEntity = App.Match.Battle.Actions.World;
            double k = CannonballHelper.GetMainRatio(WorldEntity.Cannonballs, ammo, part);
            double m = CannonballHelper.GetDistanceRatio(WorldEntity.Cannonballs, ammo, ship.Player.PlayerEntity.Ship, miss_distance);
            // The damage factor combines the ratio for ammo type and hit part with the ratio for
            // flight distance.
            k *= m;


            // Only shown: ActionController.Hit counts the hit's damage in the shooter's statistics.
            var shooter = ship.Player.PlayerEntity.Ship;
            // Support ammo scales the shooter's support damage and all other types scale main
            // damage, floored: 40 × 0.75 gives 30.
            int damage = (int)Math.Floor((ammo == CannonballType.Support ? shooter.Support.Damage : shooter.Main.Damage) * k);

            if (App.Match != null)
            {
                App.Match.ShipDamage += damage;
                App.Match.ShipDamageByCannonballType[ammo] += damage;
            }
                // The damage number is shown even when there is no match; only the match totals
                // depend on App.Match.
                App.UI.Indicators.SpawnHitDamage().Init(damage.ToString(), position, _ship, part);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!fired)
            {
                return;
            }
            var sc = other.GetComponent<ShipCollider>();
            if (sc != null)
            {
                // A ball with no shooter cannot be attributed, so it is removed on any ship
                // contact.
                if (ship == null)
                {
                    Despawn();
                    return;
                }
                if (sc.Ship == null)
                {
                    Debug.LogError("sc.Ship == null");
                    Despawn();
                    return;
                }
                // Touching the shooter's own ship is ignored and the ball keeps flying.
                if (sc.Ship == ship)
                    return;
                if (sc.Ship.Player == null)
                {
                    Debug.LogError("sc.Ship.Player == null");
                    Despawn();
                    return;
                }
                if (ship.Player == null)
                {
                    Debug.LogError("Ship.player == null");
                    Despawn();
                    return;

                }
                if (sc.Ship.Dead)
                {
                    Despawn();
                    return;
                }

                // здесь рассчитывается вектор нормали
                Vector3 normal = (prevPos - transform.position);

                bool dontDespawn = false;

                // Accuracy and the damage popup apply only to the local player's shots on living
                // enemy ships; other shots still get effects and may be sent below.
                if (ship.Player.IsSelf && sc.Ship.Player.Team != ship.Player.Team && !sc.Ship.Dead)
                {
                    App.Match.PlayerAccuracy.AddHit();
                    SpawnDamage(transform.position, sc.PartType, type, sc.Ship);
                }

                // Обрабатываем каждое попадание в зависимости от типа доспехов
                switch (sc.PartType)
                {
                    // Корпус
                    case PartType.Hull:
                        // Hull hits fall through to the despawn at the end of the method.
                        App.ViewData.Effects.SpawnHitHulls(this.transform.position, normal, IsTypeBomb);
                        break;
                    // Паруса
                    case PartType.Sail:
                        // если ядро уже отметилось на данном корабле то пропускаем
                        if (shipSailsHits.Contains(sc.Ship))
                            return;
                        shipSailsHits.Add(sc.Ship);

                        App.ViewData.Effects.SpawnHitSails(this.transform.position, normal, IsTypeBomb);
                        // Sail hits let the ball keep flying after the effect and hit report.
                        dontDespawn = true;
                        break;
                    default:
                        // Any part other than hull or sail throws, so the hit is neither sent nor
                        // despawned.
                        throw new Exception(string.Format("Unsupported Part Type \"{0}\"", sc.PartType));
                }

                // Отправку данных по попаданию делаем только если бот или если основное устройство принадлежит игроку
                if (IsSelf || ship.Player.IsBot)
                {
                    // Расчитывается длина пути, пройденного снарядом
                    short miss_distance = (short)Mathf.FloorToInt((new Vector2(transform.position.x, transform.position.z) - xz0).magnitude);

                    if (App.BattleLog) Debug.LogFormat("Sending Hit \"{0}\" \"{1}\" {2} {3} {4}", ship.Player.Name, sc.Ship.Player.Name, sc.PartType, miss_distance, type);
                    try
                    {
                        if (ship.Player.NotBot && ship.PlayerId != App.PlayersHolder.SelfPlayer.Id && IsSelf && sc != null && sc.Ship != ship)
                        {
                             if (type != CannonballType.Support)
                            {
                                Debug.LogError(sc.PartType +  "SHAS HIT");
                            }
                        }
                        // Player ids are narrowed to bytes for the hit action. Any exception from
                        // sending is caught and ignored, and despawn still follows.
                        App.Match.Battle.Actions.Hit(
                        (byte)ship.Player.Id,
                        (byte)sc.Ship.Player.Id,
                        sc.PartType,
                        miss_distance,
                        type);
                    }
                    catch (Exception e) { }
                }

                if (dontDespawn)
                {
                    return;
                }
            }
            else if (other.gameObject.layer == App.LayerWater)
            {
                App.ViewData.Effects.SpawnSplash(this.transform.position, IsTypeNormal || IsTypeBomb);
            }
            else if (other.gameObject.layer == App.LayerGround)
            {
                App.ViewData.Effects.SpawnHitGround(this.transform.position);
            }
            else if (other.gameObject.layer == App.LayerPerimeter)
            {
                // Perimeter contacts show a ground hit but do not despawn; the flight-time limit
                // removes the ball later.
                App.ViewData.Effects.SpawnHitGround(this.transform.position);
                return;
            }
            else if (other.gameObject.layer == App.LayerIgnoreRaycast)
            {
                // Ignore-raycast objects neither show an effect nor stop the ball.
                return;
            }

            // Water, ground, hull hits and any other layer all end the flight here.
            Despawn();
        }
        #endregion

    }
}
