/*
 * Passes when a sail part state exists for ship Model and its level, which GetLevel computes for
 * this player, reaches Level. A missing state fails.
 */
using Common.Models.Data;
using Warship.Models.State.ShipState;

namespace Warship.Models.Conditions
{
	public class SailCondition : PartCondition
	{
		public override bool Check(IPlayerData player)
		{
			var sail = player
				.Read<PartLevelState>($"ships/{Model}/sail");

			if (sail == null)
			{
				return false;
			}
			
			return sail.GetLevel(player) >= Level;
		}
	}
}
