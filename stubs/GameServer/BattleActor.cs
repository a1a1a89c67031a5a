// Stands in for the game's servers' side of a player in a battle: the game's ActorEntity on the server's copy of the
// player, which the battle plug-in's stand-in sails; its result goes to the server's copy of the player.
using InProcessPhoton;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.Runtime.Entity;
using Warship.Runtime.IO;

namespace GameServer
{
    /// <summary>
    /// A player's actor: a shot spends what the game's actor spends (a bomb, a loaded gun), a consumable what its use
    /// spends, on the game's world clock as the client's actor counts them.
    /// </summary>
    internal sealed class BattleActor : IBattleActor
    {
        private readonly GameServer _server;
        private readonly Account _account;
        private readonly ActorEntity _actor;
        private readonly WorldEntity _world = new WorldEntity(DrataVia.App.Backend.Resources.Consumables, DrataVia.App.Backend.CannonballTypes);

        public BattleActor(GameServer server, Account account, ActorEntity actor)
        {
            _server = server;
            _account = account;
            _actor = actor;
        }

        public bool Shoot(Broadside broadside, CannonballType ammo, int flight) => _actor.Shoot(broadside, ammo, _world.Now, _world.Now + flight);

        public bool Consume(ConsumeType type) => _actor.ApplyConsume(_world, type);

        public void Finish(int mode, int damage, int kills, bool win)
        {
            _actor.Statistics = new BattleStatistics { Damage = damage, Kills = kills, Win = win };
            _server.StoreBattleResult(_account, new BattleResult
            {
                Statistics = _actor.Statistics,
                Ammo = _actor.Ammo,
                Buffs = _actor.Buffs,
                Consumables = _actor.Consumables,
                Ship = _actor.Ship.Id,
                Mode = mode
            });
        }
    }
}
