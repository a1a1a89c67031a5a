/*
 * Tracks gun cooldowns and shots in flight for one ship. BroadsidesEntity keeps a ready time in
 * milliseconds for each cannon on each broadside. GunsEntity gates Support shots by a single timer
 * and all other ammo by a free cannon. It then queues the shot's ttl by ammo type, so that
 * CheckHit can later match one hit to it.
 */
using System;
using System.Collections.Generic;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

namespace Warship.Runtime.Entity
{
    internal class BroadsidesEntity
    {
        /// <summary>
        /// One int per cannon, sized from the firing sectors' CannonCount; each value is the time
        /// at which that cannon's reload ends.
        /// </summary>
        private readonly Dictionary<Broadside, int[]> _broadsides;
        private readonly int _reload;

        public BroadsidesEntity(int reload, FiringSectors fs)
        {
            _reload = reload;
            _broadsides = new Dictionary<Broadside, int[]>();
            _broadsides[Broadside.Left] = new int[fs.Left.CannonCount];
            _broadsides[Broadside.Right] = new int[fs.Right.CannonCount];
            _broadsides[Broadside.Front] = new int[fs.Front.CannonCount];
            _broadsides[Broadside.Back] = new int[fs.Back.CannonCount];
            SetTttAll(0);
        }

        private void SetTttAll(int ttl)
        {
            foreach (int[] clean in _broadsides.Values)
            {
                for (int i = 0; i < clean.Length; i++)
                {
                    clean[i] = ttl;
                }
            }
        }

        public bool Shoot(Broadside broadside, int now)
        {
            var guns = _broadsides[broadside];
            for (int i = 0; i < guns.Length; ++i)
            {
                // The test is strict, so a cannon set to 3000 fires again only at 3001. The first
                // free cannon in array order is used.
                if (guns[i] < now)
                {
                    guns[i] = now + _reload;
                    return true;
                }
            }
            return false;
        }
    }

    public class GunsEntity
    {
        private readonly ShipEntity _ship;
        private readonly BroadsidesEntity _broadsides;
        private readonly Dictionary<CannonballType, Queue<int>> _shoots;
        private int _supportActivate;

        public GunsEntity(ShipEntity ship)
        {
            _ship = ship;
            // Main.Reload is read as seconds and floored to milliseconds: 2.5 becomes 2500.
            _broadsides = new BroadsidesEntity((int)Math.Floor(_ship.Main.Reload * 1000.0), _ship.FiringSectors);
            _shoots = new Dictionary<CannonballType, Queue<int>>
            {
                {CannonballType.Support, new Queue<int>()},
                {CannonballType.Normal, new Queue<int>()},
                {CannonballType.Chain, new Queue<int>()},
                {CannonballType.Bomb, new Queue<int>()}
            };
        }

        public bool AddShoot(Broadside broadside, CannonballType ammo, int now, int ttl)
        {
            if (ammo == CannonballType.Support)
            {
                if (_supportActivate > now)
                {
                    return false;
                }
                // Support shots ignore the broadside and use their own single cooldown from
                // Support.Reload, truncated to whole milliseconds.
                _supportActivate = (int)(now + _ship.Support.Reload * 1000.0);
            }
            else if (!_broadsides.Shoot(broadside, now))
            {
                return false;
            }
            _shoots[ammo].Enqueue(ttl);
            return true;
        }

        /// <summary>
        /// Each queued shot backs at most one hit. Entries whose ttl is not above now are dropped
        /// as expired, and the first live entry is consumed. With [1000, 5000] and now 3000, 1000
        /// is discarded, 5000 is removed and true is returned.
        /// </summary>
        public bool CheckHit(CannonballType cannonball, PartType part, int now)
        {
            var shoot = _shoots[cannonball];
            while (shoot.Count > 0)
            {
                var ttl = shoot.Dequeue();
                if (ttl > now)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
