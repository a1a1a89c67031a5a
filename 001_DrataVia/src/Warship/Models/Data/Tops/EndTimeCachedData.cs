/*
 * Declares an empty class with no members or behavior.
 */
using Warship.Models.State;
using Common.Models.Data;
using Common.Models.Results;

namespace Warship.Models.Data.Tops
{
    public class EndTimeCachedData
    {
    }
}
