/*
 * A bot ship: it uses the same gun reload and hit checks as ActorEntity but can never fire bombs,
 * and it keeps the base ApplyConsume, which always refuses.
 */
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

namespace Warship.Runtime.Entity
{
    public class BotEntity : PlayerEntity
    {
        public BotEntity(ShipEntity ship)
            : base(ship)
        {
        }

        public override bool CanHit(CannonballType cannonball, PartType part, int now)
        {
            return _guns.CheckHit(cannonball, part, now);
        }

        public override bool Shoot(Broadside broadside, CannonballType ammo, int now, int ttl)
        {
            if (ammo == CannonballType.Bomb)
            {
                return false;
            }

            return _guns.AddShoot(broadside, ammo, now, ttl);
        }
    }
}
