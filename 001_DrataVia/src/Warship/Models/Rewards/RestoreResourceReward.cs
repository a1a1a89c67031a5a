/*
 * Refills the named resource to its Maximum by changing it by the gap from its current value. A
 * resource at 3 of 10 gets +7.
 */
using Common.Models.CommonResources;
using Common.Models.Data;
using Common.Models.Results;

namespace Warship.Models.Rewards
{
	public class RestoreResourceReward : Common.Models.Reward.Reward
	{
		public string Resource { get; set; }

		public override ITransactionResult Award(IPlayerData player, params object [] options)
		{
			var resource = player.Read<ResourceData>($"resources/{Resource}");
			var difference = resource.Maximum - resource.GetValue(player);
			return resource.Change(player, difference);
		}
	}
}
