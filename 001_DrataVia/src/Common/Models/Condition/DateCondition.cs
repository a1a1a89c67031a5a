/*
 * Passes while the player's current time lies strictly after StartDate and strictly before
 * EndDate.
 */
using System;
using Common.Models.Data;

namespace Common.Models.Condition
{
    public class DateCondition : Condition
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public override bool Check(IPlayerData player)
        {
            var now = player.Now;
            var startAccomplished = now > StartDate;
            // An EndDate at or below DateTime.MinValue, such as an unset default, leaves the range
            // open at its end.
            var endAccomplished = EndDate <= DateTime.MinValue || now < EndDate;
            return startAccomplished && endAccomplished;
        }
    }
}
