/*
 * Everything one player brings to a battle: name, ship and resources, plus the cannonball
 * settings, map and mode. The resource types match ActorEntity's constructor.
 */
using Warship.PhotonPlugin.Common;
using Warship.Runtime.Data;
using Warship.Runtime.Data.Map;
using Warship.Runtime.State.Resources;

namespace Warship.Runtime.IO
{
    public class BattleInput
    {
        public string Name { get; set; }
        public ShipEntity Ship { get; set; }

        public Ammo Ammo { get; set; }
        public Consumables Consumables { get; set; }
        public Buffs Buffs { get; set; }


        public CannonballTypes Cannonballs { get; set; }
        public MapData Map { get; set; }
        public BattleModeData Mode { get; set; }
    }
}
