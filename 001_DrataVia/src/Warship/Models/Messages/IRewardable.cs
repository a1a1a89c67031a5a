/*
 * Contract computing a Reward from a player's data and optional extra options.
 */
using Common.Models.Data;
using Common.Models.Reward;

namespace Warship.Models.Messages {
    public interface IRewardable {
        Reward Reward(IPlayerData player, params object[] options);
    }
}
