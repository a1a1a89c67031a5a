/*
 * Abstract reward that adds a random integer between Min and Max to one player resource.
 * Subclasses name the resource through GetResource, and Kind completes the transaction path as
 * resource/Kind. Random names the random stream handed to the player's generator.
 */
using System.Collections.Generic;

using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Reward
{
  public abstract class RangeResourceReward : Reward
  {
    protected abstract string GetResource();

    protected RangeResourceReward()
    {
    }

    protected RangeResourceReward(IDictionary<string, object> data)
      : base(data)
    {
      Kind = (string)data["kind"];
      Min = (int)data["min"];
      Max = (int)data["max"];
    }

    public string Kind
    {
      get;
      set;
    }

    public string Random
    {
      get;
      set;
    }

    public int Min
    {
      get;
      set;
    }

    public int Max
    {
      get;
      set;
    }

    public override ITransactionResult Award(IPlayerData player, object[] options)
    {
      var value = player.Random.Range(player, Min, Max, Random);
      // A null purse stays null, because adding an int to a null int? yields null.
      return player.Transaction(GetResource() + "/" + Kind, (int? purse) => purse + value);
    }
  }
}
