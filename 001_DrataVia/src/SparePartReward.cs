/*
 * Reward data holding a spare part count and a Guid model id.
 */
using System;

using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;

using Newtonsoft.Json;

public class SparePartReward : Reward
{
    public int Value { get; set; }

    public Guid Model { get; set; }
}
