/*
 * Deterministic per-player random numbers whose seeds live in player data under randoms. Each
 * named stream stores its last value, and a new stream is seeded from the root stream, which
 * advances too. Both Range and Chance go through the same linear congruential step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Common.Models;
using Common.Models.Data;

namespace Warship.Models
{
	public class Random : IRandom
	{
		public Random()
		{
		}

		public static readonly string RootRandom = "root";
		
		public bool Chance(IPlayerData player, int chance, string randomKey = "")
		{
			var arr = Enumerable.Repeat(false, 100).ToArray();
			for (var i = 0; i < chance && i < 100; i++)
			{
				arr[i] = true;
			}

			if (String.IsNullOrEmpty(randomKey))
			{
				randomKey = "rnd" + (chance / 5);
			}

			// Of 100 slots, the first chance are true, so chance 30 succeeds when the drawn index
			// is below 30.
			return arr[Range(player, 0, 100, randomKey)];
		}
		
		public int Range(IPlayerData player, int start, int end, string randomKey)
		{
			if (String.IsNullOrEmpty(randomKey))
			{
				randomKey = "default_range";
			}
			
			var randoms = player.Read<Dictionary<string, int>>("randoms");
			int seed;
			if (!randoms.TryGetValue(randomKey, out seed))
			{
				seed = makeRand(randoms[RootRandom]);
				randoms[RootRandom] = seed;
			}

			var next = makeRand(seed);
			randoms[randomKey] = next;
			player.Update("randoms", randoms);

			// The masked value is non-negative, so the result lies in start to end-1, e.g. next
			// 17, start 0 and end 5 give 2.
			return (next % (end - start)) + start;
		}

		private int makeRand(int seed)
		{
			return (int)(((seed * 1103515245) + 12345) & Int32.MaxValue);
		}
	}
}
