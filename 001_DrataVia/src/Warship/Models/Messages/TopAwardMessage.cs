/*
 * Message of type "top_award". It grants the reward for place Prize in the top named Top, which is
 * looked up in the backend tops data. Apply awards that reward to the player without passing
 * options.
 */
using System;
using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;
using DrataVia;
using Warship.Models.Tops;

namespace Warship.Models.Messages
{
	public class TopAwardMessage : Message, IRewardable
	{
		public string Top { get; set; }

		public int Prize { get; set; }

		public TopAwardMessage()
		{
			Type = "top_award";
		}

		public Reward Reward(IPlayerData player, params object [] options)
		{
			var top = App.Backend.TopsData[Top];
			// Places past the end of the list fall back to the last reward. With three rewards,
			// Prize 5 gets Rewards[2].
			if (Prize >= top.Rewards.Count)
			{
				return top.Rewards[top.Rewards.Count - 1];
			}

			return top.Rewards[Prize];
		}

		public override ITransactionResult Apply(IPlayerData player, params object [] options)
		{
			return Reward(player).Award(player);
		}
	}
}
