/*
 * Holds global, mutable bot tuning values in static fields. BotMove takes the MoveConfig instance
 * when it is built and reads RandomActionChance each time it picks a waypoint. Field edits on that
 * shared instance reach existing bots, but assigning a new object does not.
 */
using UnityEngine;

namespace DrataVia
{
    public static class BotConfig
    {
        public static BotMoveConfig MoveData;
        public static BotMoveConfig MoveConfig = new BotMoveConfig()
        {
            InSectorDist = new float[] { 0, 2, 6, 13 },
            OutSectorDist = new float[] { 0, 2, 6, 13 },
            CourseRange = 12,
            AgentMaxDist = 50
        };

        public static float MaxSizesRandomization = 40;
        public static float MaxHeightRandomization = 28;
        /// <summary>
        /// Probability from 0 to 1 that a new waypoint is picked at random; 0 turns it off.
        /// </summary>
        public static float RandomActionChance = 0.2f;
        public static float SideFireZone = 50;
        public static float FrontFireZone = 28;

        public static int MinBotPlayerFakeRank = 1;
        public static int MaxBotPlayerFakeRank = 5;

        public static float FaceGunsDamageWeight = 0;
        public static float SideGunsDamageWeight = 0;

        public static float HealthTargetChoiseCoeff = 0;
        public static float DistanceTargetChoiseCoeff = 1;
    }
}
