using System;
using System.Collections.Generic;
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Client.Data
{
    /// <summary>
    /// The player's document: what the prices, rewards, counters and actions read and change.
    /// </summary>
    public class PlayerData : DataDocument, IPlayerData
    {
        public PlayerData(ICommonData staticData)
        {
            StaticData = staticData;
        }

        public DateTime Now => DateTime.UtcNow;

        public ICommonData StaticData { get; }

        public IRandom Random { get; } = new Warship.Models.Random();

        public ITransactionResult Transaction<T>(string path, Func<T, T> f)
        {
            var value = f(Read<T>(path));
            if (value == null)
            {
                return new TransactionResult(false, $"Transaction refused: {path}");
            }

            return Update(path, value);
        }

        public ITransactionResult Update<T>(string path, T value)
        {
            Write(path, value);
            return new TransactionResult(true, new Dictionary<string, object> { [path] = value });
        }
    }
}
