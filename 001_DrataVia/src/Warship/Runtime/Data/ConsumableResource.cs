/*
 * Settings for one consumable kind; ActorEntity multiplies Duration and Reload by 1000 to get
 * milliseconds.
 */
namespace Warship.Runtime.Data
{
    public class ConsumableResource
    {
        public string Name { get; set; }
        public int Duration { get; set; }
        public int Reload { get; set; }
        public int Amount { get; set; }
    }
}
