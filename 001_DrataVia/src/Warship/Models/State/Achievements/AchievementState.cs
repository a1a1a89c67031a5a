/*
 * Holds the level a player has reached in one achievement.
 */
namespace Warship.Models.State.Achievements
{
    public class AchievementState
    {
        public int Level { get; set; }
    }
}
