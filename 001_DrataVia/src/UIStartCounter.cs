/*
 * ScriptableObject asset holding timer settings, a VIP ship list and a counter that is mirrored
 * into a static field.
 */
using UnityEngine;

[System.Serializable]
public class UIStartCounter : ScriptableObject
{
    #region Inspector state
    [Header("Timers")]
    public int GoldTimerPeriod;
    /// <summary>
    /// Shared by all instances; it holds whatever the last SetCounter or ResetCounter call wrote.
    /// Unity does not serialize static fields.
    /// </summary>
    public static int startCounter;
    public int _startCounter;
    public int[] VipShips;
    #endregion

    #region Public API
    public void SetTimerGold()
    {
    }

    /// <summary>
    /// Each call adds one to the instance count and copies it to the static field, so 3 becomes 4.
    /// </summary>
    public void SetCounter(int i)
    {
        _startCounter++;
        startCounter = _startCounter;
    }

    public void ResetCounter()
    {
        _startCounter = 0;
        startCounter = _startCounter;
    }
    #endregion

    #region Unity lifecycle
    void Awake()
    {

    }


    void OnDisable()
    {

    }

    void OnEnable()
    {

    }

    void OnDestroy()
    {

    }
    #endregion
}
