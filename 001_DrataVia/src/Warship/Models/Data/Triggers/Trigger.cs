/*
 * Base trigger carrying a Type name. Check fails and Initialize does nothing unless a subclass
 * overrides them.
 */
using Common.Models.Data;
using Warship.Models.State.Quests;

namespace Warship.Models.Data.Triggers
{
	public class Trigger
	{
		public string Type { get; set; }

		public virtual bool Check(IPlayerData player)
		{
			return false;
		}

		public virtual void Initialize(IPlayerData player, TriggerState state)
		{
		}
	}
}
