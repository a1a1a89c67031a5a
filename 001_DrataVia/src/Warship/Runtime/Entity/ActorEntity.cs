/*
 * A ship that, unlike the base PlayerEntity, owns bomb ammo and consumables. Shots go through the
 * shared GunsEntity check, and bombs are also limited by Ammo.Bomb. ApplyConsume spends planks,
 * sailcloth or a speed buff, and times planks and sailcloth against world.Now in milliseconds.
 */
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;
using Warship.Runtime.State.Resources;

namespace Warship.Runtime.Entity
{
    public class ActorEntity : PlayerEntity
    {
        public Ammo Ammo { get; private set; }
        public Consumables Consumables { get; private set; }
        public Buffs Buffs { get; private set; }

        /// <summary>
        /// Each field holds the millisecond time from which that consumable may be used again; both
        /// start at 0, so the first use is never blocked by a cooldown.
        /// </summary>
        private int _lastPlankConsume;
        private int _lastSailConsume;

        public ActorEntity(ShipEntity ship, Ammo ammo, Consumables consumables, Buffs buffs) : base(ship)
        {
            Ammo = ammo;
            Consumables = consumables;
            Buffs = buffs;
        }

        public override bool Shoot(Broadside broadside, CannonballType ammo, int now, int ttl)
        {
            if (ammo == CannonballType.Bomb)
            {
                // The bomb is spent only after the gun check accepts the shot, so a shot refused
                // by reloading guns keeps it.
                if (Ammo.Bomb <= 0)
                {
                    return false;
                }

                if (!_guns.AddShoot(broadside, ammo, now, ttl))
                {
                    return false;
                }

                Ammo.Bomb -= 1;
                return true;
            }

            return _guns.AddShoot(broadside, ammo, now, ttl);
        }

        public override bool CanHit(CannonballType cannonball, PartType part, int now)
        {
            return _guns.CheckHit(cannonball, part, now);
        }

        public override bool ApplyConsume(WorldEntity world, ConsumeType type)
        {
            if (!IsAlive)
            {
                return false;
            }

            int now = world.Now;
            // The list is indexed by the enum value, so its order must match ConsumeType. The
            // lookup runs before the switch for every type, SpeedBuff included.
            var consume = world.Consumables[(int)type];
            switch (type)
            {
                case ConsumeType.Plank:
                {
                    if (_lastPlankConsume > now)
                    {
                        return false;
                    }

                    if (Consumables.Plank <= 0)
                    {
                        return false;
                    }

                    --Consumables.Plank;
                    // The lock covers both the effect and the reload. Duration 5 and Reload 10 at
                    // now 20000 give 35000, and a request at exactly 35000 passes, because only a
                    // greater value blocks.
                    _lastPlankConsume = now + (consume.Duration + consume.Reload) * 1000;
                    // Restore receives the amount, the start time and the effect length in
                    // milliseconds.
                    Ship.Hull.Restore(consume.Amount, now, consume.Duration * 1000);

                    break;
                }
                case ConsumeType.Sailcloth:
                {
                    if (_lastSailConsume > now)
                    {
                        return false;
                    }

                    if (Consumables.Sailcloth <= 0)
                    {
                        return false;
                    }

                    --Consumables.Sailcloth;
                    _lastSailConsume = now + (consume.Duration + consume.Reload) * 1000;
                    Ship.Sail.Restore(consume.Amount, now, consume.Duration * 1000);

                    break;
                }
                case ConsumeType.SpeedBuff:
                {
                    if (Consumables.SpeedBuff <= 0)
                    {
                        return false;
                    }
                    // The speed buff has no cooldown here; only its stock is checked.
                    --Consumables.SpeedBuff;

                    break;
                }
            }

            // Any other ConsumeType value also ends here and returns true without changing
            // anything.
            return true;
        }
    }
}
