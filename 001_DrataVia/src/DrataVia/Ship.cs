/*
 * Runs one networked warship in a Photon battle: its physics, health, wind, gunfire and death.
 * OnPhotonSpawn resets per-spawn state and reads the owning player id. Exactly one of
 * InitAsSelfShip, InitAsOtherShip or InitAsBotShip then binds a Player, and each goes through
 * CommonInit, which builds stats from the backend and spawns the view. SpeedIndex and steering
 * come from SetSpeed and SetSteer or from the Photon stream, and OnFixedUpdate turns them into
 * force scaled by sail health, speed buff and the match-wide wind. Wind changes travel by RPC from
 * the master client. Damage arrives through SetHealth, healing is spread over server time in
 * Update, and SetDeath and DespawnShip tear the ship down while static events tell listeners.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Warship.Models.Data.Ship;
using Warship.Models.Dummy;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;
using ShipCategory = Warship.PhotonPlugin.Common.ShipCategory;
using CannonballType = Warship.PhotonPlugin.Client.Contracts.Enums.CannonballType;
using PartType = Warship.PhotonPlugin.Client.Contracts.Enums.PartType;
using Broadside = Warship.PhotonPlugin.Client.Contracts.Enums.Broadside;

namespace DrataVia
{
    /// <summary>
    /// The required Rigidbody and ShipWeaponMain are fetched with GetComponent in OnPhotonSpawn, so
    /// the object is also expected to carry a CapsuleCollider, ShipSupportWeapon and ShipCollider.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(ShipWeaponMain))]
    public class Ship : PhotonObj, IPunObservable, ICloneable
    {
        /// <summary>
        /// Upper bound for SpeedIndex in SetSpeed. Forward force grows linearly with the index, so
        /// level 3 pushes three times as hard as level 1, and InitForces divides by 3 so that level
        /// 3 uses the full force term.
        /// </summary>
        public const int MaxSpeedLevel = 3;

        /// <summary>
        /// Applied to every hull renderer by Coloring while the ship touches the opposing team's
        /// sector trigger.
        /// </summary>
        [SerializeField] public Color highlightEnemyColor = Color.red;
        public bool markActive = true; // следит за активацией индикатора pirateHook, так как если пользователь сам выставит круиз, индикатор должен пропасть
        public int islandTorqueSpeed = 7;
        /// <summary>
        /// Read once in OnFixedUpdate and set back to 1 at the end of that step, so a value above 1
        /// set elsewhere lasts a single physics step.
        /// </summary>
        public int islandTorqueFactor = 1;
        /// <summary>
        /// Stays empty until InitColoring runs, and OnTriggerStay ignores all triggers while it is
        /// empty.
        /// </summary>
        private string compareTagString = "";

        /// <summary>
        /// Static and shared by every ship; raised from SetDeath. DespawnShip does not clear it.
        /// </summary>
        public static event EventHandler<EventArgsGeneric<Ship>> ShipDeath;

        /// <summary>
        /// Set by CommonInit and cleared by DespawnShip, so members that read it throw between a
        /// despawn and the next Init call.
        /// </summary>
        public Player Player { get; private set; }
        /// <summary>
        /// Comes from the first element of the instantiation data in OnPhotonSpawn and is not
        /// cleared on despawn.
        /// </summary>
        public int PlayerId { get; private set; }

        /// <summary>
        /// Built by CommonInit and nulled by DespawnShip; Category, ShipName, IsPremium and the
        /// Calc*Progress methods need it.
        /// </summary>
        public ShipDummy Dummy { get; private set; }
        public ShipCategory Category => Dummy.Category;

        /// <summary>
        /// Добавляет корабль к списку
        /// </summary>
        public static EventHandler<EventArgsGeneric<Ship>> ShipSpawned;

        /// <summary>
        /// Удаляет корабль из списка
        /// </summary>
        public static EventHandler<EventArgsGeneric<Ship>> ShipDespawned;

        public static EventHandler<EventArgsGeneric<Ship>> BeforeShipDespawned;

        /// <summary>
        /// Raised only at the end of SetHealth; the gradual healing in DoRestoreHulls and
        /// DoRestoreSails updates the view but does not raise it.
        /// </summary>
        public event EventHandler HealthChanged;

        /// <summary>
        /// Raised on every wind RPC, including the zero vector that StopWind sends.
        /// </summary>
        public event Action<Vector3> WindChanged;

        /// <summary>
        /// Cleared by CommonInit; when it is true for a bot, NetShootGunBall skips the battle-side
        /// shot check.
        /// </summary>
        public bool isFirstTutor;
        public Collision col;

        /// <summary>
        /// Kept apart from the health checks: it becomes true only in SetDeath and false only in
        /// OnPhotonSpawn, so zero hull health alone does not make the ship Dead.
        /// </summary>
        public bool Dead
        {
            get => isDead;
            private set => isDead = value;
        }

        public bool NotDead => !Dead;

        public bool HullDead => HullHealth <= 0;

        public bool NotHullDead => !HullDead;

        public bool SailsDead => SailsHealth <= 0;

        public bool NotSailsDead => !SailsDead;

        public int SailsHealth { get; private set; }
        public int HullHealth { get; private set; }
        /// <summary>
        /// The float cast avoids integer division. For example 250/500 gives 0.5, but 100/500 = 0.2
        /// is raised to 0.3, so damaged sails never cut thrust below 30 %. When sails reach zero,
        /// SetHealth drops SpeedIndex to 0 instead.
        /// </summary>
        public float SailsRate => Mathf.Clamp((float) SailsHealth / SailsHealthMax, 0.3f, 1f);

        /// <summary>
        /// Истина, если корабль - корабль игрока.
        /// </summary>
        public bool IsMine => PhotonNetwork.player.ID == PlayerId;

        public bool NotMine => !IsMine;

        public string PlayerName => Player.Name;
        public int PlayerLevel => Player.Level;
        /// <summary>
        /// Picks the premium gun table in CalcDamageProgress, CalcRangeProgress and
        /// CalcReloadProgress.
        /// </summary>
        private bool GunsMainPrem => Player.GunsMainPrem;
        private bool GunsSupPrem => Player.GunsSupPrem;
        public int Kills => Player.Kills;
        public int Damage => Player.Damage;
        public bool IsPremium => App.Backend.Ships[Dummy.Id].Premium;

        public bool IsEnemyToSelf => Player.IsEnemyToSelf;

        public Ship Killer { get; private set; }

        public string ShipName => Dummy.Name;

        public Transform IndicatorSails => View.indicatorSails;

        public Transform IndicatorHulls => View.indicatorHulls;

        /// <summary>
        /// Measured as velocity magnitude in OnFixedUpdate, and only while the ship is not stopped.
        /// It also scales turning torque.
        /// </summary>
        public float Speed { get; private set; }

        public bool IsEnemy(Ship other)
        {
            return Player.IsEnemy(other.Player);
        }

        public void SetKiller(Ship ship)
        {
            Killer = ship;
        }

        /// <summary>
        /// Only the master client, for a non-bot player outside the tutorial, broadcasts. Because
        /// the RPC targets All, the master applies the change through ChangeWindDirection like
        /// every other client.
        /// </summary>
        private void SetWind(bool isInit = false)
        {
            if (App.TutorialHandler.IsActive) {
                return;
            }

            if (Player == null) {
                return; 
            }

            if (!IsMaster || Player.IsBot) {
                return;
            }

            // Для первого обновления ветра, берем случайное значение влево или вправо, чтобы корабли выровнялись относительно ветра (паруса по диагонали)
            if (isInit)
            { //инициализация направления ветра
                // Range(int, int) excludes the upper bound: 0 or 1, made -1 or 1.
                var randNum = UnityEngine.Random.Range(0, 2) * 2 - 1;
                var windDirection = Vector3.right * randNum;
                PhotonView.RPC("ChangeWindDirection", PhotonTargets.All, windDirection);
            }
            else
            {
                // The angle is uniform over a full turn in radians, and the result is a unit
                // vector on the XZ plane; for example, angle π/2 gives (0, 0, 1).
                var angle = UnityEngine.Random.Range(0, 2 * Mathf.PI);
                var windDirection = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
                PhotonView.RPC("ChangeWindDirection", PhotonTargets.All, windDirection);
            }
        }

        /// <summary>
        /// Sends a zero wind vector. OnFixedUpdate treats zero as no wind and uses a multiplier of
        /// 1.
        /// </summary>
        private void StopWind()
        {
            if (App.TutorialHandler.IsActive) {
                return;
            }

            if (Player == null) {
                return;
            }

            if (!IsMaster || Player.IsBot) {
                return;
            }

            var windDirection = Vector3.zero;
            // Must be set before the RPC, because PhotonTargets.All also delivers to this client,
            // and that delivery reads and clears the flag.
            windStopSent = true;
            PhotonView.RPC("ChangeWindDirection", PhotonTargets.All, windDirection);
        }

        [PunRPC]
        private void ChangeWindDirection(Vector3 dir)
        {
            // Match-wide value written by every ship's RPC and read by every ship in
            // OnFixedUpdate.
            App.Match.windDirection = dir;
            WindChanged?.Invoke(dir);
            if (windStopSent) {
                windStopSent = false;
                return;
            }
            
            // Every received wind change, except the stop this client sent itself, schedules the
            // next change and a later stop on each client that receives it, but SetWind and
            // StopWind only broadcast on the master for a non-bot player, so a single cycle keeps running.
            Boot.WaitTime(WindDirectionChangeDuration, () => SetWind());
            // With the defaults of 45 and 60, the stop arrives 15 Boot.WaitTime units before the
            // next direction change, leaving a calm gap in each cycle.
            Boot.WaitTime(WindInfluenceDuration, StopWind);
        }

        /// <summary>
        /// Objects can be reused, so every per-spawn field is reset here before any Init call.
        /// </summary>
        protected override void OnPhotonSpawn()
        {
            steering = 0;
            inited = false;
            Dead = false;
            body = GetComponent<Rigidbody>();
            Weapon = GetComponent<ShipWeaponMain>();
            capsule = GetComponent<CapsuleCollider>();
            Killer = null;
            SupportWeapon = GetComponent<ShipSupportWeapon>();
            shipCollider = GetComponent<ShipCollider>();
            // -1 is below any non-negative health, so DoRestoreHulls and DoRestoreSails return at
            // once until RestoreHulls or RestoreSails sets a real target.
            restoreHullsTarget = -1;
            restoreSailsTarget = -1;
            speedBuffEnd = -1;
            speedBuffFactor = 1f;
            shipCollider.SetShip(this);
            shipCollider.SetPartType(PartType.Hull);
            // Runs before Player is set; StopSails tolerates a null Player, but FullStop needs
            // body, which is why body is fetched above.
            StopShip();

            // If the data is missing, only an error is logged and PlayerId keeps its previous
            // value; a non-int first element makes the unboxing cast throw.
            if (PhotonView.instantiationData != null && PhotonView.instantiationData.Length > 0)
                PlayerId = (int) PhotonView.instantiationData[0];
            else
                Debug.LogError("No player id provided via instantiation data");

            // Player and Dummy are not set yet when this fires; they arrive with a later Init
            // call.
            ShipSpawned?.SafeRaise(this, new EventArgsGeneric<Ship>(this));
        }

        protected override void OnPhotonDespawn()
        {
            BeforeShipDespawned?.SafeRaise(this, new EventArgsGeneric<Ship>(this));
        }

        /// <summary>
        /// The tear-down order matters: stop motion and sails while Player is still set, release
        /// views and indicators, then clear this ship's own subscribers so a reused object does not
        /// call old listeners; the static events shared by all ships keep theirs. ShipDespawned is
        /// raised last.
        /// </summary>
        public void DespawnShip()
        {
            // Pairs with the Init in InitAsSelfShip, which likewise runs only for the player's own
            // ship.
            if (windSparksSpawner != null && Player.IsSelf) {
                windSparksSpawner.DeInit();
            }

            if (shipRockingAnimator != null)
                shipRockingAnimator.StopPlayback();
            inited = false;
            restoreHullsTarget = -1;
            restoreSailsTarget = -1;
            StopShip();
            Player = null;
            Dummy = null;

            if (shipAudio != null) {
                shipAudio.Deinit();
            }

            if (Weapon != null)
                Weapon.Deinit();
            if (SupportWeapon != null)
                SupportWeapon.Deinit();
            sails = null;
            if (View != null)
                View = View.Deinit();
            if (sectors != null)
                sectors = sectors.Deinit();
            if (indicatorImages != null)
                indicatorImages.Deinit();
            if (indicatorTexts != null)
                indicatorTexts.Deinit();
            if (animDeath != null)
                animDeath = animDeath.Deinit();

            if (body != null) {
                body.velocity = Vector3.zero;
                body.inertiaTensor = Vector3.one;
                body.inertiaTensorRotation = Quaternion.identity;
            }

            steering = 0;

            if (HealthChanged != null) {
                foreach (var del in HealthChanged.GetInvocationList()) {
                    HealthChanged -= del as EventHandler;
                }
            }

            if (WindChanged != null) {
                foreach (var del in WindChanged.GetInvocationList()) {
                    WindChanged -= del as Action<Vector3>;
                }
            }

            ShipDespawned?.SafeRaise(this, new EventArgsGeneric<Ship>(this));
        }

        /// <summary>
        /// Publishes flag and sail skin as Photon custom properties before CommonInit, which reads
        /// them back through player.ReadProps; remote clients get them once the properties
        /// propagate.
        /// </summary>
        public void InitAsSelfShip(Player player)
        {
            PhotonNetwork.player.SetCustomProperties(new Hashtable {
                { "ship_flag", (int) BackendEx.GetShipFlag(player.PlayerEntity.Ship.Id) },
                { "ship_sails", (int) BackendEx.GetShipSkin(player.PlayerEntity.Ship.Id) }
            });
            // false arms the SpeedIndex setter, so the first nonzero speed outside a tutorial
            // scene hides the pirateHook indicator.
            markActive = false;
            CommonInit(player);
            body.interpolation = RigidbodyInterpolation.Interpolate;
            // Must follow CommonInit, because InitForces reads the mass, drag and angular drag
            // that CommonInit puts on the body.
            InitForces();
            Speed = 0;
            App.SectorsView.Deinit();
            Weapon.Deinit();
            Weapon.Init(this, View.guns);
            sectors = App.SectorsView.Init(Weapon);
            var hp = $"{HullsHealthMax}/{HullsHealthMax}";
            App.UI.HullSails.SetHull(1, hp);
            var sp = $"{SailsHealthMax}/{SailsHealthMax}";
            App.UI.HullSails.SetSail(1, sp);
            App.ShipCamera.Init(transform, View.camFrontDist, 10f, Dummy.Main.MaxRange, View.shipHeightMax);
            shipAudio.PlayAmbient();
            // true gives an initial wind along plus or minus X; SetWind does nothing unless this
            // client is master.
            SetWind(true);
            if (windSparksSpawner != null && Player.IsSelf) {
                windSparksSpawner.Init(this);
            }
        }

        /// <summary>
        /// Used for remote ships: motion arrives through OnPhotonSerializeView, so no interpolation
        /// is used, and StartShip lets SetSpeed accept the streamed values.
        /// </summary>
        public void InitAsOtherShip(Player player)
        {
            if (player == null) {
                Debug.LogError("PLAYER NULL!");
                return;
            }

            CommonInit(player);
            body.interpolation = RigidbodyInterpolation.None;
            indicatorImages = App.UI.Indicators.SpawnShipImages().Init(this);
            indicatorTexts = App.UI.Indicators.SpawnShipTexts().Init(this);
            StartShip();
        }

        /// <summary>
        /// Bots are simulated locally like the player's own ship (interpolation, forces, guns) but
        /// get the world-space indicators of a remote ship.
        /// </summary>
        public void InitAsBotShip(Player player)
        {
            CommonInit(player);
            body.interpolation = RigidbodyInterpolation.Interpolate;
            indicatorImages = App.UI.Indicators.SpawnShipImages().Init(this);
            indicatorTexts = App.UI.Indicators.SpawnShipTexts().Init(this);
            InitForces();
            Speed = 0;
            Weapon.Init(this, View.guns);
        }

        /// <summary>
        /// Called separately from the Init methods; while the tutorial is active, it does nothing
        /// until CurrentStep reaches 16.
        /// </summary>
        public void InitSupportWeapon() {
            if ((App.TutorialHandler.IsActive && (int) App.TutorialProgress.CurrentStep < 16)) { //тренировка пушек борта в тутор
                return;
            }

            SupportWeapon.Init(this, View.guns);
        }

        private void InitForces()
        {
            // If a drag model removes drag·fixedDeltaTime of the velocity each step, this force
            // balances at Dummy.Sail.MaxSpeed when SpeedIndex is 3, sails are full and the
            // wind/buff factor is 1.
            forwardForce = (float) ((1.0 / 3.0) * Dummy.Sail.MaxSpeed * (body.mass * body.drag / (1f - body.drag * Time.fixedDeltaTime)));
            // Under the same angular-drag model, with steering 1 at Speed = MaxSpeed, the steady
            // yaw rate is 2π / (TurnTime/1000) radians per second; for example, TurnTime 20000
            // gives one full turn in 20 s.
            steerForce = 2f * Mathf.PI / (float)(Dummy.Handweel.TurnTime / 1000f * Dummy.Sail.MaxSpeed) * (body.angularDrag / (1f - body.angularDrag * Time.fixedDeltaTime));
        }

        /// <summary>
        /// Shared setup for all three Init paths: binds the player, loads stats, configures the
        /// rigidbody and spawns the view. inited is set only at the end, so Update skips TiltView
        /// and healing until View exists.
        /// </summary>
        private void CommonInit(Player player)
        {
            isFirstTutor = false;
            Player = player;
            Dummy = App.Backend.BuildShipDummy(Player.PlayerEntity.Ship);
            body.useGravity = false;
            body.isKinematic = false;
            body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
            // Backend mass divided by 1000 with a floor of 0.2; for example, 2500 gives 2.5, while
            // 150 gives 0.15, which is raised to 0.2.
            float mass = (float) Dummy.Mass / 1000f;
            if (mass < 0.2) mass = 0.2f;
            body.mass = mass;
            body.drag = (float)Dummy.SpeedReaction;
            body.angularDrag = (float)Dummy.TurnReaction;
            HullsHealthMax = Dummy.Hull.Health;
            SailsHealthMax = Dummy.Sail.Durability;
            HullHealth = HullsHealthMax;
            SailsHealth = SailsHealthMax;
            // The view is spawned under shipSlot and bound to this ship; later code (capsule
            // sizing, sails, InitColoring) reads from it.
            View = App.ViewData.SpawnBattleShip(Dummy.Template, shipSlot).Init(this);
            player.ReadProps();
            View.SetFlag(player.ShipFlag);
            try {
                View.SetSailsSkin(player.ShipSails);
            } catch {
            }
            //ошибки при спавнвйке корабля у которого еще нет этих проперти
            //видимо в матч прилетают комнаты чуть раньше, чем установятся проперти
            //при первом спавне корабля такая ошибка выскакивает всегда
            sails = View.ShipSails;
            // The delayed re-read is skipped if the ship died or was despawned in the meantime,
            // because DespawnShip clears Player and View.
            Boot.WaitTime(3f, () => {
                if (this.Dead || Player == null || View == null) {
                    return;
                }

                player.ReadProps();
                View.SetFlag(player.ShipFlag);
                View.SetSailsSkin(player.ShipSails);
                sails = View.ShipSails;
            });
            capsule.center = View.Capsule.center;
            // The physical collider copies the view's capsule but is 1.3 times wider, so for
            // example a view radius of 2 gives 2.6.
            capsule.radius = View.Capsule.radius * 1.3f;
            capsule.height = View.Capsule.height;
            capsule.isTrigger = false;

            
            // The island trigger follows the enlarged capsule and is twice its radius and height,
            // so it overlaps before the hulls touch.
            if (islandRotateCollider != null) {
                islandRotateCollider.isTrigger = true;
                islandRotateCollider.center = capsule.center;
                islandRotateCollider.radius = capsule.radius * 2f;
                islandRotateCollider.height = capsule.height * 2f;
                islandRotateCollider.direction = capsule.direction;
            }

            if (player.IsSelf) {
                gameObject.name = gameObject.name + "_Self";
            }

            // Only non-self ships get the spawn effect and start the rocking playback here.
            if (!player.IsSelf) {
                OnSpawned();
            }

            steering = 0;
            if (shipRockingAnimator != null) {
                shipRockingAnimator.Play("Idle");
                shipRockingAnimator.SetFloat("Speed", 0);
            } else {
                Debug.LogError("shipRockingAnimator = null!");
            }

            InitColoring(); //раскраска для полтутора фигни
            inited = true;
        }

        public void NetShootGunBall(Vector3 start, Vector3 end, int maxDistance, CannonballType type,
            Broadside sector)
        {
            // Бот для обучения по техническим причинам стреляет без автонаводки, поэтому вычисляем дистанцию до цели на клиенте
            // и отправляем всем клиентам, которые спавнят ядро без двойного вычисления попадания.
            if ((isFirstTutor) && (Player.IsBot)) //первый бой в обучении, стрельба ботом без рассчета
            {
                PhotonView.RPC("RpcShootGunBall", PhotonTargets.All, start, end, maxDistance, (byte) type);
                return;
            }

            // Battle.Actions.Shoot decides whether the shot is allowed; when it returns false,
            // nothing is sent and accuracy is not counted.
            if (App.Match.Battle.Actions.Shoot((byte) Player.Id, sector, type)) {

                if (Player.IsSelf) {
                    App.Match.PlayerAccuracy.AddShoot();
                }
                
                PhotonView.RPC("RpcShootGunBall", PhotonTargets.All, start, end, maxDistance, (byte) type);
                if (type == CannonballType.Bomb)
                    App.UI.Battle.SetBombs(Player.ActorEntity.Ammo.Bomb);
            }
        }

        [PunRPC]
        public void RpcShootGunBall(Vector3 start, Vector3 end, int maxDistance, byte type)
        {
            var cannonballType = (CannonballType) type;
            if (cannonballType == CannonballType.Support)
                shipAudio.PlaySupportShot();
            else
                shipAudio.PlayShot();
            // Runs on every client, including the shooter, so each one plays the sound and
            // simulates its own cannonball from the same start, end and range.
            Boot.Spawn<Ball>().Fire(this, true,
                cannonballType,
                start,
                end, maxDistance);
        }

        /// <summary>
        /// Throws for any part other than Hull or Sail, while SetHealth ignores such parts
        /// silently.
        /// </summary>
        public int GetHealth(PartType part)
        {
            switch (part) {
                case PartType.Hull:
                    return HullHealth;
                case PartType.Sail:
                    return SailsHealth;
                default:
                    throw new Exception($"Unknown Part Type \"{part}\"");
            }
        }

        public void SetHealth(Ship attacker, PartType partType, int health)
        {
            switch (partType) {
                case PartType.Hull:
                    // Keeps the remaining heal amount during a restore. For example, at health 40
                    // with target 70 (30 to go), a hit to 25 moves the target to 25 + 70 − 40 =
                    // 55, still 30 to go.
                    if (restoreHullsTarget > HullHealth)
                        restoreHullsTarget = health + restoreHullsTarget - HullHealth;
                    HullHealth = Mathf.Min(health, HullsHealthMax);
                    break;
                case PartType.Sail:
                    if (restoreSailsTarget > SailsHealth)
                        restoreSailsTarget = health + restoreSailsTarget - SailsHealth;
                    SailsHealth = Mathf.Min(health, SailsHealthMax);
                    break;
            }

            // Dead sails drop SpeedIndex to 0, which removes forward force in OnFixedUpdate.
            if (SailsDead)
                StopSails();

            UpdateViewHealth();
            // The hit-direction marker appears only on the player's own ship, and only for damage
            // from another ship.
            if (Player != null && Player.IsSelf && attacker != null && attacker.PlayerId != PlayerId) {
                UpdateDamageDirection(attacker);
            }

            HealthChanged?.SafeRaise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Pushes health ratios to the 3D view and then to either the HUD (own ship) or the
        /// world-space indicators (every other ship, bots included).
        /// </summary>
        private void UpdateViewHealth()
        {
            var hullRatio = (float) HullHealth / HullsHealthMax;
            var sailsRatio = (float) SailsHealth / SailsHealthMax;
            View.SetHullsRatio(hullRatio);
            View.SetSailsRatio(sailsRatio);
            
            if (Player != null && Player.IsSelf) {
                var hp = $"{HullHealth}/{HullsHealthMax}";
                var sp = $"{SailsHealth}/{SailsHealthMax}";
                App.UI.HullSails.SetHull(hullRatio, hp);
                App.UI.HullSails.SetSail(sailsRatio, sp);
            } else {
                indicatorImages.SetHealth(hullRatio, sailsRatio);
            }
        }

        /// <summary>
        /// Gives a signed angle between the flattened camera forward and the direction to the
        /// attacker.
        /// </summary>
        private void UpdateDamageDirection(Ship attacker)
        {
            var shipToAttacker = (attacker.transform.position - transform.position).normalized;
            var shipViewAngle = Camera.main.transform.forward;
            shipViewAngle.y = 0;
            var angle = Vector3.Angle(shipViewAngle, shipToAttacker);
            // The sign comes from the y of the cross product. For example, with the camera looking
            // along +Z, an attacker on +X gives -90 and one on -X gives +90.
            if (Vector3.Cross(shipToAttacker, shipViewAngle).y < 0) {
                angle = -angle;
            }

            App.UI.DamageDirection.Damage(angle);
            App.UI.Battle.ShowDamage();
        }

        /// <summary>
        /// Times are in PhotonNetwork.ServerTimestamp milliseconds, and the rate is health per
        /// millisecond. For example, 100 over 5000 gives 0.02, so a 250 ms gap heals 5. The
        /// immediate DoRestoreHulls catches up if startTime is already in the past.
        /// </summary>
        public void RestoreHulls(int startTime, int duration, int amount)
        {
            restoreHullsLast = startTime;
            restoreHullsEnd = startTime + duration;
            restoreHullsSpeed = (float) amount / duration;
            restoreHullsTarget = HullHealth + amount;
            DoRestoreHulls();
        }

        public void RestoreSails(int startTime, int duration, int amount)
        {
            restoreSailsLast = startTime;
            restoreSailsEnd = startTime + duration;
            restoreSailsSpeed = (float) amount / duration;
            restoreSailsTarget = SailsHealth + amount;
            DoRestoreSails();
        }

        public void BuffSpeed(int startTime, int duration, int amount) {
            // Percent to factor: amount 20 gives 1.2. OnFixedUpdate adds it to the wind multiplier
            // minus 1.
            speedBuffFactor = 1f + amount / 100f;
            // A new buff disposes the previous timer before replacing the field, so an earlier
            // timer cannot reset the factor to 1 before the later buff ends.
            _buffTimer?.Dispose();
            this._buffTimer = Observable.Timer(TimeSpan.FromMilliseconds(duration))
                                              .Subscribe(_ => { speedBuffFactor = 1f; });
        }

        private void DoRestoreHulls()
        {
            if (HullHealth >= restoreHullsTarget)
                return;
            // Clamping to the end time makes the last step land on the full amount, and later
            // calls then see a delta of 0.
            var currentTime = Mathf.Min(PhotonNetwork.ServerTimestamp, restoreHullsEnd);
            var delta = currentTime - restoreHullsLast;
            // When the gain rounds down to zero, restoreHullsLast is kept so the time adds up over
            // later frames.
            var newHullHealth = Mathf.Min(HullsHealthMax, Mathf.RoundToInt(HullHealth + delta * restoreHullsSpeed));
            // At 0.006 per ms, a 16 ms frame adds 0.096, which rounds to no change. After about 84
            // ms the gain is 0.504, which rounds up by 1.
            if (newHullHealth == HullHealth && currentTime < restoreHullsEnd)
                return;
            HullHealth = newHullHealth;
            restoreHullsLast = currentTime;
            UpdateViewHealth();
            // The target is cleared only at full health; if the target is reached below maximum,
            // the first check above stops further calls.
            if (HullHealth == HullsHealthMax)
                restoreHullsTarget = -1;
        }

        /// <summary>
        /// Same steps as DoRestoreHulls, applied to the sail fields.
        /// </summary>
        private void DoRestoreSails()
        {
            if (SailsHealth >= restoreSailsTarget)
                return;
            var currentTime = Mathf.Min(PhotonNetwork.ServerTimestamp, restoreSailsEnd);
            var delta = currentTime - restoreSailsLast;
            var newSailsHealth = Mathf.Min(SailsHealthMax, Mathf.RoundToInt(SailsHealth + delta * restoreSailsSpeed));
            if (newSailsHealth == SailsHealth && currentTime < restoreSailsEnd)
                return;
            SailsHealth = newSailsHealth;
            restoreSailsLast = currentTime;
            UpdateViewHealth();
            if (SailsHealth == SailsHealthMax)
                restoreSailsTarget = -1;
        }

        /// <summary>
        /// Called every frame from Update once the ship is inited.
        /// </summary>
        private void UpdateConsumables()
        {
            DoRestoreHulls();
            DoRestoreSails();
        }

        public void OnCollided()
        {
            // Allows at most one effect per 3 seconds; collisions at t = 10, 11 and 13.5 produce
            // effects at 10 and 13.5 only.
            if (Time.time - time < TIME_BETWEEN_EFFECTS)
                return;
            //Create a particle's effect 
            time = Time.time;
            App.ViewData.Effects.SpawnShipCollideEffect(transform.position, Vector3.zero);
        }

        private void OnSpawned()
        {
            App.ViewData.Effects.SpawnShipSpawnedEffect(transform.position, Vector3.zero);
            if (shipRockingAnimator != null) {
                shipRockingAnimator.StartPlayback();
                shipRockingAnimator.SetFloat("Speed", 0);
            }
        }

        /// <summary>
        /// Hide zeroes motion and disposes the buff timer. animDeath is kept so DespawnShip can
        /// deinit it, and the static ShipDeath event fires last.
        /// </summary>
        public void SetDeath()
        {
            Dead = true;
            animDeath = App.SpawnAnimShipDeath().Init(transform.position, transform.rotation, this);
            Hide();
            ShipDeath?.SafeRaise(this, new EventArgsGeneric<Ship>(this));
        }

        /// <summary>
        /// stopped gates SetSpeed, SetSteer and OnFixedUpdate; OnPhotonSpawn and StopShip set it.
        /// </summary>
        public void StartShip()
        {
            stopped = false;
        }

        public void StopShip()
        {
            FullStop();
            stopped = true;
        }

        private void FullStop()
        {
            StopSails();
            body.velocity = Vector3.zero;
            body.inertiaTensor = Vector3.one;
            body.inertiaTensorRotation = Quaternion.identity;
        }

        private void StopSails()
        {
            SpeedIndex = 0;
            // Called directly because the SpeedIndex setter skips the sails when the ship is Dead
            // or SailsDead, which are the very cases that reach StopSails.
            if (sails != null)
                sails.SetSpeedIndex(SpeedIndex);
            if (Player?.IsSelf ?? false)
                App.UI.Battle.SetSpeedMode(SpeedIndex);
        }

        /// <summary>
        /// Used on death; hides the pirateHook indicator, stops the body and disables the
        /// indicators, and the object is left in place for DespawnShip.
        /// </summary>
        public void Hide()
        {
            App.UI.pirateHook.SetActive(false);
            FullStop();
            Disable();

            if (indicatorImages != null)
                indicatorImages.Disable();
            if (indicatorTexts != null)
                indicatorTexts.Disable();

            _buffTimer?.Dispose();
        }

        private void TiltView()
        {
            View.transform.localPosition = Vector3.zero;
            // Rolls the hull view by steering·tiltMax while moving and rolls the guns the opposite
            // way; for example, steering 1 with tiltMax 10 aims at 10° and -10°, eased by
            // tiltSpeed·deltaTime each frame.
            View.transform.localRotation = Quaternion.Lerp(View.transform.localRotation,
                Quaternion.Euler(0f, 0f, steering * View.tiltMax * (SpeedIndex > 0 ? 1 : 0)),
                View.tiltSpeed * Time.deltaTime);
            View.guns.localRotation = Quaternion.Lerp(View.guns.localRotation,
                Quaternion.Euler(0f, 0f, -1 * steering * View.tiltMax * (SpeedIndex > 0 ? 1 : 0)),
                View.tiltSpeed * Time.deltaTime);
        }

        /// <summary>
        /// Also called from OnPhotonSerializeView with streamed values; a null Player or a stopped
        /// ship ignores the call.
        /// </summary>
        public void SetSpeed(int speed)
        {
            if (Player == null) {
                return;
            }

            if (Player.IsBot && speed != _speed) {
                _speed = speed;
            }

            if (stopped) return;
            // Out-of-range input is clamped: 5 becomes 3 and -1 becomes 0.
            SpeedIndex = Mathf.Clamp(speed, 0, MaxSpeedLevel);

            if (Player?.IsSelf ?? false)
                App.UI.Battle.SetSpeedMode(SpeedIndex);
        }

        public void SetSteer(float steer)
        {
            if (stopped)
                return;
            steering = steer;
        }

        /// <summary>
        /// Only runs after CommonInit has finished, since TiltView needs View.
        /// </summary>
        private void Update()
        {
            if (!inited)
                return;
            TiltView();
            UpdateConsumables();
        }

        [SerializeField] private ShipAudio shipAudio;
        [SerializeField] private CapsuleCollider islandRotateCollider;
        [SerializeField] private GameObject windSparks;
        /// <summary>
        /// Parent under which CommonInit spawns the ship view.
        /// </summary>
        [SerializeField] private Transform shipSlot;
        private Rigidbody body;
        private IShipSails sails;
        private SectorsView sectors;
        private UIShipIndicatorImages indicatorImages;
        private UIShipIndicatorTexts indicatorTexts;
        private AnimShipDeath animDeath;

        private float forwardForce;
        private float steerForce;
        private float steering;
        private CapsuleCollider capsule;
        private ShipCollider shipCollider;

        [SerializeField] private Animator shipRockingAnimator;

        /// <summary>
        /// Per-part healing state: Last is the server time already counted, End is when the heal
        /// stops, Speed is health per ms and Target is the absolute goal (-1 for none).
        /// </summary>
        private int restoreHullsLast;
        private int restoreHullsEnd;
        private float restoreHullsSpeed;
        private int restoreHullsTarget;

        private int restoreSailsLast;
        private int restoreSailsEnd;
        private float restoreSailsSpeed;
        private int restoreSailsTarget;

        private int speedBuffEnd;
        /// <summary>
        /// 1 when no buff is active; the UniRx timer in BuffSpeed puts it back to 1.
        /// </summary>
        private float speedBuffFactor;

        private IDisposable _buffTimer;

        /// <summary>
        /// Time.time of the last collision effect, used by OnCollided's throttle.
        /// </summary>
        private float time;
        private int _speed;

        [Header("Wind")]
        [SerializeField] private float UpwindMultiplayer = -0.2f;
        [SerializeField] private float DownwindMultiplayer = +1.0f;       
        [SerializeField] private int WindInfluenceDuration = 45;
        [SerializeField] private int WindDirectionChangeDuration = 60;
        /// <summary>
        /// Set only on the client that sent the stop, and cleared when that stop comes back.
        /// </summary>
        private bool windStopSent;

        /// <summary>
        ///     Индекс скорости, который определяет, с какой скоростью будет двигаться корабль.
        /// </summary>
        public int SpeedIndex {
            get => speedIndex;
            // The sails follow the index only while the ship is alive and its sails have health.
            set {
                speedIndex = value;
                if (sails != null && NotDead && NotSailsDead) {
                    sails.SetSpeedIndex(speedIndex);
                }

                // Counts the first real speed change after InitAsSelfShip in PlayerPrefs
                // "InGameTutor" across sessions; in a scene whose name contains "Tutorial",
                // markActive stays false and this check repeats.
                if ((speedIndex > 0) && (!markActive)) {
                    if (SceneManager.GetActiveScene().name.Contains("Tutorial")) {
                        return;
                    }

                    markActive = true;
                    string keyLevel = "InGameTutor";
                    int temp = PlayerPrefs.GetInt(keyLevel, 0);
                    temp++;
                    PlayerPrefs.SetInt(keyLevel, temp);
                    App.UI.pirateHook.SetActive(false);
                }
            }
        }

        public ShipWeaponMain Weapon { get; private set; }

        public ShipSupportWeapon SupportWeapon { get; private set; }

        public int SailsHealthMax { get; private set; }

        public int HullsHealthMax { get; private set; }

        public ShipView View { get; private set; }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares Player, View, body and the current event
        /// delegates with this ship.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting) {
                stream.SendNext(SpeedIndex);
                // Steering goes out cast to int, so any value between -1 and 1 arrives as 0; only
                // full lock survives.
                stream.SendNext((int) steering);
            } else {
                SetSpeed((int) stream.ReceiveNext());
                // Must read in the write order. Speed goes through SetSpeed and respects stopped,
                // but steering is written directly and bypasses it.
                steering = (int) stream.ReceiveNext();
            }
        }

        [Space]
        [SerializeField] private WindSparksSpawner windSparksSpawner;
        
        private List<WindSpark> sparks;

        private bool isDead;
        private bool inited;
        private bool stopped;
        private int speedIndex;

        /// <summary>
        /// Taken from the first LOD's shared material and used by Tmr to undo the highlight.
        /// </summary>
        private UnityEngine.Color hullOldColor;
        private double TimeEndColoring;
        private Renderer[] hull;
        private const float TIME_BETWEEN_EFFECTS = 3f;

        /// <summary>
        /// Requires at most five LOD children, each with a child named "hull", or the array write
        /// or the GetComponent call throws.
        /// </summary>
        private void InitColoring() {
            hull = new Renderer[5];
                                                   
            for (var i = 0; i < View.lods.childCount; i++) {
                Transform ship = View.lods.GetChild(i).Find("hull");
                
                hull[i] = ship.GetComponent<Renderer>();
                
            }
            //Находим hull и в переменных сохраняем renderer и пртвоначальный цвет
            hullOldColor = hull[0].sharedMaterial.color;
            
            // Picks the other team's tag: Team 0 gives "SectorViewTeam1" and any other team gives
            // "SectorViewTeam0".
            int team;
            
            if (Player.Team == 0) {
                team = 1;
            } else {
                team = 0;
            }
            
            compareTagString = "SectorViewTeam" + team;
            
        }

        /// <summary>
        /// Fires each physics step while overlapping, so the highlight keeps being renewed.
        /// </summary>
        private void OnTriggerStay(Collider col) {
            if (!compareTagString.Equals("") && col.CompareTag(compareTagString)) {
                Coloring();
            }
        }

        /// <summary>
        /// Only collisions with that layer trigger the effect and are stored in col.
        /// </summary>
        void OnCollisionEnter(Collision _col) {
            if (_col.gameObject.layer.Equals(13)) { // layer = 13
                OnCollided();
                col = _col;
            }
        }

        private void Coloring() { //метод раскраски корабля
            foreach (var VARIABLE in hull) {
                if (VARIABLE != null) {
                    VARIABLE.material.color = highlightEnemyColor;
                }
            }
            
            // Each call pushes the end 0.1 s ahead, so the highlight fades about 0.1 s after the
            // last overlap.
            TimeEndColoring = Time.time + COLORING_TIME; //определяем время конца подсвечивания
            
            // The repeating timer is started once and then reused for later highlights.
            if (IsInvoking("Tmr")) {
                return;
            }
            
            InvokeRepeating("Tmr", 0f, 0.1f); //тикающий метод
        }

        /// <summary>
        /// Ticks every 0.1 s and restores the original colour once TimeEndColoring has passed.
        /// </summary>
        private void Tmr() {
            if (TimeEndColoring < Time.time) {
                foreach (var VARIABLE in hull) {
                    if (VARIABLE != null) {
                        VARIABLE.material.color = hullOldColor; //обратно закрашивается в первоначальный цвет
                    }
                }
                
            }
        }

        /// <summary>
        /// Only the player's own ship owns a SectorsView, so other ships ignore this.
        /// </summary>
        public void SectorChanged()
        {
            if (Player.IsSelf) {
                sectors?.OnSectorChanged();
            }
        }

        public void WeaponChangedState()
        {
            if (Player.IsSelf) {
                if (sectors != null)
                    sectors.OnTarget = false;
            }
        }
        
        private const double COLORING_TIME = 0.1f; //секунды подсвечивания для индикаторов врага на корабле

        /// <summary>
        /// Not a Unity message name, so other code must call it each physics step.
        /// </summary>
        public void OnFixedUpdate()
        {
            if (stopped)
                return;
            Speed = body.velocity.magnitude;

            if (shipRockingAnimator != null) {
                shipRockingAnimator.SetFloat("Speed", Speed);
            }

            float windMultiplayer = 1.0f;
            Vector3 windDirection = App.Match.windDirection;
            Vector3 shipForwardDirection = transform.forward;

            if (windDirection != UnityEngine.Vector3.zero) {
                // The angle is in radians: 0 when heading along windDirection, π when heading into
                // it.
                float windAngle = Vector3.Angle(shipForwardDirection, windDirection) * UnityEngine.Mathf.PI / 180f;
                // With the defaults, cos(θ/2) gives 2.0 downwind, 0.8 upwind and about 1.65 at θ =
                // π/2 (0.8 + 1.2·0.707).
                windMultiplayer = 1.0f + UpwindMultiplayer + (DownwindMultiplayer - UpwindMultiplayer) * UnityEngine.Mathf.Cos(windAngle * 0.5f);
            }

            if (IsMine) {
                App.UI?.Battle?.WindIndicators?.SetWind(Vector3.Dot(windDirection, shipForwardDirection));
            }

            // Force = forwardForce × SpeedIndex × sail rate × (buff + wind − 1); for example, with
            // no buff and downwind, the last factor is 2, and into the wind it is 0.8.
            body.AddForce(shipForwardDirection * forwardForce * SpeedIndex * SailsRateSpeed() * (speedBuffFactor + windMultiplayer - 1f));

            // Следующие строчки усиливают способность сдвигать корабли при столкновении с островом, если скорость корабля меньше 1
            float s;
            // Torque scales with speed, so a stopped ship cannot turn; a factor above 1 stands in
            // for speed near islands.
            if ((Speed < 1.0f) && (islandTorqueFactor > 1))
                s = islandTorqueFactor * 1.0f;
            else
                s = Speed;
            body.AddTorque(0f, s * steering * steerForce, 0f, ForceMode.Acceleration);
            islandTorqueFactor = 1;
        }
    
        /// <summary>
        /// Applies torque directly, without the stopped check or speed scaling used in
        /// OnFixedUpdate.
        /// </summary>
        public void Tutorial_Rotate(float tutorSteering) {
            body.AddTorque(0f, tutorSteering * steerForce, 0f, ForceMode.Acceleration);
        }

        private float SailsRateSpeed()
        {
            return SailsRate;
        }

        public float CalcMainDamageProgress()
        {
            return CalcDamageProgress(true);
        }

        public float CalcSupportDamageProgress()
        {
            return CalcDamageProgress(false);
        }

        public float CalcMainRangeProgress()
        {
            return CalcRangeProgress(true);
        }

        public float CalcSupportRangeProgress()
        {
            return CalcRangeProgress(false);
        }

        public float CalcMainReloadProgress()
        {
            return CalcReloadProgress(true);
        }

        public float CalcSupportReloadProgress()
        {
            return CalcReloadProgress(false);
        }

        /// <summary>
        /// Normalises the ship's stat between the first and last table entry; for example, first
        /// 10, last 30 and ship 20 give 0.5. Values outside the table give results below 0 or above
        /// 1.
        /// </summary>
        private float CalcDamageProgress(bool main)
        {
            var characteristics = App.Backend.Ships[Dummy.Id];
            List<WeaponCharData> weapon;
            if (main) {
                weapon = GunsMainPrem
                    ? characteristics.Main.Ft42.Damage
                    : characteristics.Main.Ft36.Damage;
            } else {
                weapon = GunsSupPrem
                    ? characteristics.Support.Ft14.Damage
                    : characteristics.Support.Ft8.Damage;
            }

            return (float) ((main ? Dummy.Main.Damage : Dummy.Support.Damage) - weapon.GetFirst().Value) /
                   (float)(weapon.GetLast().Value - weapon.GetFirst().Value);
        }

        /// <summary>
        /// Same normalisation as CalcDamageProgress, using the effective ranges from the range
        /// table.
        /// </summary>
        private float CalcRangeProgress(bool main)
        {
            var characteristics = App.Backend.Ships[Dummy.Id];
            List<RangeCharData> weapon;
            if (main) {
                weapon = GunsMainPrem
                    ? characteristics.Main.Ft42.Range
                    : characteristics.Main.Ft36.Range;
            } else {
                weapon = GunsSupPrem
                    ? characteristics.Support.Ft14.Range
                    : characteristics.Support.Ft8.Range;
            }

            return (float)((main ? Dummy.Main.EffectiveRange : Dummy.Support.EffectiveRange) - weapon.GetFirst().Effective) /
                   (weapon.GetLast().Effective - weapon.GetFirst().Effective);
        }

        private float CalcReloadProgress(bool main)
        {
            var characteristics = App.Backend.Ships[Dummy.Id];
            List<WeaponCharData> weapon;
            if (main) {
                weapon = GunsMainPrem
                    ? characteristics.Main.Ft42.Reload
                    : characteristics.Main.Ft36.Reload;
            } else {
                weapon = GunsSupPrem
                    ? characteristics.Support.Ft14.Reload
                    : characteristics.Support.Ft8.Reload;
            }

            // Works for a falling table too: first 5000, last 3000 and ship 4000 give (4000 −
            // 5000) / (3000 − 5000) = 0.5.
            return (float) ((main ? Dummy.Main.Reload : Dummy.Support.Reload) - weapon.GetFirst().Value)
                   / (float)(weapon.GetLast().Value - weapon.GetFirst().Value);
        }
    }
}
