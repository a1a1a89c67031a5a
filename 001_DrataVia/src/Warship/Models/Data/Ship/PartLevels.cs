/*
 * Ordered level list for a ship part, indexed by level.
 */
using System.Collections.Generic;

namespace Warship.Models.Data.Ship
{
    public class PartLevels<TData> : List<TData>
    {

    }


}
