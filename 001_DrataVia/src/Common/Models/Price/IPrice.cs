/*
 * A cost that is checked against and paid from a player's data.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Price
{
    public interface IPrice
    {
        bool Check(IPlayerData player, params object[] options);
        ITransactionResult Pay(IPlayerData player, params object[] options);
    }
}
