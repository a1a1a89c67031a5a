using System.Collections.Generic;
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Price
{
    /// <summary>
    /// Abstract base for prices that are checked and paid against player data; the dictionary
    /// constructor needs a string "type" entry for Type.
    /// </summary>
    public abstract class Price: IPrice
    {
        public string Type { get; set; }
        public Price() { }

        public Price(IDictionary<string, object> data)
        {
            Type = (string) data["type"];
        }
        
        public abstract bool Check(IPlayerData player, params object[] options);

        public abstract ITransactionResult Pay(IPlayerData player, params object[] options);

    }
}
