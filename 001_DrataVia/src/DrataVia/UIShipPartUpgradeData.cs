/*
 * Holds a part's level table, its current level state and the localization key for the stat's
 * name.
 */
using System.Collections.Generic;
using Warship.Models.Data.Ship;
using Warship.Models.State.ShipState;

namespace DrataVia
{
	public class UIShipPartUpgradeData
	{
		public IEnumerable<PartLevelData> PartLevelsData;
		public PartLevelState PartLevelState;
		public string PartStatNameLocKey;
	}
}
