/*
 * Measures progress from a baseline. The TriggerState stored at Path records the value at
 * Reference when tracking began. Check passes once the growth since then reaches Value. Initialize
 * moves the baseline to the current value and stores it.
 */
using Common.Models.Data;
using Warship.Models.State.Quests;

namespace Warship.Models.Data.Triggers
{
	public class DynamicTrigger : ReferenceTrigger
	{
		public override bool Check(IPlayerData player)
		{
			var value = GetCurrent(player);
			return value >= Value;
		}

		public int GetCurrent(IPlayerData player)
		{
			var currentValue = player.Read<int>(Reference);
			var state = player.Read<TriggerState>(Path);
			if (state != null)
			{
				return currentValue - state.Value;
			}

			// With no stored baseline, the current value becomes the baseline and progress starts
			// at 0. For example, Reference 40 stores 40, and a later Reference of 55 gives 15.
			state = new TriggerState { Value = currentValue };
			player.Update(Path, state);
			return currentValue - state.Value;
		}

		public override void Initialize(IPlayerData player, TriggerState newState)
		{
			var currentValue = player.Read<int>(Reference);
			newState.Value = currentValue;
			player.Update(Path, newState);
		}
	}
}
