// Stands in for the game's Photon server plug-in, the battle's authority in each room: it answers what the clients send
// to actor 0 (entered with the battle token, ready, the chosen ship, shots, hits, consumables) and the actors' leaving
// with the contract's battle events (gathering, ship choice, spawns, loading, start with its bots, health, destroy,
// stats, consumables, leave, finish) in the order the game's Match expects, keeping each ship's health with the common
// ship entities. Timings come from the room's properties; the ships, the bots, the consumables, the balls' flight and
// damage, and each player's actor from the host that plugs it in (PhotonServer.PluginFactory = room => new
// BattlePlugin(...)).
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Client.Contracts.Events;
using Warship.PhotonPlugin.Client.Contracts.Events.Start;
using Warship.PhotonPlugin.Client.Contracts.Operations;
using Warship.PhotonPlugin.Common;

namespace InProcessPhoton
{
    /// <summary>
    /// A player sailing a ship in a battle, as the host's rules keep it: what its shots and consumables spend, and its
    /// result once the battle is over for it.
    /// </summary>
    public interface IBattleActor
    {
        /// <summary>False: refused (no bomb left, the broadside reloading); its ball flies flight ms.</summary>
        bool Shoot(Broadside broadside, CannonballType ammo, int flight);

        /// <summary>False: none is left, or it is not ready again.</summary>
        bool Consume(ConsumeType type);

        void Finish(int mode, int damage, int kills, bool win);
    }

    /// <summary>
    /// One battle: the first entered player starts the gathering (GatheringTime); then bots fill the room up to
    /// MaxPlayers (a tutorial room: one bot), sailing the room's mode's fleet in turn, and every player is offered the
    /// ships it can sail for LoadingTime seconds; the spawns and the loading follow once all have chosen, the start once
    /// all are ready (or LoadingTime is up), and the finish after StartTime + MatchTime or as soon as a team has no ship
    /// left to sail. With MultiSpawn a sunk player is offered its ships again. Each player sails as the actor the host
    /// gives for its ship, which spends its shots and consumables and takes its result. A hit deals the damage the
    /// host's rules give; a hull hit needs a shot of that ammo whose ball still flies, and spends it (its flight time by
    /// the host's rules, as the game's GunsEntity keeps it), while a ball that tears the sails flies on.
    /// </summary>
    public sealed class BattlePlugin : IRoomPlugin
    {
        /// <summary>The event code the game's battle events travel under, both ways.</summary>
        public const byte EventCode = 5;
        public const byte EnteredCode = 4, ReadyCode = 3, ChosenCode = 6;
        public const byte FirstBotId = 100;

        private enum Phase { Gathering, Choosing, Loading, Started, Finished }

        private sealed class Fighter
        {
            public byte Id;
            /// <summary>0: a bot.</summary>
            public int Actor;
            public Team Team;
            public int Index;
            public int ShipId;
            public ShipEntity Ship;
            /// <summary>The ships offered to a player, by id; a bot's one ship.</summary>
            public Dictionary<int, ShipEntity> Ships;
            public bool Alive, Chosen, Ready, Left;
            public int Damage, Kills;
            public string Token;
            /// <summary>A player's actor, from its spawn on; null for a bot.</summary>
            public IBattleActor Player;
            public bool Reported;
        }

        private readonly Func<string, Dictionary<int, ShipEntity>> _ships;
        private readonly Func<int, List<ShipEntity>> _fleet;
        private readonly Func<ConsumeType, (int Amount, int Duration)> _consumables;
        private readonly List<Fighter> _fighters = new List<Fighter>();
        private readonly Func<CannonballType, ShipEntity, int> _flight;
        private readonly Func<ShipEntity, CannonballType, PartType, short, int> _damage;
        private readonly Func<string, int, IBattleActor> _actors;
        /// <summary>Each shot's end of flight (server time), in firing order.</summary>
        private readonly Dictionary<(byte, CannonballType), Queue<int>> _shots = new Dictionary<(byte, CannonballType), Queue<int>>();
        private ServerRoom _room;
        private Phase _phase;
        private object _timer;
        private int _gatheringEnd;

        /// <param name="ships">The ships a player (by the battle token it entered with) can sail, by id.</param>
        /// <param name="fleet">The bots' ships of a mode.</param>
        /// <param name="consumables">A consumable's restored amount and its duration in seconds.</param>
        /// <param name="damage">A hit's damage: the shooter's ship, the ammo, the part hit and the shot's distance.</param>
        /// <param name="flight">A ball's flight time in milliseconds by its ammo and ship.</param>
        /// <param name="actors">The actor of a player (by its battle token) sailing the ship, made at each of its spawns; told
        /// the player's result once the battle is over for the player (sunk for good, left, or the finish).</param>
        public BattlePlugin(Func<string, Dictionary<int, ShipEntity>> ships, Func<int, List<ShipEntity>> fleet, Func<ConsumeType, (int Amount, int Duration)> consumables,
            Func<ShipEntity, CannonballType, PartType, short, int> damage, Func<CannonballType, ShipEntity, int> flight, Func<string, int, IBattleActor> actors)
        {
            _ships = ships;
            _fleet = fleet;
            _consumables = consumables;
            _damage = damage;
            _flight = flight;
            _actors = actors;
        }

        private void Report(Fighter fighter, bool win)
        {
            if (fighter.Actor == 0 || fighter.Reported) return;
            fighter.Reported = true;
            fighter.Player.Finish(Mode, fighter.Damage, fighter.Kills, win);
        }

        private int Mode => _room.CustomProperties["mode"] is int mode ? mode : 0;

        private int Now => _room.Server.ServerTimestamp;
        private IEnumerable<Fighter> Humans => _fighters.Where(f => f.Actor != 0 && !f.Left);
        private bool MultiSpawn => _room.CustomProperties["MultiSpawn"] is bool multi && multi;
        private int Seconds(string key, int byDefault) => _room.CustomProperties[key] is int value ? value : byDefault;

        public void OnCreated(ServerRoom room) => _room = room;

        public void OnRaiseEvent(ServerRoom room, int senderActor, byte code, object content)
        {
            if (!(content is byte[] data)) return;
            switch (code)
            {
                case EnteredCode: Entered(senderActor, MessagePackSerializer.Deserialize<EnteredOperation>(data)); break;
                case ReadyCode: Ready(senderActor); break;
                case ChosenCode: Chosen(senderActor, MessagePackSerializer.Deserialize<ChosenOperation>(data).ChosenShipId); break;
                case EventCode:
                    var reader = new MessagePackReader(data);
                    reader.ReadArrayHeader();
                    switch ((GameplayEvent)reader.ReadInt16())
                    {
                        case GameplayEvent.ShootEvent: Shoot(senderActor, BattleEvent.Deserialize<ShootEvent>(data)); break;
                        case GameplayEvent.HitEvent: Hit(senderActor, BattleEvent.Deserialize<HitEvent>(data)); break;
                        case GameplayEvent.ConsumeEvent: Consume(senderActor, BattleEvent.Deserialize<ConsumeEvent>(data)); break;
                    }
                    break;
            }
        }

        public void OnLeave(ServerRoom room, int actorNumber)
        {
            var fighter = _fighters.FirstOrDefault(f => f.Actor == actorNumber);
            if (fighter == null) return;
            if (_phase == Phase.Gathering)
            {
                _fighters.Remove(fighter);
                return;
            }
            fighter.Left = true;
            fighter.Alive = false;
            if (_phase == Phase.Started) Report(fighter, false);
            Broadcast(new LeaveEvent { PlayerId = fighter.Id });
            if (_phase == Phase.Choosing && Humans.All(f => f.Chosen)) SpawnAll();
            else if (_phase == Phase.Loading && Humans.All(f => f.Ready)) Start();
            else if (_phase == Phase.Started) FinishIfATeamIsGone();
        }

        private void Entered(int actor, EnteredOperation operation)
        {
            if (_phase != Phase.Gathering || string.IsNullOrEmpty(operation.BattleToken) || _fighters.Any(f => f.Actor == actor)) return;
            var fighter = new Fighter
            {
                Id = (byte)actor,
                Actor = actor,
                Team = (Team)(_fighters.Count % 2),
                ShipId = _room.GetActor(actor)?.CustomProperties["ship"] is int ship ? ship : 0,
                Token = operation.BattleToken
            };
            _fighters.Add(fighter);
            if (_timer == null)
            {
                var gathering = Seconds("GatheringTime", 7) * 1000;
                _gatheringEnd = Now + gathering;
                _timer = _room.CreateTimer(BeginChoosing, gathering);
            }
            Send(fighter, new GatheringEvent { PlayerId = fighter.Id, LeftTime = Math.Max(0, (_gatheringEnd - Now) / 1000) });
        }

        private void BeginChoosing()
        {
            _phase = Phase.Choosing;
            var humans = Humans.ToList();
            // A tutorial room: the player against the one bot its steps take (TutorialStep13).
            var total = _room.CustomProperties.ContainsKey("tutorial") ? humans.Count + 1
                : _room.CustomProperties["MaxPlayers"] is int max ? max : _room.MaxPlayers;
            // The mode's fleet, drawn once for the battle's bots.
            List<ShipEntity> fleet = null;
            for (var i = 0; humans.Count > 0 && _fighters.Count < total; i++)
            {
                var team = _fighters.Count(f => f.Team == Team.TeamA) <= _fighters.Count(f => f.Team == Team.TeamB) ? Team.TeamA : Team.TeamB;
                fleet = fleet ?? _fleet(Mode);
                var ship = fleet[i % fleet.Count];
                _fighters.Add(new Fighter { Id = (byte)(FirstBotId + i), Team = team, ShipId = ship.Id, Ships = new Dictionary<int, ShipEntity> { [ship.Id] = ship } });
            }
            foreach (var team in new[] { Team.TeamA, Team.TeamB })
            {
                var index = 0;
                foreach (var fighter in _fighters.Where(f => f.Team == team)) fighter.Index = index++;
            }
            foreach (var fighter in humans) OfferShip(fighter);
            // A second past the time the players are told: the picker sends its ship as that time runs out.
            _timer = _room.CreateTimer(SpawnAll, (ChoosingTime + 1) * 1000);
        }

        private int ChoosingTime => Math.Min(255, Seconds("LoadingTime", 15));

        private void OfferShip(Fighter fighter)
        {
            fighter.Ships = _ships(fighter.Token);
            Send(fighter, new ChosenEvent
            {
                PlayerId = fighter.Id,
                AvailableShips = fighter.Ships.Keys.Select(id => (byte)id).ToArray(),
                EstimatedShipCount = (byte)(MultiSpawn ? 1 : 0),
                LeftTime = (byte)ChoosingTime
            });
        }

        private void Chosen(int actor, byte shipId)
        {
            var fighter = Humans.FirstOrDefault(f => f.Actor == actor);
            if (fighter == null || !fighter.Ships.ContainsKey(shipId)) return;
            fighter.ShipId = shipId;
            if (_phase == Phase.Choosing)
            {
                fighter.Chosen = true;
                if (Humans.All(f => f.Chosen)) SpawnAll();
            }
            else if (_phase == Phase.Started && !fighter.Alive && MultiSpawn)
            {
                Spawn(fighter);
            }
        }

        private void SpawnAll()
        {
            if (_phase != Phase.Choosing) return;
            _room.StopTimer(_timer);
            _phase = Phase.Loading;
            foreach (var fighter in _fighters) Spawn(fighter);
            var loading = Seconds("LoadingTime", 15);
            Broadcast(new LoadingEvent { Ships = _fighters.Select(f => f.ShipId).Distinct().ToArray(), LeftTime = loading });
            _timer = _room.CreateTimer(Start, loading * 1000);
        }

        private void Spawn(Fighter fighter)
        {
            fighter.Ship = new ShipEntity(fighter.Ships[fighter.ShipId]);
            if (fighter.Actor != 0) fighter.Player = _actors(fighter.Token, fighter.ShipId);
            fighter.Alive = true;
            Broadcast(new SpawnEvent { PlayerId = fighter.Id, Index = fighter.Index, Position = new Position(), Data = fighter.Ship, Team = fighter.Team });
        }

        private void Ready(int actor)
        {
            var fighter = Humans.FirstOrDefault(f => f.Actor == actor);
            if (fighter == null || _phase != Phase.Loading) return;
            fighter.Ready = true;
            if (Humans.All(f => f.Ready)) Start();
        }

        private void Start()
        {
            if (_phase != Phase.Loading) return;
            _room.StopTimer(_timer);
            _phase = Phase.Started;
            var start = Seconds("StartTime", 3);
            Broadcast(new StartEvent { LeftTime = start, Bots = _fighters.Where(f => f.Actor == 0).Select(f => f.Id).ToArray() });
            _timer = _room.CreateTimer(Finish, (start + Seconds("MatchTime", 600)) * 1000);
        }

        /// <summary>
        /// The shooter is the sender, or a bot (the master client sends its bots' shots and hits); afloat or not, as the
        /// balls it fired before it sank still fly.
        /// </summary>
        private Fighter Shooter(int actor, byte id)
        {
            var fighter = _fighters.FirstOrDefault(f => f.Id == id);
            return _phase == Phase.Started && fighter != null && (fighter.Actor == actor || fighter.Actor == 0) ? fighter : null;
        }

        private void Shoot(int actor, ShootEvent shoot)
        {
            var shooter = Shooter(actor, shoot.PlayerId);
            if (shooter == null || !shooter.Alive) return;
            var flight = _flight(shoot.AmmoType, shooter.Ship);
            if (shooter.Player != null && !shooter.Player.Shoot(shoot.Broadside, shoot.AmmoType, flight)) return;
            if (!_shots.TryGetValue((shooter.Id, shoot.AmmoType), out var shots)) _shots[(shooter.Id, shoot.AmmoType)] = shots = new Queue<int>();
            shots.Enqueue(Now + flight);
        }

        private void Hit(int actor, HitEvent hit)
        {
            var shooter = Shooter(actor, hit.PlayerId);
            if (shooter == null) return;
            // Only a hull hit needs a shot in flight, and spends it before the target is looked at, as in the game's world:
            // a ball that tears the sails flies on.
            if (hit.Part == PartType.Hull)
            {
                if (!_shots.TryGetValue((shooter.Id, hit.AmmoType), out var shots)) return;
                while (shots.Count > 0 && shots.Peek() <= Now) shots.Dequeue();
                if (shots.Count == 0) return;
                shots.Dequeue();
            }
            var target = _fighters.FirstOrDefault(f => f.Id == hit.TargetPlayerId);
            if (target == null || !target.Alive || target.Team == shooter.Team) return;
            DamagedEntity part = hit.Part == PartType.Hull ? (DamagedEntity)target.Ship.Hull : target.Ship.Sail;
            if (part.GetHealth(Now) <= 0) return;

            var harm = new Harm(Now, _damage(shooter.Ship, hit.AmmoType, hit.Part, hit.ShotDistance));
            var sunk = !part.TakeDamage(harm) && hit.Part == PartType.Hull;
            shooter.Damage += harm.Value;
            Broadcast(new HealthEvent { PlayerId = shooter.Id, TargetPlayerId = target.Id, Part = hit.Part, Health = part.GetHealth(Now) });
            if (sunk)
            {
                target.Alive = false;
                shooter.Kills++;
                Broadcast(new DestroyEvent { PlayerId = shooter.Id, TargetPlayerId = target.Id });
            }
            Send(shooter, new StatsEvent { PlayerId = shooter.Id, Damage = shooter.Damage, Kills = shooter.Kills });
            if (!sunk) return;
            if (MultiSpawn && target.Actor != 0) OfferShip(target);
            else Report(target, false);
            FinishIfATeamIsGone();
        }

        private void Consume(int actor, ConsumeEvent consume)
        {
            var fighter = _fighters.FirstOrDefault(f => f.Id == consume.PlayerId && f.Actor == actor);
            if (fighter == null || !fighter.Alive || _phase != Phase.Started || !fighter.Player.Consume(consume.ConsumeType)) return;
            var (amount, duration) = _consumables(consume.ConsumeType);
            if (consume.ConsumeType == ConsumeType.Plank) fighter.Ship.Hull.Restore(amount, Now, duration * 1000);
            if (consume.ConsumeType == ConsumeType.Sailcloth) fighter.Ship.Sail.Restore(amount, Now, duration * 1000);
            Broadcast(new OnConsumeEvent { PlayerId = fighter.Id, StartTime = Now, ConsumeType = consume.ConsumeType });
        }

        /// <summary>A team is gone when none of its players is afloat or may still sail again (MultiSpawn).</summary>
        private void FinishIfATeamIsGone()
        {
            if (new[] { Team.TeamA, Team.TeamB }.Any(team => !_fighters.Any(f => f.Team == team && !f.Left && (f.Alive || MultiSpawn && f.Actor != 0))))
                Finish();
        }

        /// <summary>The team with more ships afloat wins; on a tie nobody does.</summary>
        private void Finish()
        {
            if (_phase == Phase.Finished) return;
            _room.StopTimer(_timer);
            _phase = Phase.Finished;
            var teamA = _fighters.Count(f => f.Team == Team.TeamA && f.Alive);
            var teamB = _fighters.Count(f => f.Team == Team.TeamB && f.Alive);
            foreach (var fighter in Humans.ToList())
            {
                var win = fighter.Team == Team.TeamA ? teamA > teamB : teamB > teamA;
                Send(fighter, new FinishEvent { PlayerId = fighter.Id, Win = win, Damage = fighter.Damage, Kills = fighter.Kills });
                Report(fighter, win);
            }
        }

        private void Send<TEvent>(Fighter fighter, TEvent battleEvent) where TEvent : IEvent
        {
            if (fighter.Actor != 0) _room.SendEvent(EventCode, BattleEvent.Serialize(battleEvent), new[] { fighter.Actor });
        }

        private void Broadcast<TEvent>(TEvent battleEvent) where TEvent : IEvent =>
            _room.BroadcastEvent(EventCode, BattleEvent.Serialize(battleEvent));
    }
}
