/*
 * Scales a MultiplierAward's silver or experience by (1 + Value). It returns false only when the
 * target is not a MultiplierAward; an unknown Kind changes nothing but still returns true.
 */
using Warship.PhotonPlugin.Common;
using Warship.Models.Data.Awards;
using Warship.Models.State.Resources;

namespace Warship.Models.Data.Effects
{
	public class BattleRewardKinds
	{
		public const string Silver = "silver";
		public const string Experience = "experience";
	}

	public class BattleRewardEffect : Effect
	{
		public string Kind { get; set; }
		public double Value { get; set; }

		public override bool Apply(object sub)
		{
			var award = sub as MultiplierAward;

			if (award == null)
				return false;

			switch (Kind)
			{
				case BattleRewardKinds.Silver:
					award.Silver = Mult(award.Silver);
					break;
				case BattleRewardKinds.Experience:
					award.Experience = Mult(award.Experience);
					break;
			}

			return true;
		}

        
		/// <summary>
		/// Value is a fractional bonus: 0.25 turns 2.0 into 2.5, and -0.5 halves it.
		/// </summary>
		private double Mult(double oldValue)
		{
			return oldValue * (1.0 + Value);
		}
	}
}
