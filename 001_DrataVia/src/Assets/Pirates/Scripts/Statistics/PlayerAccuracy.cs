/*
 * Keeps a player's shooting accuracy across battles in a stored setting. The constructor parses
 * the JSON saved under ACCURACY_DATA, or "{}" when nothing is stored, and caches its accuracy.
 * AddShoot and AddHit count the current battle. OnBattleFinished folds those counts into the
 * statistics, recomputes the cache and writes the JSON back.
 */
using Utf8Json;

namespace Assets.Pirates.Scripts.Statistics
{
    public class PlayerAccuracy
    {
        public double Accuracy => _accuracyCachedValue;

        private const int BATTLES_AMOUNT_FOR_ACCURACY = 50;
        private const string ACCURACY_DATA = "player_accuracy";
        
        private BattleAccuracy _battleAccuracy;
        private DrataVia.SettingVar _playerAccuracyData;
        private double _accuracyCachedValue;

        private BattlesAccuracyStatistics _battlesAccuracyStatistics;

        public PlayerAccuracy()
        {
            _playerAccuracyData = new DrataVia.SettingVar(ACCURACY_DATA, "{}");
            
            _battlesAccuracyStatistics =
                JsonSerializer.Deserialize<BattlesAccuracyStatistics>(_playerAccuracyData.Str);
            _accuracyCachedValue = _battlesAccuracyStatistics.GetAccuracy();
            _battleAccuracy = new BattleAccuracy() {hits = 0, shoots = 0};
        }

        public void OnBattleFinished()
        {
            // A battle with no shots is neither recorded nor saved, but its counters are still
            // reset below.
            if (_battleAccuracy.shoots > 0)
            {
                _battlesAccuracyStatistics.AddAccuracy(_battleAccuracy, BATTLES_AMOUNT_FOR_ACCURACY);
                _accuracyCachedValue = _battlesAccuracyStatistics.GetAccuracy();
                Save();
            }

            _battleAccuracy.Reset();
        }

        public void AddHit() => _battleAccuracy.hits++;
        public void AddShoot() => _battleAccuracy.shoots++;

        private void Save()
        {
            string json = JsonSerializer.ToJsonString(_battlesAccuracyStatistics);
            _playerAccuracyData.SetStr(json);
        }
    }
}
