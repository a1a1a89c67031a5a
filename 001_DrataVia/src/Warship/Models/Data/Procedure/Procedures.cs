/*
 * Procedure configuration; BuyMorale holds the morale-restoring procedure.
 */
namespace Warship.Models.Data.Procedure
{
    public class Procedures
    {
        public RestoreMoraleData BuyMorale { get; set; }
    }
}
