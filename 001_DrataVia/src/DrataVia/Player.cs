/*
 * Represents one battle participant (the local human, a remote human or a bot) attached to a
 * Photon-spawned object. On spawn it reads its name and an optional bot id from the instantiation
 * data, takes level, premium and cosmetic flags from the owner's custom properties, and raises
 * SpawnedPlayer so PlayersHolder can register it. PlayersHolder then gives it a PlayerEntity and
 * spawn index, and once its Ship spawns, Init binds that ship as self, bot or other. For the local
 * player only, SetStarted hooks the game loop, battle input, buff events and Photon disconnect.
 * OnUpdate then drives steering, weapons, the speedometer and the target list, until Clear or the
 * disconnect handler removes those hooks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Warship.PhotonPlugin.Common;
using CnControls;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.Runtime.Entity;
using Warship.PhotonPlugin.Client.Contracts;
using UnityEngine;

namespace DrataVia
{
    public partial class Player : PhotonObj, IPunObservable, ICloneable
    {
        /// <summary>
        /// Static event raised at the end of OnPhotonSpawn with the new player; PlayersHolder
        /// listens to it to register every spawned player.
        /// </summary>
        public static event EventHandler<EventArgsGeneric<Player>> SpawnedPlayer;

        /// <summary>
        /// Resources path loaded in SetStarted for the sound played when the speed level changes.
        /// </summary>
        private const string SPEED_CHANGE_FX = "fx/rynda";

        /// <summary>
        /// Bot component added by SetAsBot; a non-null value is all that makes IsBot true.
        /// </summary>
        Bot _botHandler;
        bool gunsMainPrem;
        bool gunsSupPrem;
        bool started;
        /// <summary>
        /// Current cannonball type, taken from the ship weapon in Init and changed by SetAmmoType.
        /// </summary>
        CannonballType _ammoType;
        /// <summary>
        /// Index into the team's spawn point list, set by SetSpawn and read by SpawnShip.
        /// </summary>
        int spawnIndex;
        /// <summary>
        /// Seconds accumulated in OnUpdate and reset once past 0.3, which throttles the speedometer
        /// and target refresh to roughly every 0.3 seconds.
        /// </summary>
        private float timeElapsed;

        AudioClip _audioClipSpeedChange;

        #region Public
        public string Name { get; private set; }
        public Ship Ship { get; private set; }

        /// <summary>
        /// True only while PlayersHolder has a self player and it is this exact instance, so it
        /// turns false once the holder clears SelfPlayer.
        /// </summary>
        public bool IsSelf { get { return App.PlayersHolder.SelfPlayer != null && App.PlayersHolder.SelfPlayer == this; } }
        public bool NotSelf { get { return !IsSelf; } }
        public PlayerEntity PlayerEntity { get; private set; }
        public ActorEntity ActorEntity { get; private set; }
        /// <summary>
        /// Returns -1 until SetPlayerEntity has supplied an entity.
        /// </summary>
        public int Team { get { if (PlayerEntity != null) { return (int)PlayerEntity.Team; } else { return -1; } } }
        /// <summary>
        /// Looks up the category in backend ship data by the entity's ship id, so PlayerEntity must
        /// already be set.
        /// </summary>
        public ShipCategory Category { get { return App.Backend.Ships[PlayerEntity.Ship.Id].Category; } }
        public bool IsBot { get { return _botHandler != null; } }
        public bool NotBot { get { return !IsBot; } }
        public int Id { get; private set; }
        /// <summary>
        /// Falls back to 1 with a log when the entity or its statistics are absent; Damage below
        /// does the same.
        /// </summary>
        public int Kills { get { if (PlayerEntity == null || PlayerEntity.Statistics == null) { Debug.Log("NULL : " + (PlayerEntity == null).ToString()); return 1; } return PlayerEntity.Statistics.Kills; } }
        public int Damage { get { if (PlayerEntity == null || PlayerEntity.Statistics == null) { Debug.Log("NULL : " + (PlayerEntity == null).ToString()); return 1; } return PlayerEntity.Statistics.Damage; } }
        public int Level { get { return level; } }
        public bool GunsMainPrem { get { return gunsMainPrem; } }
        public bool GunsSupPrem { get { return gunsSupPrem; } }
        public FlagType ShipFlag { get; private set; }
        public SailsSkinType ShipSails { get; private set; }

        public bool IsEnemy(Player other)
        {
            // PlayersHolder compares the two players' teams and returns false if either id is not
            // registered.
            return App.PlayersHolder.AreEnemies(Id, other.Id);
        }

        public bool IsEnemyToSelf
        {
            get
            {
                // Returns false before the local player is registered or after the holder has been
                // cleared.
                if (App.PlayersHolder == null || App.PlayersHolder.SelfPlayer == null)
                    return false;

                return App.PlayersHolder.AreEnemies(Id, App.PlayersHolder.SelfPlayer.Id);
            }
        }

        /// <summary>
        /// Ignored for non-bot players.
        /// </summary>
        public void SetState(BotState state)
        {
            if (IsBot)
            {
                _botHandler.SetState(state);
            }
        }

        /// <summary>
        /// Marks the player as started and initialises the ship's support weapon. Every
        /// subscription below is made only for the local player; bots reach this method from Init,
        /// and remote humans get no subscriptions. Each one is removed again in Clear and
        /// OnDisconnectFromPhoton, so a later SetStarted does not attach the handlers twice.
        /// </summary>
        public void SetStarted()
        {
            started = true;
            Ship.InitSupportWeapon();

            if (IsSelf)
            {
                _audioClipSpeedChange = Resources.Load<AudioClip>(SPEED_CHANGE_FX);

                App.GameLoop.UpdateEvent += OnUpdate;
                App.GameLoop.FixedUpdateEvent += OnFixedUpdate;

                App.BattleInput.SpeedChanged += OnSpeedChanged;
                App.BattleInput.Turn += OnSteer;

                App.EventsManager.Subscribe(EventLogic.RepairSails, OnRepairSailsBuff);
                App.EventsManager.Subscribe(EventLogic.RepairHull, OnRepairHullBuff);
                App.EventsManager.Subscribe(EventLogic.SpeedBuff, OnSpeedBuff);

                App.Net.DisconnectedFromPhoton += OnDisconnectFromPhoton;
            }
        }

        /// <summary>
        /// Removes the same subscriptions as Clear and also unhooks itself from the disconnect
        /// event, so it runs once per subscription.
        /// </summary>
        void OnDisconnectFromPhoton(object sender, EventArgs e)
        {
            App.Net.DisconnectedFromPhoton -= OnDisconnectFromPhoton;
            Debug.Log("OnDisconnectFromPhoton");

            App.GameLoop.UpdateEvent -= OnUpdate;
            App.GameLoop.FixedUpdateEvent -= OnFixedUpdate;

            App.EventsManager.UnSubscribe(EventLogic.RepairSails, OnRepairSailsBuff);
            App.EventsManager.UnSubscribe(EventLogic.RepairHull, OnRepairHullBuff);
            App.EventsManager.UnSubscribe(EventLogic.SpeedBuff, OnSpeedBuff);

            App.BattleInput.SpeedChanged -= OnSpeedChanged;
            App.BattleInput.Turn -= OnSteer;

            _audioClipSpeedChange = null;
        }

        /// <summary>
        /// Stores the steering input clamped to [-1, 1], so 1.7 becomes 1. OnUpdate applies it once
        /// on the next frame and then zeroes it; the event's second value is not read.
        /// </summary>
        void OnSteer(object sender, EventArgsGeneric<float, float> e)
        {
            _steer = Mathf.Clamp(e.Object1, -1f, 1f);
            steerHasChanged = true;
        }

		/// <summary>
		/// Speed level from battle input, truncated to int (2.9 becomes 2); OnUpdate passes it to
		/// the ship every frame while the ship is not leaving the battlefield.
		/// </summary>
		public int _speed;

        void OnSpeedChanged(object sender, EventArgsGeneric<float> e)
        {
            _speed = (int)e.Object1;

			if (_speed < 3)
			{
				App.AudioManager.PlayFx(_audioClipSpeedChange);
			}
			else
			{
				App.AudioManager.PlayFx(_audioClipSpeedChange);
			}
        }

        /// <summary>
        /// Keeps the spawn index that SpawnShip uses to choose a point within the team's spawn
        /// list.
        /// </summary>
        public void SetSpawn(float posX, float posY, int _spawnIndex)
        {
            spawnIndex = _spawnIndex;
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Resets the started flag and reads the name from instantiation value 0. A non-null value
        /// 1 is parsed as the bot id, which becomes Id and adds the Bot component; otherwise Id is
        /// the Photon owner id. The bot must be set up before ReadProps, because ReadProps branches
        /// on IsBot.
        /// </summary>
        protected override void OnPhotonSpawn()
        {
            started = false;
            Name = PhotonView.instantiationData[0] as String;

            if (App.Match == null)
            {
                throw new Exception("Match is Null in Player PhotonObj OnSpawn");
            }

            if (PhotonView.instantiationData.Length > 1 && PhotonView.instantiationData[1] != null)
            {
				// The value is turned into text and parsed, so anything that does not print as an
				// integer makes int.Parse throw.
				int botId = int.Parse(PhotonView.instantiationData[1].ToString());
				Id = botId;
                SetAsBot ();
            }
            else
            {
                Id = PhotonView.ownerId;
            }	

			ReadProps();
            EventHandlerExtensions.SafeRaise(SpawnedPlayer, this, new EventArgsGeneric<Player>(this));
        }

        /// <summary>
        /// Bots get level 0, and an ownerless human gets level 1, both with default guns and
        /// cosmetics. Otherwise each value is unboxed from the owner's custom properties, so every
        /// key must be present with exactly the boxed type cast here.
        /// </summary>
        public void ReadProps ()
        {
            if (IsBot)
            {
                level = 0;
                gunsMainPrem = false;
                gunsSupPrem = false;
                ShipFlag = FlagType.Default;
                ShipSails = SailsSkinType.Default;
            }
            else
            {
                if (PhotonView.owner == null)
                {
					level = 1;
					gunsMainPrem = false;
					gunsSupPrem = false;
					ShipFlag = FlagType.Default;
					ShipSails = SailsSkinType.Default;
                }
                else
                {
					level = (int)PhotonView.owner.CustomProperties["level"];
					gunsMainPrem = (bool)PhotonView.owner.CustomProperties["main_prem"];
					gunsSupPrem = (bool)PhotonView.owner.CustomProperties["sup_prem"];
					ShipFlag = (FlagType)(int)PhotonView.owner.CustomProperties["ship_flag"];
					ShipSails = (SailsSkinType)(int)PhotonView.owner.CustomProperties["ship_sails"];
                }
            }
        }

        /// <summary>
        /// ActorEntity is filled only for the local human player, so the consumable checks and
        /// SetAmmoType, which read it, are meant for that player.
        /// </summary>
        public void SetPlayerEntity(PlayerEntity entity)
        {
            this.PlayerEntity = entity;
            if (IsSelf && NotBot)
            {
                ActorEntity = PlayerEntity as ActorEntity;
            }
        }

        /// <summary>
        /// Called from OnPhotonSpawn for a bot id, and from PlayersHolder.CreateBotPlayers for ids
        /// that are already registered.
        /// </summary>
        public void SetAsBot()
        {
            _botHandler = gameObject.AddComponent<Bot>();
        }

        /// <summary>
        /// Instantiates the networked Ship at the point chosen by team and spawnIndex, passing Id
        /// so PlayersHolder can match the ship back to this player. Any failure, such as a team or
        /// index outside the spawn lists, is rethrown as IndexOutOfRangeException with the team,
        /// the count of team spawn lists and the index.
        /// </summary>
        public void SpawnShip()
        {
            try
            {
				var teamId = (int)PlayerEntity.Team;
				var teamSpawn = App.MapBattle.TeamSpawnPoints[teamId];
				var spawn = teamSpawn[spawnIndex];

				Debug.LogFormat("Player {0} Team {1} spawnIndex {2}", Id, teamId, spawnIndex);
				PhotonNetwork.Instantiate("Ship", spawn.transform.position, spawn.transform.rotation, 0, new object[] { Id });
            }
            catch (Exception e)
            {
				var teamId = (int)PlayerEntity.Team;
				var count = App.MapBattle.TeamSpawnPoints.Count;
				throw new IndexOutOfRangeException("exception:" + e.GetType() + ", teamId " + teamId + 
                                               " count teamSpawn " + count + " spawn index " + spawnIndex);
            }
        }

        protected void OnLeftRoom()
        {
            // Handlers are removed first, then Clean resets the id and actor entity.
            Clear();
            Clean();
        }

        /// <summary>
        /// Removes the local-player subscriptions made in SetStarted and deinitialises the bot
        /// handler. The IsSelf check depends on PlayersHolder still pointing at this player, so
        /// this must run before the holder clears SelfPlayer, as DespawnAllShips does.
        /// </summary>
        public void Clear()
        {
            if (IsSelf)
            {
                App.GameLoop.UpdateEvent -= OnUpdate;
                App.GameLoop.FixedUpdateEvent -= OnFixedUpdate;

                App.EventsManager.UnSubscribe(EventLogic.RepairSails, OnRepairSailsBuff);
                App.EventsManager.UnSubscribe(EventLogic.RepairHull, OnRepairHullBuff);
                App.EventsManager.UnSubscribe(EventLogic.SpeedBuff, OnSpeedBuff);

                App.BattleInput.SpeedChanged -= OnSpeedChanged;
                App.BattleInput.Turn -= OnSteer;

                _audioClipSpeedChange = null;
            }
            if (IsBot)
            {
                _botHandler.Deinit();
            }
        }

        void Clean()
        {
            Id = -1;
            ActorEntity = null;
        }

        /// <summary>
        /// Drops the entity and ship references, resets level to -1 and destroys any Bot component.
        /// </summary>
        public void FinalClean()
        {
            PlayerEntity = null;
            Ship = null;
            level = -1;
            if (_botHandler != null)
            {
                Destroy(_botHandler);
            }
        }

        /// <summary>
        /// Zeroes the input, resets the id, destroys an initialised bot's NavAgent object, then
        /// unsubscribes through Clear.
        /// </summary>
        protected override void OnPhotonDespawn()
        {
            _steer = 0;
            _speed = 0;

            Clean();

            if (_botHandler != null && _botHandler.Inited)
            {
                Destroy(_botHandler.NavAgent.gameObject);
            }
            Clear();
        }

        /// <summary>
        /// Binds the spawned ship and sets it up as the self, bot or other ship, with IsSelf
        /// checked first. A bot is started at once, and its handler receives the id and ship. The
        /// ammo type is then reset to the weapon's current ball type.
        /// </summary>
        public void Init(Ship ship)
        {
            _steer = 0;
            _speed = 0;

            Ship = ship;
            if (IsSelf)
            {
                Ship.InitAsSelfShip(this);
            }
            else if (IsBot)
            {
                Ship.InitAsBotShip(this);
                SetStarted();
                _botHandler.Init(Id, ship);
            }
            else
            {
                Ship.InitAsOtherShip(this);
            }

            _ammoType = Ship.Weapon.BallType;
        }

        /// <summary>
        /// -1 until ReadProps runs, and again after FinalClean.
        /// </summary>
        int level = -1;
        /// <summary>
        /// Recomputed every frame; true while a tutorial is active and does not allow the fire
        /// button.
        /// </summary>
        bool isDisableFire = true;
        /// <summary>
        /// Per-frame logic for the local player, skipped while the ship is missing or dead. While
        /// the sails work, the ship either is steered back when leaving the battlefield or gets the
        /// stored speed and any pending steer. Weapons and the scope update every frame, and the
        /// speedometer and targets update on the throttle below.
        /// </summary>
        void OnUpdate(object sender, EventArgs e)
        {
            // dead check
            if (Ship != null)
            {
                if (Ship.NotDead)
                {
                    if (Ship.NotSailsDead)
                    {
                        if (IsLeavingBattlefield(out Broadside broadside))
                        {
                            var controlSteer = broadside == Broadside.Right ? 1 : broadside == Broadside.Left ? 1 : -1;
                            if (Ship.col != null && IsSelf)
                            {
                                // Compares the collider's distance to a point one unit to the
                                // ship's right and one unit to its left: steer is -1 when the
                                // collider is nearer the right point and 1 otherwise.
                                if ((Ship.col.transform.position - (Ship.transform.position + Ship.transform.right)).magnitude <
                                   (Ship.col.transform.position - (Ship.transform.position - Ship.transform.right)).magnitude)
                                {
                                    controlSteer = -1;
                                }
                                else
                                {
                                    controlSteer = 1;
                                }
                            }

                            // While leaving, the ship is held at speed level 3 regardless of
                            // player input.
                            Ship.SetSpeed(3);
                            Ship.SetSteer(controlSteer);
                        }
                        else
                        {
                            // Back inside the bounds, the stored collider is cleared and normal
                            // input applies.
                            Ship.col = null;
                            Ship.SetSpeed(_speed);

                            // Steering is sent only once per input event and then reset, so one
                            // input change gives one SetSteer call.
                            if (steerHasChanged)
                            {
                                Ship.SetSteer(_steer);
                                steerHasChanged = false;
                                _steer = 0;
                            }
                        }
                    }

					isDisableFire = App.TutorialHandler.IsActive && !App.TutorialHandler.CanClick(UIEnums.UIBattle_fireBtn_tutor, 0);
                    Ship.Weapon.UpdateWeapon(App.ShipCamera.Point, CnInputManager.GetButtonDown("Fire") && !isDisableFire);
                    Ship.SupportWeapon.UpdateWeapon();

                    if (Ship.Weapon.WeaponSector != null)
                    {
                        App.UI.Battle.UpdateScope(Ship.Weapon.WeaponSector);
                    }

                    // At 60 frames per second, this refresh runs about every 18th or 19th frame.
                    timeElapsed += Time.deltaTime;

                    if (timeElapsed > 0.3f)
                    {
                        timeElapsed = 0;
                        App.UI.Battle.UpdateSpeedometer(Ship.Speed);
                        UpdateTargets();
                    }
                }
            }
        }

        /// <summary>
        /// Collects live enemy ships within the weapon's maximum distance, sorts them by hull
        /// health fraction ascending and shows the first three on the target buttons. For example,
        /// enemies in range at 40%, 90%, 10% and 60% show as 10%, 40% and 60%.
        /// </summary>
        private void UpdateTargets()
        {
            if (Ship == null || Ship.Weapon == null|| App.PlayersHolder.Enemies == null)
                return;

            var maxDistance = Ship.Weapon.MaxDistance;

            var targets = new List<Ship>();

            foreach (var target in App.PlayersHolder.Enemies)
            {
                if (target == null ||
                    target.Ship == null ||
                    target.Ship.View == null ||
                    target.Ship.Dead)
                    continue;

                var distance = (Ship.View.transform.position - target.Ship.View.transform.position).magnitude;

                if (distance > maxDistance)
                    continue;

                targets.Add(target.Ship);
            }

            targets.Sort(ShipHealthComparer);

            var closestEnemies = targets.Take(3).ToList();

            App.UI.Battle?.UpdateTargetButtons(closestEnemies);
        }

        /// <summary>
        /// Compares hull health as a fraction of maximum, treating differences under 0.001 as
        /// equal: 300/1000 and 450/1500 both give 0.3 and return 0, while 0.2 against 0.5 returns
        /// -1, so weaker ships sort first. List.Sort is unstable, so equal ships may come in any
        /// order.
        /// </summary>
        static int ShipHealthComparer(Ship x, Ship y)
        {
            var xHp = (float)x.HullHealth / x.HullsHealthMax;
            var yHp = (float)y.HullHealth / y.HullsHealthMax;

            if (Math.Abs(xHp - yHp) < 0.001f)
                return 0;

            return xHp - yHp > 0 ? 1 : -1;
        }

        /// <summary>
        /// Each buff handler consumes its item for this player only when the availability check
        /// passes; the action takes the id as a byte.
        /// </summary>
        public void OnRepairSailsBuff(object sender, EventArgsGeneric<object[]> e)
        {
            if (IsSailsRepairAvailable)
            {
                App.Match.Battle.Actions.Consume((byte)Id, ConsumeType.Sailcloth);
            }
        }

        public void OnRepairHullBuff(object sender, EventArgsGeneric<object[]> e)
        {
            if (IsHullRepairAvailable)
            {
                App.Match.Battle.Actions.Consume((byte)Id, ConsumeType.Plank);
            }
        }

        public void OnSpeedBuff(object sender, EventArgsGeneric<object[]> e)
        {
            if (IsSpeedBuffAvailable)
            {
                App.Match.Battle.Actions.Consume((byte)Id, ConsumeType.SpeedBuff);
            }
        }

        /// <summary>
        /// A Bomb request with no bombs left falls back to Normal before the weapon is changed;
        /// this reads ActorEntity, so it needs the local player's entity.
        /// </summary>
        public void SetAmmoType(CannonballType ammoType)
        {
            _ammoType = ammoType;

            if (_ammoType == CannonballType.Bomb)
            {
                if (ActorEntity.Ammo.Bomb <= 0)
                {
                    _ammoType = CannonballType.Normal;
                }
            }

            Debug.Log("SET AMMO : " + _ammoType);
            Ship.Weapon.ChangeBallType(_ammoType);
        }

        /// <summary>
        /// Repairs are allowed only when below the ship's base maximum and at least one item
        /// remains.
        /// </summary>
        bool IsSailsRepairAvailable => Ship.SailsHealth < Ship.Dummy.Sail.Durability && ActorEntity.Consumables.Sailcloth > 0;
        bool IsHullRepairAvailable => Ship.HullHealth < Ship.Dummy.Hull.Health && ActorEntity.Consumables.Plank > 0;
        bool IsSpeedBuffAvailable => ActorEntity.Consumables.SpeedBuff > 0;

        void OnFixedUpdate(object sender, EventArgs e)
        {
            if (Ship == null)
                return;

            Ship.OnFixedUpdate();
        }

        private void OnDrawGizmos()
        {
        }

        void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
        }

		bool steerHasChanged;
		float _steer;
        #endregion

        /// <summary>
        /// MemberwiseClone is shallow: the copy shares the ship, the entities and the bot handler
        /// with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
