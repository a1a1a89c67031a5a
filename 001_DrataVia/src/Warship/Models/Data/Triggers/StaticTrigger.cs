/*
 * Passes when the integer at Reference reaches Value. A missing value is null, and the comparison
 * with null is false.
 */
using Common.Models.Data;

namespace Warship.Models.Data.Triggers
{
	public class StaticTrigger : ReferenceTrigger
	{
		public override bool Check(IPlayerData player)
		{
			var value = player.Read<int?>(Reference);
			return value >= Value;
		}
	}
}
