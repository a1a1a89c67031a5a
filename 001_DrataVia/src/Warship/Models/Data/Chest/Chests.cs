/*
 * Chest definitions keyed by string, each opened through ChestData.Open.
 */
using System.Collections.Generic;
using Common.Models.Condition;
using Common.Models.Data;
using Common.Models.Price;
using Common.Models.Results;
using Warship.Models.Rewards;

namespace Warship.Models.Data.Chest
{
    public class Chests : Dictionary<string, ChestData>
    {

    }
}
