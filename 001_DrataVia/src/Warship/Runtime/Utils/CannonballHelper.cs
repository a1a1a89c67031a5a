/*
 * Turns cannonball settings into the numbers combat needs: damage ratios per part, a falloff ratio
 * by distance, a flight time, and the speed and dispersion for each type. Percentages from the
 * settings are divided by 100, so 150 becomes 1.5. The outer Hull or Sail entry of a type is
 * chosen by the part that was hit, and its inner fields give the damage to each part. Types
 * outside the four handled cases yield 0, or null from GetDamageRatioForAll.
 */
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

using Warship.Runtime.Data;

namespace Warship.Runtime.Utils
{
    public static class CannonballHelper
    {
        /// <summary>
        /// Returns only the ratio for the part that was hit. A sail hit by chain shot reads
        /// Chain.Sail.Sail, and a hull hit reads Chain.Hull.Hull. Any part other than Sail takes
        /// the hull branch.
        /// </summary>
        public static double GetMainRatio(this CannonballTypes cannonballs, CannonballType cannonball, PartType part)
        {
            if (part == PartType.Sail)
            {
                switch (cannonball)
                {
                    case CannonballType.Chain:
                        return cannonballs.Chain.Sail.Sail / 100d;
                    case CannonballType.Normal:
                        return cannonballs.Normal.Sail.Sail / 100d;
                    case CannonballType.Bomb:
                        return cannonballs.Bomb.Sail.Sail / 100d;
                    case CannonballType.Support:
                        return cannonballs.Support.Sail.Sail / 100d;
                }
            }
            else
            {
                switch (cannonball)
                {
                    case CannonballType.Chain:
                        return cannonballs.Chain.Hull.Hull / 100d;
                    case CannonballType.Normal:
                        return cannonballs.Normal.Hull.Hull / 100d;
                    case CannonballType.Bomb:
                        return cannonballs.Bomb.Hull.Hull / 100d;
                    case CannonballType.Support:
                        return cannonballs.Support.Hull.Hull / 100d;
                }
            }

            return 0;
        }

        /// <summary>
        /// Element 0 is the ratio for the part that was hit, and element 1 is for the other part.
        /// With Normal.Hull holding Hull 100 and Sail 20, a hull hit gives [1.0, 0.2]. A new array
        /// is made on each call.
        /// </summary>
        public static double[] GetDamageRatioForAll(this CannonballTypes cannonballs, CannonballType cannonball, PartType part)
        {
			double[] ratio = new double[2];
            if (part == PartType.Sail)
            {
                switch (cannonball)
                {
                    case CannonballType.Chain:
						ratio[0] = cannonballs.Chain.Sail.Sail / 100d;
						ratio[1] = cannonballs.Chain.Sail.Hull / 100d;
						return ratio;
                    case CannonballType.Normal:
						ratio[0] = cannonballs.Normal.Sail.Sail / 100d;
						ratio[1] = cannonballs.Normal.Sail.Hull / 100d;
						return ratio;
                    case CannonballType.Bomb:
						ratio[0] = cannonballs.Bomb.Sail.Sail / 100d;
						ratio[1] = cannonballs.Bomb.Sail.Hull / 100d;
						return ratio;
                    case CannonballType.Support:
						ratio[0] = cannonballs.Support.Sail.Sail / 100d;
						ratio[1] = cannonballs.Support.Sail.Hull / 100d;
						return ratio;
                }
            }
            else
            {
                switch (cannonball)
                {
                    case CannonballType.Chain:
                        ratio[0] = cannonballs.Chain.Hull.Hull / 100d;
                        ratio[1] = cannonballs.Chain.Hull.Sail / 100d;
                        return ratio;
                    case CannonballType.Normal:
                        ratio[0] = cannonballs.Normal.Hull.Hull / 100d;
                        ratio[1] = cannonballs.Normal.Hull.Sail / 100d;
                        return ratio;
                    case CannonballType.Bomb:
                        ratio[0] = cannonballs.Bomb.Hull.Hull / 100d;
                        ratio[1] = cannonballs.Bomb.Hull.Sail / 100d;
                        return ratio;
                    case CannonballType.Support:
                        ratio[0] = cannonballs.Support.Hull.Hull / 100d;
                        ratio[1] = cannonballs.Support.Hull.Sail / 100d;
                        return ratio;
                }
            }

            return null;
        }

        /// <summary>
        /// Every type except Support uses the Normal entry's damage percentages and the Main gun's
        /// ranges; Support uses its own entry and ranges.
        /// </summary>
        public static double GetDistanceRatio(this CannonballTypes cannonballs, CannonballType cannonball, ShipEntity ship, short distance)
        {
            int effectiveDmg = cannonballs.Normal.EffectiveDamage;
            int minDmg = cannonballs.Normal.MinDamage;
            int effectiveRange = ship.Main.EffectiveRange;
            int maxRange = ship.Main.MaxRange;

            if (cannonball == CannonballType.Support)
            {
                effectiveRange = ship.Support.EffectiveRange;
                maxRange = ship.Support.MaxRange;
                effectiveDmg = cannonballs.Support.EffectiveDamage;
                minDmg = cannonballs.Support.MinDamage;
            }

            // Beyond MaxRange the ratio is 0. Up to EffectiveRange it is the full 1, whatever
            // EffectiveDamage holds.
            if (distance > maxRange)
            {
                return 0;
            }

            if (distance <= effectiveRange)
            {
                return 1;
            }

            // Between the two ranges the percentage falls linearly from EffectiveDamage to
            // MinDamage. Effective range 100, max range 300, MinDamage 20, EffectiveDamage 100 and
            // distance 200 give 20 + 80*100/200 = 60, so 0.6. The divisor cannot be zero here,
            // because equal ranges leave no distance between them.
            double ratio = minDmg + (effectiveDmg - minDmg) * (maxRange - distance) / (double)(maxRange - effectiveRange);
            ratio /= 100;

            // A negative result is clamped to 0.
            return ratio < 0 ? 0 : ratio;
        }

        /// <summary>
        /// Flight time in milliseconds, rounded up to whole seconds of travel: MaxRange 250 at
        /// speed 100 gives ceil(2.5) = 3, so 3000. Support uses its own range; every other type
        /// uses the Main range with its own speed.
        /// </summary>
        public static int GetTtl(this CannonballTypes cannonballs, CannonballType cannonball, ShipEntity ship)
        {
            int speed = GetSpeed(cannonballs, cannonball);
            if (cannonball == CannonballType.Support)
            {
                return 1000 * (int)System.Math.Ceiling(ship.Support.MaxRange / (double)speed);
            }

            int ttl = 1000 * (int)System.Math.Ceiling(ship.Main.MaxRange / (double)speed);
            return ttl;
        }

        /// <summary>
        /// Unlike the methods above, this and GetDispersion are plain static methods rather than
        /// extensions; an unhandled type gives 0.
        /// </summary>
        public static int GetSpeed(CannonballTypes cannonballs, CannonballType cannonball)
        {
            int speed = 0;

            switch (cannonball)
            {
                case CannonballType.Normal:
                    speed = cannonballs.Normal.Speed;
                    break;
                case CannonballType.Chain:
                    speed = cannonballs.Chain.Speed;
                    break;
                case CannonballType.Support:
                    speed = cannonballs.Support.Speed;
                    break;
                case CannonballType.Bomb:
                    speed = cannonballs.Bomb.Speed;
                    break;
            }

            return speed;
        }

        public static double GetDispersion(CannonballTypes cannonballs, CannonballType cannonball)
        {
            double dispersion = 0;

            switch (cannonball)
            {
                case CannonballType.Normal:
                    dispersion = cannonballs.Normal.Dispersion;
                    break;
                case CannonballType.Chain:
                    dispersion = cannonballs.Chain.Dispersion;
                    break;
                case CannonballType.Support:
                    dispersion = cannonballs.Support.Dispersion;
                    break;
                case CannonballType.Bomb:
                    dispersion = cannonballs.Bomb.Dispersion;
                    break;
            }

            return dispersion;
        }
    }
}
