/*
 * Message contract applying itself to player data with extra options, returning a transaction
 * result.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Warship.Models.Messages {
    public interface IMessage {
        ITransactionResult Apply(IPlayerData player, params object[] options);
    }
}
