/*
 * Keeps the registry of players and ships for one battle and links them as they arrive over
 * Photon. Server spawn data from SpawnPlayer is applied at once if the player exists, or stored
 * until OnPlayerSpawned registers that player; the master client then instantiates the ship.
 * OnShipSpawned pairs each ship with its player by PlayerId and calls Player.Init, so a player
 * must be registered before its ship arrives. Load splits players into teammates and enemies
 * relative to the local player, Start starts every ship, and DespawnAllShips or a match spawn
 * event empties every collection through ClearAll.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Warship.Runtime.Entity;
using Warship.PhotonPlugin.Client.Contracts;
using UnityEngine;

namespace DrataVia
{
    public class PlayersHolder : IPlayersHolder
    {
        /// <summary>
        /// Raised by AddTeammates and AddEnemies for each player added to a team list.
        /// </summary>
        public event EventHandler<EventArgsGeneric<Player>> TeammatesAdded;
        public event EventHandler<EventArgsGeneric<Player>> EnemiesAdded;
        public event EventHandler<EventArgsGeneric<Ship>> ShipAdded;
        public event EventHandler ShipsStarted;

        #region Public
        public ReadOnlyCollection<Player> AllPlayers { get { return _allPlayers.AsReadOnly(); } }
        /// <summary>
        /// Each wrapper is over the list instance current at the time of the call; Load replaces
        /// the team lists, so a wrapper taken earlier keeps showing the old list.
        /// </summary>
        public ReadOnlyCollection<Player> Teammates { get { return _teammates.AsReadOnly(); } }
        public ReadOnlyCollection<Player> Enemies { get { return _enemies.AsReadOnly(); } }
        public ReadOnlyCollection<Ship> AllShips { get { return _allShips.AsReadOnly(); } }

        public Player SelfPlayer { get { return _player; } }
        public Ship SelfShip { get { return _ship; } }
        #endregion

        #region private
        /// <summary>
        /// Spawn data received before the matching Player exists, keyed by player id and read in
        /// OnPlayerSpawned.
        /// </summary>
        Dictionary<int, PlayerSpawnData> _playersSpawnData = new Dictionary<int, PlayerSpawnData>();
        /// <summary>
        /// Players keyed by Id (Photon owner id or bot id); a duplicate id makes OnPlayerSpawned
        /// throw.
        /// </summary>
        Dictionary<int, Player> _players = new Dictionary<int, Player>();
        /// <summary>
        /// Ships keyed by the PlayerId they were instantiated with.
        /// </summary>
        Dictionary<int, Ship> _ships = new Dictionary<int, Ship>();

        List<Player> _allPlayers = new List<Player>();
        List<Ship> _allShips = new List<Ship>();

        List<Player> _otherPlayers = new List<Player>();
        List<Ship> _otherShips = new List<Ship>();

        List<Player> _teammates = new List<Player>();
        List<Player> _enemies = new List<Player>();

        Player _player;
        Ship _ship;
        #endregion
        #region API Unit
        public PlayersHolder()
        {
            // The spawn events are static, so the holder hears about every Player and Ship spawned
            // while it exists.
            MatchEvent.SpawnedEvent += OnPhotonSpawn;
            MatchEvent.DespawnedEvent += OnPhotonDespawn;
            Ship.ShipSpawned += OnShipSpawned;
            Player.SpawnedPlayer += OnPlayerSpawned;
        }
        #endregion
        #region API Ships        
        public bool IsSelf(Ship ship)
        {
            return _ship == ship;
        }

        /// <summary>
        /// False when either id is unknown, for example before that player has spawned.
        /// </summary>
        public bool AreEnemies(int playerId, int targetPlayerId)
        {
            return _players.ContainsKey(playerId) && _players.ContainsKey(targetPlayerId) && _players[playerId].Team != _players[targetPlayerId].Team;
        }

        /// <summary>
        /// Appends to the given list without clearing it; the bot's own ship is left out because
        /// its team matches.
        /// </summary>
        public void FillEnemies(List<BotEnemyStats> allEnemies, Bot bot)
        {
            foreach (var enemy in _allShips)
            {
                if (AreEnemies(bot.Ship.PlayerId, enemy.PlayerId))
                {
					allEnemies.Add(new BotEnemyStats() { Ship = enemy });
                }
            }
        }

        /// <summary>
        /// An existing player gets the entity and spawn index immediately; otherwise the data is
        /// stored, replacing any earlier entry for that id, until OnPlayerSpawned applies it.
        /// </summary>
        public void SpawnPlayer(byte playerId, PlayerEntity playerEntity, int spawnIndex, Position spawnPos)
        {
            if (_players.ContainsKey(playerId))
            {
                Player player = _players[playerId];
                player.SetPlayerEntity(playerEntity);
				player.SetSpawn(spawnPos.X, spawnPos.Y, spawnIndex);
				Debug.LogFormat("OnSpawnPlayer Has Player team {0} spawn {1} player {2} name {3}", playerEntity.Team, spawnIndex, playerId, player.Name);
			}
			else
			{
				if (_playersSpawnData.ContainsKey(playerId))
				{
					_playersSpawnData[playerId] = new PlayerSpawnData() { PlayerEntity = playerEntity, SpawnPos = spawnPos, SpawnIndex = spawnIndex };
				}
				else
				{
					_playersSpawnData.Add(playerId, new PlayerSpawnData() { PlayerEntity = playerEntity, SpawnPos = spawnPos, SpawnIndex = spawnIndex });
				}
			}
        }

        /// <summary>
        /// Requires the local player to be registered; ships start in the order they were added,
        /// and ShipsStarted is raised last.
        /// </summary>
        public void Start()
        {
            _player.SetStarted();

            for (int i = 0; i < _allShips.Count; i++)
            {
                _allShips[i].StartShip();
            }

            foreach (var pair in _players)
            {
                Debug.LogWarningFormat("Players key {0} id {1} name {2}", pair.Key, pair.Value.Id, pair.Value.Name);
            }

            EventHandlerExtensions.SafeRaise(ShipsStarted, this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null when no ship is registered for the id.
        /// </summary>
        public Ship GetShipByID(int targetPlayerId)
        {
            if (_ships.ContainsKey(targetPlayerId))
            {
                return _ships[targetPlayerId];
            }
            return null;
        }

        public Player GetPlayerByID(int id)
        {
            Debug.LogError("//TODO");
            return null;
        }
        #endregion

        /// <summary>
        /// A match spawn event resets every collection so the new battle starts empty.
        /// </summary>
        void OnPhotonSpawn(object sender, EventArgs e)
        {
            ClearAll();
        }

        void OnPhotonDespawn(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// Leaves out the player itself and any player without a ship.
        /// </summary>
        public List<Ship> GetPlayersHostileShips(Player player)
        {
            var ships = new List<Ship>();

            foreach (var other in AllPlayers)
            {
                if (other.Id != player.Id && other.Ship != null && AreEnemies(player.Id, other.Id))
                {
                    ships.Add(other.Ship);
                }
            }
            
            return ships;
        }

        /// <summary>
        /// Registers each spawned Player and throws on a duplicate id. The locally owned non-bot
        /// player becomes SelfPlayer, starts the battle and reports entry with the battle token;
        /// every other player goes to _otherPlayers. Stored spawn data is then applied, and the
        /// master spawns the ship. Bots arriving after gathering, once SelfPlayer exists, join a
        /// team list at once, while other players are sorted in by Load.
        /// </summary>
        public void OnPlayerSpawned(object sender, EventArgsGeneric<Player> e)
        {
            var pl = e.Object1;

            if (pl == null)
                return;

            if (!_players.ContainsKey(pl.Id))
            {
                _players.Add(pl.Id, pl);
            }
            else
            {
                throw new Exception($"Player with Id \"{pl.Id}\" and name \"{_players[pl.Id].Name}\" is already spawned! Trying to add player with name \"{pl.Name}\"");
            }

            Debug.LogFormat("OnPlayerSpawned id {0} name {1}", pl.Id, pl.Name + " " + pl.PhotonView.isMine);
            _allPlayers.Add(pl);

            if (pl.PhotonView.isMine && pl.NotBot)
            {
                _player = pl;
				App.Match.Battle.Start(_player.Id, App.Backend.PlayerData);

                #region analytics event
                string eventsName = "ENTERED EVENT SEND";
                App.Analytics?.DebugEvent(eventsName);
                App.Analytics?.ForceSend();
                #endregion
				App.Match.Battle.Actions.Entered((byte)_player.Id, App.Match.Battle.BattleToken);
            }
            else
            {
                _otherPlayers.Add(pl);
            }

            if (_playersSpawnData.ContainsKey(pl.Id))
            {
                var spawnInfo = _playersSpawnData[pl.Id];

                pl.SetPlayerEntity(spawnInfo.PlayerEntity);
                pl.SetSpawn(spawnInfo.SpawnPos.X, spawnInfo.SpawnPos.Y, spawnInfo.SpawnIndex);

                // Only the master client instantiates ships, so each networked ship is created
                // once for the room.
                if (App.Net.IsMaster)
                {
                    pl.SpawnShip();
                }
            }

            if (!App.Match.IsGathering && 
                pl.IsBot && 
                pl != null && 
                _player != null)
            {
                if (pl.Team == _player.Team)
                {
                    AddTeammates(pl);
                }
                else
                {
                    AddEnemies(pl);
                }

                // Both lists stay ordered by ship category.
                _teammates.Sort((a, b) => a.Category.CompareTo(b.Category));
                _enemies.Sort((a, b) => a.Category.CompareTo(b.Category));
            }
        }

        void AddTeammates(Player pl)
        {
            _teammates.Add(pl);
            EventHandlerExtensions.SafeRaise(TeammatesAdded, this, new EventArgsGeneric<Player>(pl));
        }

        void AddEnemies(Player pl)
        {
            _enemies.Add(pl);
            EventHandlerExtensions.SafeRaise(EnemiesAdded, this, new EventArgsGeneric<Player>(pl));
        }

        /// <summary>
        /// An id already registered is turned into a bot, and on the master its ship is spawned.
        /// For a new id, the master instantiates a Player with a random name and the bot id, which
        /// OnPhotonSpawn reads as instantiation values 0 and 1. BotsCreated is raised after the
        /// loop, even for an empty array.
        /// </summary>
        public void CreateBotPlayers(byte[] botIds)
        {
            var botNameGen = new BotNameGen();
            foreach (byte botId in botIds)
            {
                if (_players.ContainsKey(botId))
                {
                    _players[botId].SetAsBot();
                    if (App.Net.IsMaster)
                    {
                        _players[botId].SpawnShip();
                    }
                }
                else
                {
                    if (App.Net.IsMaster)
                    {
                        PhotonNetwork.Instantiate("Player", UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, 0, new object[] { botNameGen.RandomName(), botId});
                    }
                }
            }
            App.EventsManager.Raise(EventLogic.BotsCreated);
        }

        /// <summary>
        /// Rebuilds both team lists relative to SelfPlayer, which must be set and lands among its
        /// own teammates, raising an added event for every player.
        /// </summary>
        public void Load()
        {
            Debug.Log("PlayerHolder Load()");
            _teammates = new List<Player>();
            _enemies = new List<Player>();

            foreach (var pl in _allPlayers)
            {
                if (pl.Team == SelfPlayer.Team)
                {
                    AddTeammates(pl);
                }
                else
                {
                    AddEnemies(pl);
                }
            }
            _teammates.Sort((a, b) => a.Category.CompareTo(b.Category));
            _enemies.Sort((a, b) => a.Category.CompareTo(b.Category));
        }

        public void DespawnAllShips()
        {
            // With nothing registered the call only logs and returns, so a repeated call after a
            // full reset does no work.
            if (_player == null && _ship == null && _allShips.Count == 0)
            {
                UnityEngine.Debug.LogError("Хотели повторно, а вот нет. ");
                return;
            }

            Debug.Log(">>>>>>>>>>  DespawnAllShips ");

            // FinalClean and Clear run while _player is still set, so Clear's IsSelf check still
            // finds the local player; SelfPlayer is reset only in ClearAll at the end.
            foreach (var item in _players)
            {
                item.Value.FinalClean();
                item.Value.Clear();
            }

            foreach (Ship s in _allShips)
            {
                s.DespawnShip();
                s.Hide();
            }
            _allShips.Clear();
            _teammates.Clear();
            _enemies.Clear();

            if (_player != null)
            {
                _player.Clear();
            }

            ClearAll();
        }

        /// <summary>
        /// Resets both self references and every dictionary and list; used on match spawn and at
        /// the end of DespawnAllShips.
        /// </summary>
        void ClearAll()
        {
            _ship = null;
            _player = null;
            _players.Clear();
            _ships.Clear();
            _allPlayers.Clear();
            _allShips.Clear();
            _otherPlayers.Clear();
            _otherShips.Clear();
            _playersSpawnData.Clear();

            _teammates.Clear();
            _enemies.Clear();
        }

        /// <summary>
        /// Before the game has started, a second ship for the same player id is rejected with an
        /// error log; after the start it replaces the stored one. The owning player must be
        /// registered, otherwise the exception is thrown after the ship has already been stored in
        /// _ships and _allShips. The local player's ship becomes SelfShip, and Player.Init binds
        /// the ship before ShipAdded is raised.
        /// </summary>
        public void OnShipSpawned(object sender, EventArgsGeneric<Ship> e)
        {
            var ship = e.Object1;

            if (_ships.ContainsKey(ship.PlayerId) && !App.Match.gameStarted)
            {
                UnityEngine.Debug.LogError("ALREADY ADDED SHIP");
                return;
            }
            #region _ships
            if (_ships.ContainsKey(ship.PlayerId))
            {
                _ships[ship.PlayerId] = ship;
            }
            else
            {
                _ships.Add(ship.PlayerId, ship);
            }
            #endregion
            #region _allShips
            if (_allShips.Contains(ship))
            {
                UnityEngine.Debug.LogError("CONTAINS");
                int index = _allShips.IndexOf(ship);
                _allShips[index] = ship;
            }
            else
            {
                _allShips.Add(ship);
            }
            #endregion
            Player pl;

            if (!_players.TryGetValue(ship.PlayerId, out pl))
            {
                throw new Exception($"Player Not Found For Spawned Ship with PlayerId \"{ship.PlayerId}\"");
            }

            if (pl.IsSelf)
            {
                _ship = ship;
            }
            else
            {
                _otherShips.Add(ship);
            }

            pl.Init(ship);

            if (ShipAdded != null)
            {
                EventHandlerExtensions.SafeRaise(ShipAdded, this, new EventArgsGeneric<Ship>(ship));
            }
        }
    }
}
