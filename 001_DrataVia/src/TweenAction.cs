/*
 * Groups TweenMotion entries under a name with a start delay. TweenTool finds an action by
 * ActionName, prepares its motions, calls Start and then Update each frame until IsFinished
 * reports that every motion has expired. Stop halts every motion and runs the stored finish
 * callback.
 */
using System;
using DrataVia;

[Serializable]
public class TweenAction {
    /// <summary> TweenAction is the class which provides to create actions of UI objects. </summary>
    public Action FinishedCallback { get; private set; }
    public float ActionDelay;
    public string ActionName;
    /// <summary> Motions selected by user. </summary>
    public TweenMotion[] ActionMotions;

    /// <summary> Tween tool state. </summary>
    [UnityEngine.SerializeField]
    private TweenerState _state;
    /// <summary>Time of action.</summary>
    private float _localTime;

    /// <summary>
    /// _localTime is not cleared here; it is reset to 0 by Stop and by IsFinished once all motions
    /// are done.
    /// </summary>
    public void Start(Action callback)
    {
        this.FinishedCallback = callback;
        _state = TweenerState.Waiting;

        // Start motions
        foreach (var motion in this.ActionMotions)
        {
            motion.Start();
        }
    }

    public void Update()
    {
        // Time accumulates in every state, including Stopped, before the switch runs.
        _localTime += UnityEngine.Time.deltaTime;

        switch (_state)
        {
            case TweenerState.Waiting:
                // Motions get no Update until ActionDelay has passed; with a delay of 0.5 at 60
                // fps, the first motion update comes on about the 30th frame, and each motion's
                // own MotionDelay counts after that.
                if (_localTime >= this.ActionDelay)
                {
                    _state = TweenerState.Running;
                }
                else
                {
                    return;
                }
                break;
            // Once stopped, the motions are no longer driven, even if Update keeps being called.
            case TweenerState.Stopped:
                return;
            default:
                break;
        }

        // Update all motions
        foreach (var t in this.ActionMotions)
        {
            t.Update();
        }
    }

    public void Stop()
    {
        _localTime = 0;
        _state = TweenerState.Stopped;

        // Stop all motions
        foreach (var t in this.ActionMotions)
        {
            t.Stop();
        }

        // The callback runs after every motion is stopped; a null callback is skipped.
        FinishedCallback?.Invoke();
    }

    public bool IsFinished()
    {
        // An empty ActionMotions array counts as finished.
        var finished = true;

        foreach (var t in this.ActionMotions)
        {
            if (!t.IsFinished())
            {
                finished = false;
                break;
            }
        }

        // Clearing the time here lets a later Start count the delay from zero.
        if (finished)
            _localTime = 0;

        return finished;
    }
}
