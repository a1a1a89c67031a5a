/*
 * Extension methods that read the amount from a reward that must be a MoneyReward, throwing for
 * any other reward type. GetSilver, GetGold and GetPoint return the value only when the Kind
 * string matches exactly, and 0 otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Common.Models.Reward;

namespace DrataVia
{	
	public static class RewardEx
	{
		public static int GetMoney(this Reward reward)
		{
			var moneyReward = reward as MoneyReward;
			// A null reward also fails this test; the message then calls GetType on null, so a
			// NullReferenceException is thrown instead.
			if (reward is MoneyReward == false)
			{
				throw new Exception("Money Reward Not Found In "+reward.GetType());
			}

			return moneyReward.Value;
		}

		public static int GetSilver(this Reward reward)
		{
			var moneyReward = reward as MoneyReward;
			if (moneyReward == null)
			{
				throw new Exception("Money Reward Not Found In "+reward.GetType());
			}

			// The Kind comparison is ordinal and case-sensitive, so a Kind of "Silver" yields 0.
			if (moneyReward.Kind == "silver")
			{
				return moneyReward.Value;
			}
			return 0;
		}

		public static int GetGold(this Reward reward)
		{
			var moneyReward = reward as MoneyReward;
			if (moneyReward == null)
			{
				throw new Exception("Money Reward Not Found In "+reward.GetType());
			}

			if (moneyReward.Kind == "gold")
			{
				return moneyReward.Value;
			}
			return 0;
		}

		public static int GetPoint(this Reward reward)
		{
			var moneyReward = reward as MoneyReward;
			if (moneyReward == null)
			{
				throw new Exception("Money Reward Not Found In "+reward.GetType());
			}

			if (moneyReward.Kind == "point")
			{
				return moneyReward.Value;
			}
			return 0;
		}
	}
}
