/*
 * A condition that holds when every child condition holds for the player.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Models.Data;

namespace Common.Models.Condition
{
    public class AndCondition : Condition
    {
        public List<Condition> Conditions { get; set; }

        public override bool Check(IPlayerData player)
        {
            // All stops at the first false child, and an empty list yields true.
            return Conditions.All(condition => condition.Check(player));
        }
    }
}
