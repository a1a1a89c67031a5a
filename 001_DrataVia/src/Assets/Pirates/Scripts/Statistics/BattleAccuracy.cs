namespace Assets.Pirates.Scripts.Statistics
{
    /// <summary>
    /// One battle's shots and the hits they made.
    /// </summary>
    public class BattleAccuracy
    {
        public int hits;
        public int shoots;

        public void Reset()
        {
            hits = 0;
            shoots = 0;
        }
    }
}
