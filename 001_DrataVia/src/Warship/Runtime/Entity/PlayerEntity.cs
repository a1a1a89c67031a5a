/*
 * Base battle participant: a ship, its statistics, team, index and alive flag, plus a GunsEntity
 * that subclasses use for shots. The base Shoot and ApplyConsume refuse, and the base CanHit
 * accepts every hit, so only subclasses restrict them.
 */
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;
using Warship.Runtime.IO;

namespace Warship.Runtime.Entity
{
    public class PlayerEntity
    {
        public ShipEntity Ship { get; private set; }
        public BattleStatistics Statistics { get; set; }
        public int Index { get; set; }
        public Team Team { get; set; }
        public bool IsAlive { get; set; }

        protected readonly GunsEntity _guns;

        public PlayerEntity(ShipEntity ship)
        {
            Ship = ship;
            IsAlive = true;
            Statistics = new BattleStatistics();
            _guns = new GunsEntity(ship);
        }

        public int GetDamage(CannonballType ammo, double cannonballRatio)
        {
            // Picks Support or Main damage by ammo type, then scales and floors it. Main.Damage 40
            // with a ratio of 0.75 gives 30, which is credited to this player's Statistics.Damage.
            // A zero or negative result returns 0 and adds nothing.
            var dmg = (int)System.Math.Floor(((ammo == CannonballType.Support ? Ship.Support.Damage : Ship.Main.Damage) * cannonballRatio));

            if (dmg <= 0)
            {
                return 0;
            }

            Statistics.Damage += dmg;

            return dmg;
        }

        public bool TakeDamage(PartType part, Harm harm)
        {
            // Only hull damage can change IsAlive; sail damage leaves the flag as it is, and the
            // current flag is returned.
            if (part == PartType.Hull)
            {
                IsAlive = Ship.Hull.TakeDamage(harm);
            }
            else
            {
                Ship.Sail.TakeDamage(harm);
            }

            return IsAlive;
        }

        public virtual bool Shoot(Broadside broadside, CannonballType ammo, int now, int ttl)
        {
            return false;
        }

        public virtual bool ApplyConsume(WorldEntity world, ConsumeType type)
        {
            return false;
        }

        public virtual bool CanHit(CannonballType cannonball, PartType part, int now)
        {
            return true;
        }
    }
}
