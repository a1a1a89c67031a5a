using UnityEngine;

/// <summary>
/// Forwards Unity's update callbacks as events, but only between Run and Stop.
/// </summary>
public class GameLoop : MonoBehaviour, IGameLoop
{
    /// <summary>
    /// Starts false, so no events fire until Run is called.
    /// </summary>
    private bool _isRun;

    /// <summary>
    /// Event will occure at Update()
    /// </summary>
    public event System.EventHandler UpdateEvent;

    /// <summary>
    /// Event will occure at LateUpdate()
    /// </summary>
    public event System.EventHandler LateUpdateEvent;

    /// <summary>
    /// Event will occure at FixedUpdate()
    /// </summary>
    public event System.EventHandler FixedUpdateEvent;

    public void Run()
    {
        _isRun = true;
    }

    public void Stop()
    {
        _isRun = false;
    }

    private void Update()
    {
        // The handler is read twice, so a subscriber removed between the check and the call could
        // leave it null.
        if (_isRun && UpdateEvent != null) UpdateEvent(this, System.EventArgs.Empty);
    }

    private void LateUpdate()
    {
        if (_isRun && LateUpdateEvent != null) LateUpdateEvent(this, System.EventArgs.Empty);
    }

    private void FixedUpdate()
    {
        if (_isRun && FixedUpdateEvent != null) FixedUpdateEvent(this, System.EventArgs.Empty);
    }
}
