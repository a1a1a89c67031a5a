/*
 * Passes when a hull part state exists for ship Model and its level, which GetLevel computes for
 * this player, reaches Level. A missing state fails.
 */
using Common.Models.Data;
using Warship.Models.State.ShipState;

namespace Warship.Models.Conditions
{
	public class HullCondition : PartCondition
	{
		public override bool Check(IPlayerData player)
		{
			var hull = player
				.Read<PartLevelState>($"ships/{Model}/hull");
			if (hull == null)
			{
				return false;
			}

			return hull.GetLevel(player) >= Level;
		}
	}
}
