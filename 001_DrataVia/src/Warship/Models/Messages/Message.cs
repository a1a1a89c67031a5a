/*
 * Base message identified by Type. Its Apply always returns a failed result unless a subclass
 * overrides it.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Warship.Models.Messages
{
	public class Message : IMessage
	{
		public string Type { get; set; }

		public virtual ITransactionResult Apply(IPlayerData player, params object [] options)
		{
			return new TransactionResult(false, "There is no such thing as Applying the Message!");
		}
	}
}
