/*
 * A Min and Max pair for one part of a bot's ship.
 */
namespace Warship.Models.Data.Bot
{
    public class BotPartData
    {
        public int Min { get; set; }
        public int Max { get; set; }
    }
}
