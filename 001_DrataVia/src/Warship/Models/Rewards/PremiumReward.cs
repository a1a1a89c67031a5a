/*
 * Extends premium by Value seconds. The time counts from now if premium has lapsed, or from the
 * current end if not. For example, 1 hour remaining plus Value 3600 leaves 2 hours.
 */
using System;
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.State.Resources;

namespace Warship.Models.Rewards
{
	public class PremiumReward : Common.Models.Reward.Reward
	{
		public int Value { get; set; }

		public override ITransactionResult Award(IPlayerData player, params object [] options)
		{
			return player.Transaction<Premium>("premium", premium =>
			{
				var time = player.Now;
				time = time > premium.EndTime ? time : premium.EndTime;
				premium.EndTime = time + TimeSpan.FromSeconds(Value);
				return premium;
			});
		}
	}
}
