/*
 * A reward that says whether the player can get it, and awards it.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Reward
{
    public interface IReward
    {
        bool Can(IPlayerData player);
        ITransactionResult Award(IPlayerData player, params object[] options);
    }
}
