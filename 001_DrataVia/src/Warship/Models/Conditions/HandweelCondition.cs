/*
 * Passes when a handweel part state exists for ship Model and its level, which GetLevel computes
 * for this player, reaches Level. A missing state fails.
 */
using Common.Models.Data;
using Warship.Models.State.ShipState;

namespace Warship.Models.Conditions
{
	public class HandweelCondition : PartCondition
	{
		public override bool Check(IPlayerData player)
		{
			var handweel = player
				.Read<PartLevelState>($"ships/{Model}/handweel");
			if (handweel == null)
			{
				return false;
			}

			return handweel.GetLevel(player) >= Level;
		}
	}
}
