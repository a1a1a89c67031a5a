/*
 * Keeps in-memory battle tallies. IncrementBattle passes the result to IncrementWins or
 * IncrementLose, and IncrementCancelBattle counts cancellations. All three raise BattlesPlayed, so
 * BattlesPlayed equals wins plus losses plus cancellations. The last battle's place is stored
 * separately through SetLastBattlePlace.
 */
using Newtonsoft.Json;

namespace DrataVia
{
    public class SsesionBattleData
    {
        private int _battlesPlayed;

        public int BattlesPlayed => _battlesPlayed;

        private int _wins;

        public int Wins => _wins;

        private int _lose;

        public int Lose => _lose;

        private int _cancelBattle;

        public int CancelBattle => _cancelBattle;

        private bool _winInLastBattle;

        public bool WinInLastBattle => _winInLastBattle;

        
        private int winStreak;
        private int lastBattlePlace;

        public int LastBattlePlace => lastBattlePlace;

        public int WinStreak => winStreak;

        public void IncrementBattle(bool victory)
        {
            if (victory)
            {
                IncrementWins();
            }
            else
            {
                IncrementLose();
            }
        }

        public void IncrementWins()
        {
            _winInLastBattle = true;
            _wins++;
            winStreak++;
            IncrementBattlesPlayed();
        }

        public void IncrementLose()
        {
            _winInLastBattle = false;
            _lose++;
            // A loss resets the streak. A cancelled battle leaves winStreak unchanged but still
            // clears WinInLastBattle.
            winStreak = 0;
            IncrementBattlesPlayed();
        }

        public void IncrementCancelBattle()
        {
            _winInLastBattle = false;
            _cancelBattle++;
            IncrementBattlesPlayed();
        }

        private void IncrementBattlesPlayed()
        {
            _battlesPlayed++;
        }
                
        public void SetLastBattlePlace(int place)
        {
            // Stored as given, with no range check.
            lastBattlePlace = place;
        }
    }
}
