/*
 * Range reward whose random amount is added under the money/<Kind> path.
 */
namespace Common.Models.Reward
{
  public class RangeMoneyReward : RangeResourceReward
  {
    public RangeMoneyReward()
    {
    }

    protected override string GetResource()
    {
      return "money";
    }
  }
}
