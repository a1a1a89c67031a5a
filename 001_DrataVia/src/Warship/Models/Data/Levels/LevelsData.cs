/*
 * Player level table keyed by index. GetLevel scans indices from 0 up to Max, returns the last one
 * whose Exp threshold is reached and stops at the first one that is not. For example, thresholds
 * 0, 100 and 300 with 150 exp give level 1.
 */
using System.Collections.Generic;

namespace Warship.Models.Data.Levels
{
    public class LevelsData : Dictionary<int, LevelData>
    {
        public int Max { get; set; }

        public static int GetLevel(int exp, LevelsData levels)
        {
            int level = 0;

            for (int i = 0; i < levels.Max; i++)
            {
                var current = levels[i];

                if (current == null)
                    continue;

                if (exp < current.Exp)
                    break;

                level = i;
            }

            return level;
        }
    }
}
