/*
 * Shows frames per second by counting frames over fixed real-time windows of fpsPeriod, and
 * updates the text once per window.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFps : BaseUIBehaviour
{
    [SerializeField] float fpsPeriod = 0.5f;
    [SerializeField] Text textFps;

    int frames;
    float nextTime;
    int fps;
    StringFast str = new StringFast(32);

    public void Init()
    {
        frames = 0;
        nextTime = Time.realtimeSinceStartup + fpsPeriod;
        fps = 0;
        Enable();
    }

    void Update()
    {
        frames++;

        if (Time.realtimeSinceStartup < nextTime) return;

        // Example: 31 frames in a 0.5 s window gives 62.
        fps = (int) (frames / fpsPeriod);
        frames = 0;
        // Advanced by the period instead of reset from the current time, so later windows stay
        // aligned after a late frame.
        nextTime += fpsPeriod;
        textFps.text = str.S(fps).ToString();
    }
}
