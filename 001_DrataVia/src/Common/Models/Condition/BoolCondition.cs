/*
 * A condition whose result is its fixed Flag, whatever the player's data.
 */
using Common.Models.Data;

namespace Common.Models.Condition
{
    public class BoolCondition: Condition
    {
        public bool Flag { get; set; }

        public override bool Check(IPlayerData player)
        {
            return Flag;
        }
    }
}
