/*
 * Runs one client's side of a Photon battle, from joining a room to leaving it. JoinRandom creates
 * the battle controller, and every Photon event is passed to it. Its dispatcher then calls the
 * handlers here through gathering, ship choice, loading, start, combat and finish. OnPhotonSpawn
 * resets the per-match counters and, ten frames later, Init attaches those handlers and
 * instantiates the networked player. OnPhotonDespawn detaches the handlers again, and OnLeftRoom
 * applies the reward. The handlers share phase flags (Gathered, Loaded, PreStarted, Started,
 * Finished), gameStarted, mapLoaded and backend-clock timestamps, so JoinRandom must run before
 * Init or OnPhotonDespawn touch _battle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warship.PhotonPlugin.Client.Contracts;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.Runtime.Data;
using Warship.Runtime.Data.Map;
using Warship.Runtime.Entity;
using UnityEngine;
using Photon;
using Assets.Pirates.Scripts.Analytics;
using Assets.Pirates.Scripts.Statistics;
using Common.Client.Battle;
using Facebook.Unity;
using EZCameraShake;
using Warship.Runtime;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace DrataVia
{
    /// <summary>
    /// Holds the state of the current battle and adapts battle-controller callbacks to UI, camera,
    /// analytics and the public events below.
    /// </summary>
    public class Match : IMatch
    {
        
        /// <summary>
        /// Created in the constructor and always accessed with ?. so a missing instance only skips
        /// performance timing.
        /// </summary>
        public BattlePerfomance battlePerfomance;
        public RoomProps Settings { get; private set; }
        public Common.Client.Battle.BattleController Battle { get { return _battle; } }
        public PlayerAccuracy PlayerAccuracy { get; private set; }
        /// <summary>
        /// Seconds before the end of gathering at which the room is closed, e.g. gathering 10 with
        /// the default 4 closes the room after 6 seconds.
        /// </summary>
        [SerializeField] private int timeToCloseRoom = 4;
        public Vector3 windDirection;
        public DateTime MatchStartTime;
        public DateTime MatchEndTime;
        public DateTime MatchSelfDeathTime;
        private BattlePingAnalytics _battlePingAnalytics;

        #region MODES
        /// <summary>
        /// The selected mode goes into room properties when room props are not used, while the
        /// override mode is used for tutorial rooms and for the join filter in GetRoomHash.
        /// </summary>
        public void SetMode(int val, int overVal)
        {
            _selectedMode = val;
            _overridedSelectedMode = overVal;
            Debug.LogFormat($"<b>MODE --- selected = {(BattleModes)_selectedMode}({_selectedMode}), override = {(BattleModes)_overridedSelectedMode}({_overridedSelectedMode})</b>");
        }

        /// <summary>
        /// Looks the mode up by index in the backend mode list and returns null when the index is
        /// past the end of the list.
        /// </summary>
        public BattleModeData GetBattleModeDataByMode(int mode)
        {
            if (mode < App.Backend.Modes.Count)
            {
                return App.Backend.Modes[mode];
            }

            return null;
        }

        public BattleModeData GetSelectedBattleModeDataByMode()
        {
            // The byte cast keeps only the low eight bits of the selected mode, so 257 would look
            // up mode 1; the result is null past the end of the list, as above.
            var mode = (byte)_selectedMode;
            if (mode < App.Backend.Modes.Count)
            {
                return App.Backend.Modes[mode];
            }
            return null;
        }
        #endregion

        #region properties
        public string MapName
        {
            get
            {
                if (PhotonNetwork.room == null)
                {
                    return string.Empty;
                }
                // The room stores the map as an int under "map", which is cast to the MapsBattle
                // enum to get its name; with no room the name is empty.
                return ((MapsBattle)(int)PhotonNetwork.room.CustomProperties["map"]).ToString();
            }
        }
        public bool IsGathering { get; private set; }

        public bool Gathered { get; private set; }
        public bool Loaded { get; private set; }
        public bool PreStarted { get; private set; }
        public bool Started { get; private set; }
        public bool Finished { get; private set; }
        public BattleResult Result { get; private set; }
        public bool InGame { get; private set; }
        public bool IsMaster { get { return App.Net.IsMaster; } }
        public int Kills { get; private set; }
        public int ShipKills { get; private set; }
        public int Damage { get; private set; }
        public int ShipDamage { get; set; }

        public bool PlayerIsDead { get; private set; }

        public DateTime ShipSpawnTime { get; private set; }
        /// <summary>
        /// Zero for the first ship, because both timestamps are set together when the battle
        /// starts; after a respawn, RespawnPlayer moves ShipSpawnTime forward and this grows.
        /// </summary>
        public TimeSpan ShipSpawnTimeFromMatchStart
        {
            get
            {
                var shipSpawnTime = ShipSpawnTime;
                var matchStartTime = MatchStartTime;
                return shipSpawnTime - matchStartTime;
            }
        }

        /// <summary>
        /// Measured on the backend clock, like every other timestamp here, and zero while there is
        /// no player data.
        /// </summary>
        public TimeSpan ShipSurvivalTime
        {
            get
            {
                var shipSpawnTime = ShipSpawnTime;
                if (App.Backend.PlayerData == null)
                {
                    return TimeSpan.Zero;
                }
                return App.Backend.PlayerData.Now - shipSpawnTime;
            }
        }
        /// <summary>
        /// Clamped to zero while the death time is not after the start, e.g. when neither has been
        /// set yet.
        /// </summary>
        public TimeSpan SurvivalTime
        {
            get
            {
                var matchStartTime = MatchStartTime;
                var selfDeathTime = MatchSelfDeathTime;
                if (selfDeathTime > matchStartTime)
                {
                    return selfDeathTime - matchStartTime;
                }
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Clamped to zero until MatchEndTime, set on finish or on the last death, is later than
        /// the start.
        /// </summary>
        public TimeSpan MatchTime
        {
            get
            {
                var matchStartTime = MatchStartTime;
                var matchEndTime = MatchEndTime;
                if (matchEndTime > matchStartTime)
                {
                    return matchEndTime - matchStartTime;
                }
                return TimeSpan.Zero;
            }
        }

        public string RoomName { get; private set; }

        #endregion

        #region events

        public event EventHandler StartMatch;
        public event EventHandler FinishMatch;
        public event EventHandler MatchStarted;
        public event EventHandler SelfPlayerDeath;
        public event EventHandler SelfPlayerVictory;
        public event EventHandler SelfPlayerDefeat;
        public event EventHandler BattleStarted;

        /// <summary>
        /// Initialised with empty delegates, so ShipDeath, ShipHide and Dispatcher_OnStatsChange
        /// invoke them directly without a null check.
        /// </summary>
        public event Action<Ship> ShipDestroyed = delegate { };
        public event Action<Ship> ShipRemoved = delegate { };
        public event Action<Ship, int, int> StatsChanged = delegate { };
        #endregion

        /// <summary>
        /// Damage per cannonball type for the current ship; RespawnPlayer zeroes every entry when a
        /// new ship spawns.
        /// </summary>
        public Dictionary<CannonballType, int> ShipDamageByCannonballType = new Dictionary<CannonballType, int>
        {
            {CannonballType.Support, 0},
            {CannonballType.Normal, 0},
            {CannonballType.Chain, 0},
            {CannonballType.Bomb, 0}
        };

        /// <summary>
        /// Subscribes to the match spawn and despawn events and to network connect and leave; the
        /// counters start at zero before any match begins.
        /// </summary>
        public Match()
        {
            MatchEvent.SpawnedEvent += OnPhotonSpawn;
            MatchEvent.DespawnedEvent += OnPhotonDespawn;

            App.Net.ConnectToMaster += OnConnectToMaster;
            App.Net.LeftRoom += OnLeftRoom;
            PlayerAccuracy = new PlayerAccuracy();
            InputModeChangedTimes = 0;
            receivedHits = 0;
            _battlePingAnalytics = new BattlePingAnalytics();
            battlePerfomance = Boot.Create<BattlePerfomance>();
        }

        /// <summary>
        /// Set on reaching the master server and cleared when the battle finishes; the last-death
        /// analytics in Dispatcher_OnDestroy depend on it.
        /// </summary>
        void OnConnectToMaster(object sender, EventArgs e)
        {
            InGame = true;
        }

        /// <summary>
        /// Leaving the room applies the plain reward, then closes out accuracy tracking, ping
        /// analytics and the performance stopwatch.
        /// </summary>
        void OnLeftRoom(object sender, EventArgs e)
        {
            Debug.LogFormat("<b>Match OnLeftRoom: Applying Reward!</b>");
            ApplyReward(false);
            PlayerAccuracy.OnBattleFinished();
            _battlePingAnalytics.BattleFinished();

            battlePerfomance?.StopWatch();
            battlePerfomance?.SendStatistics();
            
            Debug.Log(battlePerfomance?.Current?.ToString());
        }

        /// <summary>
        /// Does nothing without a battle controller. A call with commercialViewId true applies the
        /// result once with that flag and marks the doubled reward as taken. A call with false
        /// applies the plain result. Once isTakedX2 is set, later calls of either kind finish the
        /// battle but apply nothing.
        /// </summary>
        public void ApplyReward(bool commercialViewId = false)
        {
            if(_battle == null)
            {
                return;
            }

            // The battle is finished (once) and its result stored before either reward applies it; the plain result
            // is applied only while isTakedX2 is false.
            _battle.Finish(false);

            if(!App.UI.AdditionalReward.isTakedX2 && commercialViewId)
            {
                // Setting the flag before the call also keeps the second if from applying the
                // result again in this same call.
                App.UI.AdditionalReward.isTakedX2 = true;
                App.Backend.ApplyBattleResult(OnNewLevel(), commercialViewId);
            }

            if (!App.UI.AdditionalReward.isTakedX2 && !commercialViewId)
            {
                App.Backend.ApplyBattleResult(OnNewLevel(),commercialViewId);
            }
        }

        /// <summary>
        /// The battle's experience may cross a level: the new level and its reward are shown in the menu.
        /// </summary>
        Action<Common.Models.Results.ITransactionResult> OnNewLevel()
        {
            // The level is captured before the transaction, and the callback compares it with the
            // level after the result is applied. For example, 5 captured and 6 afterwards shows
            // level 6 and its reward. If several levels are crossed, only the final level's reward
            // is shown.
            var level = App.Backend.PlayerLevel;
            return result =>
            {
                if (App.Backend.PlayerLevel <= level)
                    return;
                level = App.Backend.PlayerLevel;
                var reward = App.Backend.Levels[level].Reward as Common.Models.Reward.MoneyReward;
                // Only a MoneyReward fills a value, and its kind chooses the slot ("gold",
                // "silver" or "point"); any other reward shows zeros.
                App.UI.OnNewLevel(level, reward?.Kind == "gold" ? reward.Value : 0, reward?.Kind == "silver" ? reward.Value : 0, reward?.Kind == "point" ? reward.Value : 0);
            };
        }

        /// <summary>
        /// Resets every per-match counter and flag when the match object spawns. Ten frames later
        /// it runs Init and raises StartMatch; StartMatch is raised even when Init returned early
        /// because there was no room.
        /// </summary>
        void OnPhotonSpawn(object sender, EventArgs e)
        {
            Kills = 0;
            Damage = 0;
            ShipKills = 0;
            ShipDamage = 0;
            Gathered = false;
            Loaded = false;
            PreStarted = false;
            Started = false;
            Finished = false;
            Result = BattleResult.Unknown;
            PlayerIsDead = false;
            InputModeChangedTimes = 0;
            InputModeTimeUsed = new Dictionary<TypeControl, double>
            {
                {TypeControl.Classic, 0},
                {TypeControl.Hybrid, 0},
                {TypeControl.Steering, 0}
            };
            // Baseline for the input-mode time totals; the battle start sets it again so that
            // pre-start time is not counted.
            LastTimeControlsChanged = App.Backend.PlayerData.Now;
            ConsumablesConsumedAmount = new Dictionary<ConsumeType, int>
            {
                {ConsumeType.Plank, 0},
                {ConsumeType.Sailcloth, 0},
                {ConsumeType.SpeedBuff, 0}
            };
            
            // Cleared here and filled from the room in Init.
            RoomName = "";

            Boot.WaitFrames(10, () =>
            {
                Init();
                StartMatch.SafeRaise(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Mirrors Init by removing the same dispatcher, input and Photon handlers and
        /// deinitialising the battle UI and cameras. It dereferences _battle, so JoinRandom must
        /// have created it.
        /// </summary>
        void OnPhotonDespawn(object sender, EventArgs e)
        {
            IsGathering = false;
            Settings = null;
            _battle.Dispatcher.OnGatheing -= Dispatcher_OnGathering;
            _battle.Dispatcher.OnSpawnPlayer -= Dispatcher_OnSpawnPlayer;
            _battle.Dispatcher.OnLoading -= Dispatcher_OnLoad;
            _battle.Dispatcher.OnStart -= Dispatcher_OnStart;
            _battle.Dispatcher.OnHealth -= Dispatcher_OnHealth;
            _battle.Dispatcher.OnConsumed -= Dispatcher_OnConsume;
            _battle.Dispatcher.OnDestroy -= Dispatcher_OnDestroy;
            _battle.Dispatcher.OnFinish -= Dispatcher_OnFinish;
            _battle.Dispatcher.OnLeave -= Dispatcher_OnLeave;
            _battle.Dispatcher.OnChoose -= Dispatcher_OnChooseShip;
            _battle.Dispatcher.OnStats -= Dispatcher_OnStatsChange;
            App.BattleInput.InputModeChanged -= OnInputModeChanged;
            App.UI.HullSails.Deinit();
            App.UI.MiniMap.Deinit();
            App.UI.Match.Deinit();
            PhotonNetwork.OnEventCall -= OnPhotonEvent;
            App.ShipCamera.Deinit();
            App.ObserveCamera.Deinit();

            FinishMatch.SafeRaise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Map index of the previous room created from this client, used to avoid giving the same
        /// map twice in a row.
        /// </summary>
        int? lastMapIndex = null;

        /// <summary>
        /// Builds properties for a new room. Once a map has been used, it takes new default
        /// property sets until the map differs from the previous one. Tutorials then override the
        /// map, unless the tutorial map is the MapsBattle.Count sentinel, and set the override
        /// mode. Outside tutorials, the selected mode is written only when room props are not used.
        /// </summary>
        public Hashtable GetNewRoomProps()
        {
            Hashtable props;

            if(lastMapIndex.HasValue)
            {
                do
                {
                    // Each pass takes a fresh hashtable and compares its "map" entry with the
                    // remembered index.
                    props = RoomProps.Default.ToHashtable(App.Version.revnum);
                    Debug.Log($"Trying to make an unique map idx. Last idx = {lastMapIndex}, new = {(int)props["map"]}");
                } while ((int)props["map"] == lastMapIndex);

                lastMapIndex = (int)props["map"];
            }
            else
            {
                props = RoomProps.Default.ToHashtable(App.Version.revnum);
                lastMapIndex = (int)props["map"];
            }

            if (App.TutorialHandler.IsActive)
            {
                if (App.TutorialHandler.MapBattle != MapsBattle.Count)
                {
                    props["map"] = (int)App.TutorialHandler.MapBattle;
                    Debug.LogError(App.TutorialHandler.MapBattle + " MAP");
                    Debug.Log("MAP " + App.TutorialHandler.MapBattle + " " + App.TutorialHandler.ToString());
                }
                else
                {
                    // MapsBattle.Count acts as a "no fixed map" value, so the map already chosen
                    // above is kept.
                    Debug.LogFormat($"MAP {(MapsBattle)props["map"]}  <b>Tutor map is set to {MapsBattle.Count} so the map is random!</b>  {App.TutorialHandler}");
                }
                props["mode"] = _overridedSelectedMode;
            }
            else if (App.UseRoomProps == false)
            {
                props["mode"] = _selectedMode;
            }

            return props;
        }

        /// <summary>
        /// Filter used by JoinRandomRoom: the client's revision number taken from
        /// Application.version, the open flag, and the override mode rather than the selected one.
        /// </summary>
        public Hashtable GetRoomHash()
        {
            return new Hashtable
            {
                {"revnum", AppVersion.FromString(Application.version).revnum},
                {"open", 1},
                {"mode", _overridedSelectedMode}
            };
        }

        /// <summary>
        /// Returns without attaching anything when there is no room. Otherwise it attaches the
        /// Photon and dispatcher handlers, reads the room settings and name, resets battle input,
        /// and only then instantiates the networked "Player" object.
        /// </summary>
        public void Init()
        {
            if (PhotonNetwork.room == null)
            {
                return;
            }

            PhotonNetwork.OnEventCall += OnPhotonEvent;
            _battle.Dispatcher.OnGatheing += Dispatcher_OnGathering;
            _battle.Dispatcher.OnSpawnPlayer += Dispatcher_OnSpawnPlayer;
            _battle.Dispatcher.OnLoading += Dispatcher_OnLoad;
            _battle.Dispatcher.OnStart += Dispatcher_OnStart;
            _battle.Dispatcher.OnHealth += Dispatcher_OnHealth;
            _battle.Dispatcher.OnConsumed += Dispatcher_OnConsume;
            _battle.Dispatcher.OnDestroy += Dispatcher_OnDestroy;
            _battle.Dispatcher.OnFinish += Dispatcher_OnFinish;
            _battle.Dispatcher.OnLeave += Dispatcher_OnLeave;
            _battle.Dispatcher.OnChoose += Dispatcher_OnChooseShip;
            _battle.Dispatcher.OnStats += Dispatcher_OnStatsChange;
            
            Settings = RoomProps.FromHashtable(PhotonNetwork.room.CustomProperties);
            RoomName = PhotonNetwork.room.Name;
            App.BattleInput.Reset();
            App.BattleInput.InputModeChanged += OnInputModeChanged;
            gameStarted = false;
            App.UI.Match.Init();
            
            // The local player's name is passed as instantiation data; the object is created at
            // the origin in group 0.
            PhotonNetwork.Instantiate("Player", Vector3.zero, Quaternion.identity, 0, new object[] { App.Backend.PlayerName });
        }

        /// <summary>
        /// Each Photon event code and content goes to the battle controller, which then raises the
        /// dispatcher callbacks handled below; the sender id is not used.
        /// </summary>
        void OnPhotonEvent(byte eventcode, object content, int senderId)
        {
            _battle.Execute(eventcode, content);
        }

        /// <summary>
        /// Starts a new gathering. It clears the start flags and the map-loaded flag, shows the
        /// gathering countdown, schedules the room to close, and begins loading the battle map. The
        /// load callback sets mapLoaded, which ChooseShip polls.
        /// </summary>
        void Dispatcher_OnGathering(int gatheringTime)
        {
            mapLoaded = false;
            timeWhenGameStarted = 0f;
            gameStarted = false;

            if (!PhotonNetwork.inRoom)
            {
                return;
            }

            IsGathering = true;
            App.UI.WaitTutor.BattleGather(gatheringTime);

            // For example, gathering 3 with timeToCloseRoom 4 gives -1, so the room is closed at
            // once instead of after a delay.
            int timeToCloseRoomDelay = gatheringTime - timeToCloseRoom;

            if (timeToCloseRoomDelay <= 0)
                CloseAndInvisibilityRoom();
            else
                Boot.WaitTime(timeToCloseRoomDelay, CloseAndInvisibilityRoom);

            if (!gameStarted)
            {
                App.LoadMapBattle(() => {
                    mapLoaded = true;
                    Debug.Log("MAP BATTLE LOADED");
                }, true);
            }
        }

        /// <summary>
        /// Hides the room and stops further joins; it does nothing when the client is no longer in
        /// a room.
        /// </summary>
        private void CloseAndInvisibilityRoom()
        {
            if (!PhotonNetwork.inRoom)
            {
                return;
            }

            PhotonNetwork.room.IsOpen = false;
            PhotonNetwork.room.IsVisible = false;
        }

        /// <summary>
        /// Fills the ship-choice UI with the offered ship ids, the expected ship count and the
        /// seconds left, then tries to show it.
        /// </summary>
        void Dispatcher_OnChooseShip(byte[] shipIds, byte estimatedShipsCount, byte timeLeft)
        {
            App.UI.UIChooseShip.Init(shipIds, estimatedShipsCount, timeLeft);

            ChooseShip();
        }

        /// <summary>
        /// Does nothing once the game has started. While the map is still loading, it retries every
        /// 2 seconds and takes 2 from the UI countdown each time so the shown time stays in step;
        /// e.g. 10 seconds left and three retries shows 4. A lost connection raises
        /// ExitFromStuckRoom, but the polling still continues.
        /// </summary>
        void ChooseShip()
        {
            if (gameStarted)
            {
                return;
            }

            if(!PhotonNetwork.connected || !PhotonNetwork.inRoom)
            {
                App.EventsManager.Raise(EventLogic.ExitFromStuckRoom);
            }

            if (mapLoaded == false)
            {
                App.UI.UIChooseShip.timeLeft -= 2;
                Boot.WaitTime(2, () => { ChooseShip(); });
                return;
            }

            App.UI.ShowChooseShip();
        }

        /// <summary>
        /// The room is closed before the in-room check. A spawn that arrives after the game has
        /// started is handled as a respawn.
        /// </summary>
        void Dispatcher_OnSpawnPlayer(byte playerId, PlayerEntity playerEntity, int spawnIndex, Position spawnPos)
        {
            CloseAndInvisibilityRoom();

            if (!PhotonNetwork.inRoom)
            {
                return;
            }

            App.PlayersHolder.SpawnPlayer(playerId, playerEntity, spawnIndex, spawnPos);

            if (gameStarted) RespawnPlayer(playerId);
        }

        /// <summary>
        /// Acts only for the local player. It resets per-ship counters and the spawn time, then one
        /// second later starts the new ship and the battle UI. Half a second after that, it
        /// restores the kill and damage totals that Dispatcher_OnDestroy saved to PlayerPrefs when
        /// the previous ship died.
        /// </summary>
        void RespawnPlayer(byte playerId)
        {
            if (playerId != App.PlayersHolder.SelfPlayer.Id)
            {
                return;
            }

            App.BattleInput.Reset();
            App.UI.MiniMap.Deinit();

            if (App.PlayersHolder.SelfPlayer.NotBot && App.PlayersHolder.SelfPlayer.IsSelf)
            {
                App.PlayersHolder.SelfPlayer.SpawnShip();
            }
            ShipKills = 0;
            ShipDamage = 0;
            ShipSpawnTime = App.Backend.PlayerData.Now;
            // The keys are copied with ToArray because writing to a Dictionary while enumerating
            // its Keys throws InvalidOperationException.
            foreach (CannonballType ballType in ShipDamageByCannonballType.Keys.ToArray())
            {
                ShipDamageByCannonballType[ballType] = 0;
            }

            Boot.WaitTime(1, () =>
            {
                if (!PhotonNetwork.inRoom)
                {
                    return;
                }

                App.UI.TryShowBattle();
                App.PlayersHolder.SelfShip.InitSupportWeapon();
                App.PlayersHolder.SelfShip.StartShip();
                BattleStarted.SafeRaise(this, EventArgs.Empty);
                MatchStarted.SafeRaise(this, EventArgs.Empty);
                App.UI.MiniMap.Init();
                // AddSeconds(0) passes the current time, unlike the first start, which passes the
                // end of the match time.
                App.UI.Match.StartMatch(DateTime.UtcNow.AddSeconds(0));
                ResetConsumables();
                App.EventsManager.Raise(EventLogic.PlayerResurrected);
                App.MapBattle.PlayMusic();
                Boot.WaitTime(0.5f, () =>
                {
                    App.PlayersHolder.SelfPlayer.ActorEntity.Statistics.Kills = PlayerPrefs.GetInt("KLS", 0);
                    App.PlayersHolder.SelfPlayer.ActorEntity.Statistics.Damage = PlayerPrefs.GetInt("DMG", 0);
                });
            });
        }

        /// <summary>
        /// Ignores loading outside a room, sends a debug analytics event, then loads.
        /// </summary>
        void Dispatcher_OnLoad(int[] shipIds, int loadTime)
        {
            if (!PhotonNetwork.inRoom || PhotonNetwork.room == null)
            {
                return;
            }

            // DEBUG
            string eventName_ = "Dispatcher_OnLoad";
            App.Analytics?.DebugEvent(eventName_);
            App.Analytics?.ForceSend();
            // DEBUG

            Load(shipIds, loadTime);
        }

        /// <summary>
        /// Raises ExitFromBattleByGameClose and stops when no battle map is loaded. Otherwise it
        /// marks the match gathered, preloads views for every ship id, spawns the local ship, marks
        /// it loaded, and sends Ready with the local player id cast to a byte.
        /// </summary>
        void Load(int[] shipIds, int loadTime)
        {
            if (App.MapBattle == null)
            {
                App.EventsManager.Raise(EventLogic.ExitFromBattleByGameClose);

                return;
            }

            Gathered = true;
            IsGathering = false;
            App.PlayersHolder.Load();
            App.UI.Status.BattleLoad(loadTime);
            App.UI.ShowSplashLoading(false);
            for (int i = 0; i < shipIds.Length; i++)
            {
                App.ViewData.LoadBattle(shipIds[i]);
            }
            if (App.PlayersHolder.SelfPlayer.NotBot && App.PlayersHolder.SelfPlayer.IsSelf)
            {
                App.PlayersHolder.SelfPlayer.SpawnShip();
            }
            Loaded = true;
            Debug.LogFormat("Sending Ready {0} {1}", App.PlayersHolder.SelfPlayer.Id, App.PlayersHolder.SelfPlayer.Name);

            // DEBUG
            string eventName_ = "READY EVENT SEND";
            App.Analytics?.DebugEvent(eventName_);
            App.Analytics?.ForceSend();
            // DEBUG

            _battle.Actions.Ready((byte)App.PlayersHolder.SelfPlayer.Id);
        }

        /// <summary>
        /// Handles the start signal. The master client closes a room that is still open or visible
        /// and raises ExitFromStuckRoom. After startTime seconds the match is marked started. Bots
        /// are created 2 seconds after the signal if the game had not yet started. After 1 second
        /// the battle UI is shown and the match timers are reset.
        /// </summary>
        void Dispatcher_OnStart(int startTime, byte[] botIds)
        {
            // DEBUG
            string eventName_ = "Dispatcher_OnStart_Handle_Event";
            App.Analytics?.DebugEvent(eventName_);
            App.Analytics?.ForceSend();
            // DEBUG

            if (!PhotonNetwork.inRoom)
            {

                return;
            }

            if (PhotonNetwork.isMasterClient && (PhotonNetwork.room.IsOpen || PhotonNetwork.room.IsVisible))
            {
                CloseAndInvisibilityRoom();
                App.EventsManager.Raise(EventLogic.ExitFromStuckRoom);
                Debug.Log("Room closed and Invisibility on Dispatcher_OnStart");
            }

            // DEBUG
            eventName_ = "Dispatcher_OnStart OK - we are not in room";
            App.Analytics?.DebugEvent(eventName_);
            App.Analytics?.ForceSend();
            // DEBUG

            App.UI.TableReward.waitForReward = false;
            Debug.LogFormat("##############OnStart");
            PreStarted = true;

            // startTime is used as a delay in seconds; the check inside the callback covers
            // leaving the room during the wait.
            Boot.WaitTime(startTime, () =>
            {
                if (!PhotonNetwork.inRoom)
                {
                    return;
                }
                Started = true;

                // The UI countdown ends Settings.matchTime seconds after this moment.
                App.UI.Match.StartMatch(DateTime.UtcNow.AddSeconds(Settings.matchTime));
                gameStarted = true;
                // Unity time at the start, kept public as timeWhenGameStarted; the gathering
                // handler resets it to 0.
                timeWhenGameStarted = Time.time;
                App.PlayersHolder.Start();

                // DEBUG
                eventName_ = "battle_start_ex";
                Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                analyticsData.Add("battle_id", RoomName);
                analyticsData.Add("battle_mode", Settings.mode.ToString());
                analyticsData.Add("living_players", App.PlayersHolder.AllPlayers.Count(player => player.NotBot));
                App.Analytics?.DebugEvent(eventName_, analyticsData);
                App.Analytics?.ForceSend();
                // DEBUG

                DrataVia.Settings.Inst.BattlesStarted.Increment();
                // Counts battles begun at player level 6 or higher, in addition to the overall
                // count.
                if (App.Backend.PlayerLevel >= 6)
                    DrataVia.Settings.Inst.BattlesSinceLvl6.Increment();
                MatchStarted.SafeRaise(this, EventArgs.Empty);

                App.MapBattle.PlayMusic();

                Boot.WaitTime(5.0f, () =>
                {
                    if (App.PlayersHolder == null || App.PlayersHolder.SelfShip == null)
                        return;

                    // The move-button hint is shown five seconds in only when several conditions
                    // all hold: the input mode is Classic, the ship has no active mark, the scene
                    // name does not contain "Tutorial", and the "InGameTutor" count stored in
                    // PlayerPrefs is below 3.
                    if (App.BattleInput.CurrentInput != TypeControl.Classic)
                        return;
                    if (App.PlayersHolder.SelfShip.markActive == false)
                    {
                        {
                            if (!SceneManager.GetActiveScene().name.Contains("Tutorial"))
                            {
                                if (PlayerPrefs.GetInt("InGameTutor", 0) < 3)
                                {
                                    Vector3 pos = App.UIManager.GetButtonTransform(UIEnums.UIBattle_moveBtn_tutor, 0).position;
                                    Vector3 localPos = App.UI.transform.InverseTransformPoint(pos);
                                    // Places the hint 50 units below the move button, in the UI
                                    // root's local space.
                                    Vector3 offset = new Vector3(0, -50, 0);
                                    App.UI.pirateHook.transform.localPosition = localPos + offset;
                                    App.UI.pirateHook.SetActive(true);
                                }
                            }
                        }
                    }
                });
            });

            // gameStarted is read when the start signal arrives, not when the delay ends, so bots
            // are created only for a start that arrives before the game is running.
            if(!gameStarted)
                Boot.WaitTime(2, () =>
                {
                    if (botIds != null && botIds.Length > 0)
                    {
                        App.PlayersHolder.CreateBotPlayers(botIds);
                    }
                });

            App.UI.ShowSplashLoadingComplete(true);
            // This callback is where MatchStartTime, ShipSpawnTime and LastTimeControlsChanged get
            // the same backend timestamp. It also zeroes the input-mode totals, so
            // ShipSpawnTimeFromMatchStart begins at zero.
            Boot.WaitTime(1, () =>
            {
                if (!PhotonNetwork.inRoom)
                {
                    return;
                }
                App.UI.TryShowBattle();
                App.UI.MiniMap.Init();
                ResetConsumables();
                App.UI.Status.BattleStart(startTime);
                BattleStarted.SafeRaise(this, EventArgs.Empty);
                AnalyticsData.BattleStart(this);
                _battlePingAnalytics.BattleStarted();
                battlePerfomance?.Init(RoomName);
                battlePerfomance?.StartWatch();

                MatchStartTime = App.Backend.PlayerData.Now;
                ShipSpawnTime = App.Backend.PlayerData.Now;
                LastTimeControlsChanged = App.Backend.PlayerData.Now;

                InputModeTimeUsed[TypeControl.Classic] = 0;
                InputModeTimeUsed[TypeControl.Hybrid] = 0;
                InputModeTimeUsed[TypeControl.Steering] = 0;
            });
        }

        /// <summary>
        /// Copies the local player's bomb, sailcloth, plank and speed-buff counts into the battle
        /// UI, and does so only while in a room.
        /// </summary>
        void ResetConsumables()
        {
            if (PhotonNetwork.inRoom && PhotonNetwork.room != null)
            {
                App.UI.Battle.SetBombs(App.PlayersHolder.SelfPlayer.ActorEntity.Ammo.Bomb);
                App.UI.Battle.RepairSails.SetAmount(App.PlayersHolder.SelfPlayer.ActorEntity.Consumables.Sailcloth);
                App.UI.Battle.RepairHulls.SetAmount(App.PlayersHolder.SelfPlayer.ActorEntity.Consumables.Plank);
                App.UI.Battle.SpeedBuff.SetAmount(App.PlayersHolder.SelfPlayer.ActorEntity.Consumables.SpeedBuff);
            }
        }

        /// <summary>
        /// Applies a health change to the target ship. Both the target and the instigator must
        /// resolve, or the change is dropped. Hits on the local ship also shake the camera.
        /// </summary>
        void Dispatcher_OnHealth(byte playerId, byte targetPlayerId, PartType part, int health)
        {
            if (!PhotonNetwork.inRoom)
            {
                return;
            }

            var targetShip = App.PlayersHolder.GetShipByID(targetPlayerId);
            var instigtorShip = App.PlayersHolder.GetShipByID(playerId);

            if (targetShip == null || instigtorShip == null)
            {
                return;
            }

            if (instigtorShip != null)
            {
                if (instigtorShip == App.PlayersHolder.SelfShip && App.PlayersHolder.SelfPlayer != null)
                {
                    if (App.BattleLog) Debug.LogFormat("SetHealth \"{0}\" \"{1}\" {2} {3}", instigtorShip.PlayerName, targetShip.PlayerName, part, health);
                }
            }
            else
            {
                if (App.BattleLog) Debug.LogFormat("SetHealth \"{0}\" {1} {2}", targetShip.PlayerName, part, health);
            }

            if (targetShip != null)
            {
                targetShip.SetHealth(instigtorShip, part, health);
                if (targetShip.IsMine)
                {
                    // receivedHits counts hits from the last half second: each hit adds one, and a
                    // timer takes it away 0.5 seconds later. With four hits inside half a second,
                    // the fourth gives the heavy shake.
                    receivedHits++;
                    Boot.WaitTime(.5f, () =>
                    {
                        if (App.Match != null && this != null && receivedHits > 0)
                        {
                            receivedHits--;
                        }
                    });
                    CameraShaker.Instance?.Shake(receivedHits > 3 ? App.ViewData.CameraShakeEffects.ShipHeavyDamageReceived.Instance : App.ViewData.CameraShakeEffects.ShipLightDamageReceived.Instance);
                }
            }
        }

        /// <summary>
        /// Throws when the ship id is unknown or the consumable type is not handled. Timing starts
        /// from the local server timestamp; the startTime argument is only logged. Durations are in
        /// milliseconds, and the cooldown ends after duration plus reload; e.g. duration 5 and
        /// reload 20 end the cooldown 25000 ms after the start.
        /// </summary>
        void Dispatcher_OnConsume(byte playerId, int startTime, ConsumeType type)
        {
            if (!PhotonNetwork.inRoom)
            {
                return;
            }

            var ship = App.PlayersHolder.GetShipByID(playerId);

            if (ship == null)
            {
                throw new Exception(string.Format("OnConsume Unknown Ship \"{0}\"", playerId));
            }

            if (App.BattleLog)
            {
                Debug.LogFormat("OnConsume {0} \"{1}\" {2}",
                    playerId == App.PlayersHolder.SelfPlayer.Id ? "Self" : "Other",
                    ship.PlayerName,
                    type);
            }

            var consumble = App.Backend.GetConsumable(type);
            var startTimestamp = PhotonNetwork.ServerTimestamp;
            var durationInt = consumble.Duration * 1000;
            var reloadInt = consumble.Reload * 1000;
            var finishTimestamp = startTimestamp + durationInt + reloadInt;

            if (App.BattleLog)
            {
                Debug.LogFormat("Consuming startTime {0}, Net.time {1}, Net.timeStamp {2}, dur {3}, amt {4}, rld {5}, type {6}",
                    startTime,
                    PhotonNetwork.time*1000,
                    PhotonNetwork.ServerTimestamp,
                    durationInt,
                    consumble.Amount,
                    reloadInt,
                    type);
            }

            // Only the local player's uses are counted, per type.
            if (App.PlayersHolder.SelfPlayer.Id == playerId)
                ConsumablesConsumedAmount[type]++;            

            switch (type)
            {
                case ConsumeType.Plank:
                    ship.RestoreHulls(startTimestamp, durationInt, consumble.Amount);
                    if (playerId == App.PlayersHolder.SelfPlayer.Id)
                    {
                        App.UI.Battle.RepairHulls.SetAmount(App.PlayersHolder.SelfPlayer.ActorEntity.Consumables.Plank);
                        App.UI.Battle.RepairHulls.SetCooldown(finishTimestamp);
                    }
                    break;
                case ConsumeType.Sailcloth:
                    ship.RestoreSails(startTimestamp, durationInt, consumble.Amount);
                    if (playerId == App.PlayersHolder.SelfPlayer.Id)
                    {
                        App.UI.Battle.RepairSails.SetAmount(App.PlayersHolder.SelfPlayer.ActorEntity.Consumables.Sailcloth);
                        App.UI.Battle.RepairSails.SetCooldown(finishTimestamp);
                    }
                    break;
                case ConsumeType.SpeedBuff:
                    ship.BuffSpeed(startTimestamp, durationInt, consumble.Amount);
                    if (playerId == App.PlayersHolder.SelfPlayer.Id)
                    {
                        App.UI.Battle.SpeedBuff.SetAmount(App.PlayersHolder.SelfPlayer.ActorEntity.Consumables.SpeedBuff);
                        App.UI.Battle.SpeedBuff.SetCooldown(finishTimestamp);
                        // Converts the duration back to seconds for the wind effect, e.g. 5000 ms
                        // becomes 5.
                        float durationInSeconds = (float) TimeSpan.FromMilliseconds(durationInt).TotalSeconds;
                        App.UI?.Battle?.WindIndicators?.EnableMistral(durationInSeconds);
                    }
                    break;
                default:
                    throw new Exception(string.Format("Unknown Consume Type \"{0}\"", type));
            }
        }

        /// <summary>
        /// The finish is handled 1.5 seconds after the event arrives.
        /// </summary>
        void Dispatcher_OnFinish(int playerId, bool won)
        {
            Boot.WaitTime(1.5f, () => { Dispatcher_OnFinishDelayed(playerId, won); });
        }

        /// <summary>
        /// Ignored when no longer in a room. Otherwise it copies the local ship's totals, stops the
        /// finishing ship if it is still alive, and sets Result only when the finishing player is
        /// the local one. A player who did not die gets a death time equal to the end, so
        /// SurvivalTime covers the whole match.
        /// </summary>
        void Dispatcher_OnFinishDelayed(int playerId, bool won)
        {
            Debug.LogError("ON FINISH");
            if (!PhotonNetwork.inRoom)
            {
                return;
            }

            Kills = App.PlayersHolder.SelfShip.Kills;
            Damage = App.PlayersHolder.SelfShip.Damage;
            
            Finished = true;
            var ship = App.PlayersHolder.GetShipByID(playerId);
            Debug.LogError("ON FINISH2");
            
            Debug.LogFormat("OnFinish Player {0} {1}", ship.PlayerName, (won ? "victory" : "defeat"));

            List<Player> sortedPlayers = new List<Player>(App.PlayersHolder.Teammates);
            sortedPlayers.Sort(SortPlayersByDamage);
            // The place is 1-based after sorting teammates by damage, highest first. For example,
            // damages 500, 300 and 200 with the local player on 300 give place 2. If the local
            // player is not among the teammates, IndexOf returns -1 and the place is 0.
            playerPlaceOnFinish = sortedPlayers.IndexOf(App.PlayersHolder.SelfPlayer) + 1;

            if (ship.NotDead)
            {
                ship.StopShip();
            }
            Debug.LogError("ON FINISH3");

            if (playerId == App.PlayersHolder.SelfPlayer.Id)
            {
                Result = won ? BattleResult.Victory : BattleResult.Defeat;
                if (won)
                {
                    Debug.LogError("ON FINISH WIN");
                    SelfPlayerVictory.SafeRaise(this, EventArgs.Empty);
                }
                else
                {
                    Debug.LogError("ON FINISH DEFEAT");
                    SelfPlayerDefeat.SafeRaise(this, EventArgs.Empty);
                }
            }
            InGame = false;

            if (!PlayerIsDead)
            {
                MatchSelfDeathTime = App.Backend.PlayerData.Now;
            }
            MatchEndTime = App.Backend.PlayerData.Now;

            AnalyticsData.BattleEnd(this, AnalyticsData.QuitReason.Normal);
            AnalyticsData.ShipSpawn(this, ship);
            FacebookSDK.BattleFinished(App.Backend.Battles);
        }

        /// <summary>
        /// Sorts by descending damage, e.g. 500 comes before 300; a null on either side compares as
        /// equal.
        /// </summary>
        int SortPlayersByDamage(Player left, Player right)
        {
            if(right == null || left == null)
            {
                return 0;
            }
            return right.Damage.CompareTo(left.Damage);
        }

        /// <summary>
        /// Treats a player who leaves as destroyed, but only for another player's living ship after
        /// the game has started; unknown, dead or local ships are ignored.
        /// </summary>
        void Dispatcher_OnLeave(byte playerId)
        {
            var ship = App.PlayersHolder.GetShipByID(playerId);

            if (ship == null || ship.Dead)
            {
                return;
            }

            if(ship.Player.IsSelf)
            {
                return;
            }

            if (!gameStarted) return;

            ShipDeath(ship);
        }

        /// <summary>
        /// Handles a kill. It refreshes the local totals, ignores a target that is already dead so
        /// a repeated event counts once, marks the death and the killer, and rewards a kill made by
        /// the local ship. When the local ship dies, it saves the totals for the respawn, sets
        /// Result to Defeat, and switches to the death camera.
        /// </summary>
        void Dispatcher_OnDestroy(byte playerId, byte targetPlayerId)
        {
            if (!PhotonNetwork.inRoom)
            {
                return;
            }

            Kills = App.PlayersHolder.SelfShip.Kills;
            Damage = App.PlayersHolder.SelfShip.Damage;

            var targetShip = App.PlayersHolder.GetShipByID(targetPlayerId);

            if (targetShip.Dead)
            {
                return;
            }

            ShipDeath(targetShip);
            var instigatorShip = App.PlayersHolder.GetShipByID(playerId);
            targetShip.SetKiller(instigatorShip);

            if (instigatorShip == App.PlayersHolder.SelfShip)
            {
                ShipKills += 1;
                App.UI.FragReward.Show(App.Backend.KillReward.Value);
                App.UI.KillIndicator.AddKill(targetShip);
            }

            if (targetShip.IsMine)
            {
                // Saved under "KLS" and "DMG" so that RespawnPlayer can restore them on the next
                // ship.
                PlayerPrefs.SetInt("KLS", Kills);
                PlayerPrefs.SetInt("DMG", Damage);

                Result = BattleResult.Defeat;

                App.UI.ShowDeath();
                // The death screen is told whether any ships are left to choose from.
                App.UI.Death.Init(instigatorShip, App.UI.UIChooseShip.availableShipsCount > 0);
                
                // With no ships left to choose, this death ends the battle for the player, so the
                // end analytics and performance statistics are sent now instead of waiting for the
                // finish; the ship's life and the player's match end at this death.
                if (App.UI.UIChooseShip.availableShipsCount <= 0 && App.Match != null && App.Match.InGame)
                {
                    MatchSelfDeathTime = MatchEndTime = App.Backend.PlayerData.Now;
                    AnalyticsData.BattleEnd(this, AnalyticsData.QuitReason.Normal);
                    battlePerfomance?.StopWatch();
                    battlePerfomance?.SendStatistics();
                    Debug.Log(battlePerfomance?.Current?.ToString());
                }
                
                App.MenuCamera.InitAsDeathCam(targetShip.transform.position);
                Boot.PlaceCam(App.MenuCamera.CamSlot.transform);
                App.MenuCamera.SetTarget(targetShip.View.camFrontDist, targetShip.View.shipHeightMax, true);
                App.ShipCamera.Deinit();
                SelfPlayerDeath.SafeRaise(this, EventArgs.Empty);
                // Set again after the branch above, and PlayerIsDead now stops
                // Dispatcher_OnFinishDelayed from overwriting it with the finish time.
                MatchSelfDeathTime = App.Backend.PlayerData.Now;
                PlayerIsDead = true;
                Debug.LogFormat($"<color=red><b>Player is dead!</b></color> Time until death (seconds) = {(int)SurvivalTime.TotalSeconds}");
                FacebookSDK.BattleFinished(App.Backend.Battles);
                AnalyticsData.ShipSpawn(this, targetShip);
            }
        }

        /// <summary>
        /// Passes the dispatcher's damage and kills for the player's ship to StatsChanged; the ship
        /// is whatever the lookup returns for that id.
        /// </summary>
        void Dispatcher_OnStatsChange(byte playerId, int damage, int kills)
        {
            var ship=App.PlayersHolder.GetShipByID(playerId);
            StatsChanged(ship, damage, kills);
        }

        /// <summary>
        /// Marks the ship dead and then notifies ShipDestroyed subscribers, in that order.
        /// </summary>
        void ShipDeath(Ship ship)
        {
            ship.SetDeath();
            ShipDestroyed(ship);
        }

        /// <summary>
        /// Hides the ship and then notifies ShipRemoved subscribers.
        /// </summary>
        void ShipHide(Ship ship)
        {
            ship.Hide();
            ShipRemoved(ship);
        }

        public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            Debug.LogFormat("OnPhotonPlayerDisconnected {0} {1}", otherPlayer.ID, otherPlayer.NickName);
        }
    /// <summary>
    /// Created in JoinRandom. Init, OnPhotonDespawn and OnPhotonEvent dereference it, and
    /// ApplyReward checks it for null.
    /// </summary>
    private Common.Client.Battle.BattleController _battle;

        private int _selectedMode;
        private int _overridedSelectedMode;
        /// <summary>
        /// 1-based place among teammates by damage, set on finish; 0 when the local player is not
        /// among the teammates.
        /// </summary>
        private int playerPlaceOnFinish;

        public int SelectedMode
        {
            get { return _selectedMode; }
        }

        public int OverridedMode
        {
            get { return _overridedSelectedMode; }
        }

        public int PlayerPlaceOnFinish
        {
            get { return playerPlaceOnFinish; }
        }

        /// <summary>
        /// Fetches service tokens first. On success it builds the battle controller from the battle
        /// token, shared world data and this class's event dispatcher, and stores the profile token
        /// in the player properties. It then creates a tutorial room or joins a random one. On
        /// failure it returns to the main menu and disconnects.
        /// </summary>
        public void JoinRandom()
        {
            App.Backend.GetServiceTokens(delegate(string battleToken, string profileToken)
            {
                _battle = new Common.Client.Battle.BattleController(battleToken, new WorldEntity(App.Backend.Resources.Consumables, App.Backend.CannonballTypes), _events);
                PhotonNetwork.player.SetCustomProperties(App.Net.CreatePlayerProps(profileToken), null, false);
                Debug.LogFormat("Trying Join Random Room");
                

                if (App.TutorialHandler.IsActive)
                {
                    App.Match.SetMode(App.TutorialHandler.Mode, (int)BattleModes.Tutorial);

                    if(App.Backend.Battles > 0)
                    {
                        // Players with no battles yet get -1 instead of the mode's player limit.
                        App.Net.CreateRoomTutorial(App.Match.GetSelectedBattleModeDataByMode().MaxPlayers);
                    }
                    else
                    {
                        App.Net.CreateRoomTutorial(-1);
                    }
  
                }
                else
                {
                    // A random room is joined only after more than six battles; until then a
                    // tutorial room is created with the tutorial override mode.
                    if(App.Backend.Battles > 6)
                    {
                        var selectedMode = App.Match.GetSelectedBattleModeDataByMode();
                        var roomProps = App.Match.GetRoomHash();
                        App.Net.JoinRandomRoom(roomProps, (byte)selectedMode.MaxPlayers);
                    }
                    else
                    {
                        var selectedModeData = App.Match.GetSelectedBattleModeDataByMode();
                        App.Match.SetMode(App.Match.SelectedMode, (int)BattleModes.Tutorial);
                        App.Net.CreateRoomTutorial(selectedModeData.MaxPlayers);
                    }
                }
            }, delegate
            {
                App.UI.ShowMainMenu();
                App.Net.Disconnect();
            });
        }

        /// <summary>
        /// Counts only real switches, where the old and new modes differ.
        /// </summary>
        public int InputModeChangedTimes { get; private set; }

        /// <summary>
        /// Seconds spent in each control mode; OnPhotonSpawn rebuilds it and the battle start
        /// zeroes it.
        /// </summary>
        public Dictionary<TypeControl, double> InputModeTimeUsed { get; private set; }

        public DateTime LastTimeControlsChanged { get; private set; }

        public Dictionary<ConsumeType, int> ConsumablesConsumedAmount { get; private set; }

        /// <summary>
        /// Object1 is the previous mode and Object2 the new one. The time since the last switch is
        /// added to the previous mode's total; e.g. switching away from Classic 30 seconds after
        /// the baseline adds 30 to Classic.
        /// </summary>
        void OnInputModeChanged(object sender, EventArgsGeneric<TypeControl, TypeControl> e)
        {
            Debug.LogFormat($"<b>Match OnInputModeChanged(): got yer mode changed!</b> old = {e.Object1}, new = {e.Object2}, current times = {InputModeChangedTimes}");

            if (e.Object1 != e.Object2)
            {
                InputModeChangedTimes++;

                Debug.LogFormat($"Match OnInputModeChanged(): now it's {InputModeChangedTimes} times!");

                InputModeTimeUsed[e.Object1] += (App.Backend.PlayerData.Now - LastTimeControlsChanged).TotalSeconds;
                LastTimeControlsChanged = App.Backend.PlayerData.Now;

                Debug.LogFormat($"Match OnInputModeChanged(): control mode {e.Object1} was used for total {InputModeTimeUsed[e.Object1]} seconds until now!");
            }
        }

        /// <summary>
        /// Set by the map-load callback started in Dispatcher_OnGathering and polled by ChooseShip
        /// before the choice UI is shown.
        /// </summary>
        public bool mapLoaded;
        private const int STEP = 2;
        public float timeWhenGameStarted = 0f;
        /// <summary>
        /// Separates the first spawn from respawns and gates ChooseShip and the leave handling; it
        /// is set when the start delay ends and cleared on gathering and in Init.
        /// </summary>
        public bool gameStarted;
        /// <summary>
        /// Number of hits on the local ship within the last half second; it drives the camera shake
        /// strength.
        /// </summary>
        private int receivedHits;

        /// <summary>
        /// Dispatcher handed to the battle controller in JoinRandom.
        /// </summary>
        private Common.Client.Battle.EventDispatcher _events = new Common.Client.Battle.EventDispatcher();
    }
}
