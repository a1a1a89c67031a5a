using System.Collections.Generic;
using System.Linq;

namespace Assets.Pirates.Scripts.Statistics
{
    /// <summary>
    /// The accuracy of the last battles (saved as JSON by PlayerAccuracy): hits over shots across all of them.
    /// </summary>
    public class BattlesAccuracyStatistics
    {
        public List<BattleAccuracy> battles = new List<BattleAccuracy>();

        /// <summary>
        /// 0 while no shot was recorded.
        /// </summary>
        public double GetAccuracy()
        {
            var shoots = battles.Sum(b => b.shoots);
            return shoots == 0 ? 0 : (double)battles.Sum(b => b.hits) / shoots;
        }

        /// <summary>
        /// Keeps a copy of the battle; the oldest battles go once more than maxBattles are kept.
        /// </summary>
        public void AddAccuracy(BattleAccuracy battle, int maxBattles)
        {
            battles.Add(new BattleAccuracy { hits = battle.hits, shoots = battle.shoots });
            if (battles.Count > maxBattles)
                battles.RemoveRange(0, battles.Count - maxBattles);
        }
    }
}
