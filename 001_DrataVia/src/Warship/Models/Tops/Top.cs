/*
 * Leaderboard ("top") definitions keyed by name. Each TopData measures a player's score as growth
 * of the value at Cache since a baseline stored at Path. The baseline is reset at every period
 * boundary computed by NextEnd. Check tells whether a current baseline exists, and Clear removes
 * it.
 */
using System;
using System.Collections.Generic;
using DrataVia;
using Common.Models.Condition;
using Common.Models.Data;
using Common.Models.Reward;
using Warship.Models.Data.Tops;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Tops
{
	public class TopsData : Dictionary<string, TopData>
	{
	}


	public class TopData : CachedData
	{
		public List<Reward> Rewards { get; set; }

		public int Awarded { get; set; }

		public int Size { get; set; }

		public int MinScore { get; set; }

		public Condition Condition { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public bool HasDescription { get { return !string.IsNullOrEmpty(Description); } }

		/// <summary>
		/// True only while a stored baseline exists and its EndTime has not passed player.Now.
		/// </summary>
		public bool Check(IPlayerData player)
		{
			var state = player.Read<CachedValue>(Path);
			if (state == null)
			{
				return false;
			}

			return state.EndTime >= player.Now;
		}

		/// <summary>
		/// With no baseline, or one whose EndTime has passed, the current value becomes the new
		/// baseline and the score restarts at 0. Otherwise the score is the current value minus the
		/// baseline. For example, a baseline of 100 with a current value of 130 gives 30.
		/// </summary>
		public override int GetValue(IPlayerData player)
		{
			var currentValue = player.Read<int>(Cache);
			var value = player.Read<CachedValue>(Path);
			CachedValue state = null;
			if (value == null)
			{
				state = new CachedValue { Value = currentValue, EndTime = NextEnd(FirstEnd, Period) };
				player.Update(Path, state);
			}
			else if (value.EndTime < player.Now)
			{
				state = new CachedValue { Value = currentValue, EndTime = NextEnd(FirstEnd, Period) };
				player.Update(Path, state);
			}
			else
			{
				state = value;
			}

			return currentValue - state.Value;
		}

		public void Clear(IPlayerData player)
		{
			var value = player.Read<CachedValue>(Path);
			if (value != null)
			{
				// Writes null only when a baseline exists, so a missing one causes no update.
				player.Update(Path, (CachedValue)null);
			}
		}

		/// <summary>
		/// Steps forward from firstEnd in steps of period minutes until it is no longer before now,
		/// taken from the machine clock in UTC rather than player.Now. With period 60, a first end
		/// at 00:00 and now at 02:30, the result is 03:00. A firstEnd already in the future is
		/// returned unchanged.
		/// </summary>
		public static DateTime NextEnd(DateTime firstEnd, int period)
		{
			var duration = TimeSpan.FromMinutes(period);
			var now = DateTime.Now.ToUniversalTime();
			var result = firstEnd;

			while (result < now)
			{
				result += duration;
			}

			return result;
		}
	}
}
