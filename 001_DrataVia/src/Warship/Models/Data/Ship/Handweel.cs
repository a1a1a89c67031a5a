/*
 * Handweel level table whose entries add a TurnTime value to the shared part level data.
 */
using Common.Models.CommonResources;
using Common.Models.Data;

namespace Warship.Models.Data.Ship
{
	public class HandweelData : LevelsData<HandweelLevelData>
	{
	}

	public class HandweelLevelData : PartLevelData
	{
		public int TurnTime { get; set; }
	}
}
