/*
 * Reward that carries a ship part model name and a count; Award reports success without changing
 * the player.
 */
using System.Collections.Generic;

using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;

using Newtonsoft.Json;

public class ShipPartReward : Reward
{
    public ShipPartReward()
    {
    }

    public ShipPartReward(IDictionary<string, object> data) : base(data)
    {
        // Both keys must exist and the value must be a boxed int, or the cast throws.
        this.Model = (string)data["model"];
        this.Value = (int)data["value"];
    }

    public string Model { get; set; }

    public int Value { get; set; }

    public override ITransactionResult Award(IPlayerData player, params object[] options)
    {
        return new TransactionResult(true, string.Empty, null);
    }
}
