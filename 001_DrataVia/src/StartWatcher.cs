/*
 * Formats real time since startup together with the time since the previous read.
 */
using UnityEngine;

public static class StartWatcher
{
    static float lastTime;

    public static string GetTime
    {
        get
        {
            return GetTimeSinceStart();
        }
    }

    public static string GetTimeSinceStart()
    {
        // Each read, including through GetTime, moves lastTime forward; the first read's delta
        // equals the full time.
        var delta = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;
        return string.Format("{0}sec (+{1})", Time.realtimeSinceStartup.ToString("F2"), delta);
    }
    public static void PrintTimeSinceStart()
    {
    }
}
