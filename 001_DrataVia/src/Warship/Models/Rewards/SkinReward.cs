/*
 * Adds the Effect id to the ship's list at ships/{Ship}/{Kind}, creating the list when missing. An
 * id already present returns null, so the list stays as it is.
 */
using System.Collections.Generic;
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.State.ShipState;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Rewards
{
	public class SkinReward : Common.Models.Reward.Reward
	{
		public int Ship { get; set; }
		public string Kind { get; set; }
		public int Effect { get; set; }

		public override bool Can(IPlayerData player)
		{
			var ship = player.Read<StateShip>($"ships/{Ship}");
			// The ship must have stored state with a nonzero Battles value.
			return ship != null && ship.Battles != 0;
		}

		public override ITransactionResult Award(IPlayerData player, params object [] options)
		{
			var ship = Ship;
			var result = player.Transaction($"ships/{ship}/{Kind}", (List<int> skins) =>
			{
				if (skins == null)
				{
					return new List<int> { Effect };
				}

				if (skins.Contains(Effect))
				{
					return null; // already added
				}
				skins.Add(Effect);
				return skins;
			});
			return result;
		}
	}
}
