using Common.Models.Data;
using Warship.Models.Data.Awards;
using Warship.Models.Data.Ship;

namespace Common.Client.Extension
{
    /// <summary>
    /// The bonus premium adds to a battle's rewards, as a share: 0.25 is +25%.
    /// </summary>
    public static class RewardHelper
    {
        /// <summary>
        /// The premium bonus of the mode for a premium ship, none for another.
        /// </summary>
        public static MultiplierAward GetPremEffectMultiplier(IPlayerData player, WarshipBattleModeData mode, int shipId)
        {
            var ship = player.StaticData.Read<WarshipData>($"ships/{shipId}");
            return ship != null && ship.Premium ? mode.GetBonusForPremium() : new MultiplierAward();
        }

        public static MultiplierAward GetBonusForPremium(this WarshipBattleModeData mode)
        {
            var award = new MultiplierAward { Experience = 1, Silver = 1 };
            mode.Awards.PremiumEffects?.Apply(award);
            return new MultiplierAward { Experience = award.Experience - 1, Silver = award.Silver - 1 };
        }
    }
}
