/*
 * Contract for the registry of players and ships in a battle: read-only views of all players,
 * teammates, enemies and ships, the local player and ship, and lookups by id. Events announce
 * teammates, enemies and ships as they are added, and when ships start. Spawning takes a byte
 * player id, a spawn index and a Position, and bots are created from a byte array of ids, while
 * lookups and enemy checks use int ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Warship.PhotonPlugin.Client.Contracts;
using Warship.Runtime.Entity;

namespace DrataVia {
    public interface IPlayersHolder {
        event EventHandler<EventArgsGeneric<Player>> TeammatesAdded;
        event EventHandler<EventArgsGeneric<Player>> EnemiesAdded;
        event EventHandler<EventArgsGeneric<Ship>> ShipAdded;
        event EventHandler ShipsStarted;

        ReadOnlyCollection<Player> AllPlayers { get; }
        ReadOnlyCollection<Player> Teammates { get; }
        ReadOnlyCollection<Player> Enemies { get; }
        ReadOnlyCollection<Ship> AllShips { get; }
        Player SelfPlayer { get; }
        Ship SelfShip { get; }

        bool IsSelf(Ship ship);
        bool AreEnemies(int playerId, int targetPlayerId);
        void FillEnemies(List<BotEnemyStats> allEnemies, Bot bot);
        void SpawnPlayer(byte playerId, PlayerEntity playerEntity, int spawnIndex, Position spawnPos);
        void Start();
        Ship GetShipByID(int targetPlayerId);
        Player GetPlayerByID(int id);
        List<Ship> GetPlayersHostileShips(Player player);
        void CreateBotPlayers(byte[] botIds);
        void Load();
        void DespawnAllShips();
    }
}
