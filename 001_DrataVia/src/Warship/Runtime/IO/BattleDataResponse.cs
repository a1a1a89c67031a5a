/*
 * BattleDataRequest selects a map and a mode by number. BattleDataResponse returns consumables,
 * cannonball settings, fleet entries grouped in nested lists, and the map and mode data.
 */
using System.Collections.Generic;
using Warship.Runtime.Data;
using Warship.Runtime.Data.Map;

namespace Warship.Runtime.IO
{
    public class BattleDataRequest
    {
        public int Map { get; set; }
        public int Mode { get; set; }
    }
    public class BattleDataResponse
    {
        public List<ConsumableResource> Consumables { get; set; }
        public CannonballTypes Cannonballs { get; set; }
        public List<List<FleetItemData>> Fleet { get; set; }
        public MapData Map { get; set; }
        public BattleModeData Mode { get; set; }
    }
}
