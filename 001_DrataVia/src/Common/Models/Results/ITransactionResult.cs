using System.Collections.Generic;

namespace Common.Models.Results
{
    /// <summary>
    /// Outcome of a payment, award or change of the player's data: Result holds the changed data
    /// by path, Info the extra facts (a roll, the index of a reward).
    /// </summary>
    public interface ITransactionResult
    {
        bool Success { get; }
        IDictionary<string, object> Result { get; }
        IDictionary<string, object> Info { get; }
        string Message { get; }
    }
}
