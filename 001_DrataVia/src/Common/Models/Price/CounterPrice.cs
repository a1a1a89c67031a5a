using Common.Models.Counter;
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Price
{
    /// <summary>
    /// A price paid from a counter read from the player's static data under Reference. It is
    /// affordable when the counter holds at least Value, and paying changes the counter by -Value.
    /// </summary>
    public class CounterPrice: Price
    {
        public string Reference { get; set; }

        public int Value { get; set; }
        
        private Counter.Counter counter;

        public override bool Check(IPlayerData player, params object[] options)
        {
            // The counter is looked up on first use and cached in this instance, so later calls
            // reuse it, even for another player.
            if (counter == null)
            {
                counter = player.StaticData.Read<Counter.Counter>(Reference);
            }
            
            return counter.GetValue(player) >= Value;
        }

        public override ITransactionResult Pay(IPlayerData player, params object[] options)
        {
            if (counter == null)
            {
                counter = player.StaticData.Read<Counter.Counter>(Reference);
            }
            
            return counter.Change(player, -Value);
        }
    }
}
