/*
 * Passes on a cycle of days counted from the player's initialize time. Day zero returns ZeroDay.
 * Later days pass when the day count is a multiple of Period, so Period 3 passes on days 3, 6 and
 * 9.
 */
using System;
using Common.Models.Condition;
using Common.Models.Data;

namespace Warship.Models.Conditions
{
	public class PeriodCondition : Condition
	{
		public long Period { get; set; }
		public bool ZeroDay { get; set; }

		public override bool Check(IPlayerData player)
		{
			var initialize = TimeUtils.ToDay(player.Read<DateTime>("statistics/initializeTime"));
			var currentDay = TimeUtils.ToDay(player.Now);
			var difference = currentDay - initialize;
			if (difference == 0)
			{
				return ZeroDay;
			}

			return difference % Period == 0;
		}
	}
}
