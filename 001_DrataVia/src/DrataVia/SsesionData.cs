/*
 * Holds a single SsesionBattleData, created with the object and exposed read-only.
 */
namespace DrataVia
{

    public class SsesionData
    {

        public SsesionBattleData Battle => _battle;

        private SsesionBattleData _battle = new SsesionBattleData();
    }
}
