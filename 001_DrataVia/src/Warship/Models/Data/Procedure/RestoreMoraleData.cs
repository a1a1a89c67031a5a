/*
 * Holds the Price charged by the BuyMorale procedure.
 */
namespace Warship.Models.Data.Procedure
{
    public class RestoreMoraleData
    {
        public Common.Models.Price.Price Price { get; set; }
    }
}
