using System;
using Common.Models.Results;

namespace Common.Models.Data
{
    /// <summary>
    /// The player's document, read and changed by slash paths such as "money/gold" or "ships/3/hull".
    /// </summary>
    public interface IPlayerData
    {
        /// <summary>
        /// The value at the path, or the default of T when it is absent.
        /// </summary>
        T Read<T>(string path);

        /// <summary>
        /// Reads the value at the path and writes what f makes of it; a null from f refuses the
        /// change, and nothing is written.
        /// </summary>
        ITransactionResult Transaction<T>(string path, Func<T, T> f);

        /// <summary>
        /// Writes the value at the path; null removes it.
        /// </summary>
        ITransactionResult Update<T>(string path, T value);

        DateTime Now { get; }
        ICommonData StaticData { get; }
        IRandom Random { get; }
        Warship.Models.Tops.PlayerTops Tops { get; }
    }
}
