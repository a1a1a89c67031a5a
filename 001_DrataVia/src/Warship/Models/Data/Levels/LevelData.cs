/*
 * One player level: its experience threshold and its reward.
 */
namespace Warship.Models.Data.Levels
{
    public class LevelData
    {
        public int Exp { get; set; }
        public Common.Models.Reward.Reward Reward { get; set; }
    }
}
