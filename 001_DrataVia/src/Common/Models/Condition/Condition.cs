/*
 * Base condition that always passes; the dictionary constructor takes Type from the "type" key and
 * throws if it is absent or not a string.
 */
using System.Collections.Generic;
using Common.Models.Data;

namespace Common.Models.Condition
{
    public class Condition: ICondition
    {
        public string Type { get; set; }

        public Condition() {}

        public Condition(IDictionary<string, object> data)
        {
            Type = (string) data["type"];
        }

        public virtual bool Check(IPlayerData player)
        {
            return true;
        }
    }
}
