/*
 * Animates a set of UI objects along one property (scale, alpha, anchored position, rotation,
 * color or size) by evaluating MotionCurve on the normalized progress each frame. Prepare wraps
 * each GameObject in a MotionObject that holds its Image, Text and RectTransform. Start resets
 * time and enters Waiting. After MotionDelay, Update captures each object's starting values
 * through MotionObject.Init and then interpolates from them toward the destination fields.
 * LoopType decides what happens when progress reaches 1. Prepare has to run before Update leaves
 * Waiting, because Update iterates MotionObjects.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DrataVia;

[Serializable]
public class TweenMotion
{
    public GameObject[] TweenableObjects;
    //Обрабатываемые объекты и объекты перенесены в MotionObjects
    protected MotionObject[] MotionObjects;

    /// <summary> Please tweening motion type. </summary>
    public TweenMotionType MotionType;
    public float MotionDelay;

    /// <summary>
    /// DestinationA is the target alpha for Fade, DestinationC the target color for ColorTo, and
    /// DestinationV the target vector for Zoom, MoveTo, MoveBy, RotateBy and SizeTo; the move and
    /// size cases use only its x and y.
    /// </summary>
    public float DestinationA = 0.5f;
    public Color DestinationC = Color.white;
    public Vector3 DestinationV = Vector2.one;
    [SerializeField]
    protected AnimationCurve MotionCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public float MotionTime = 1f;
    public TweenLoopType LoopType;

    /// <summary>
    /// Receives the raw progress before the curve is applied.
    /// </summary>
    public Action<float> OnUpdate;

    /// <summary>
    /// Counts the delay while Waiting, then restarts at 0 for the running phase; PingPong sets it
    /// negative.
    /// </summary>
    protected float LocalTime;

    [ShowOnly]
    [SerializeField]
    private float Progress;
    /// <summary>
    /// Set when a non-looping motion reaches its end; Update then returns at once and IsFinished
    /// reports true.
    /// </summary>
    private bool _timeExpired;

    /// <summary> Tween tool state. </summary>
    [SerializeField]
    private TweenerState _state;

    public void Prepare()
    {
        // A missing Image, Text or RectTransform leaves that field null; Init and the Fade and
        // ColorTo branches skip null components.
        this.MotionObjects = new MotionObject[this.TweenableObjects.Length];

        for (var i = 0; i < TweenableObjects.Length; i++)
        {
            this.MotionObjects[i] = new MotionObject()
            {
                ObjectImage = TweenableObjects[i].GetComponent<Image>(),
                ObjectText = TweenableObjects[i].GetComponent<Text>(),
                ObjectTransform = TweenableObjects[i].GetComponent<RectTransform>()
            };
        }
    }

    public void Start()
    {
        // Reset clears the expiry flag, so a motion that finished earlier can run again.
        Reset();
        _state = TweenerState.Waiting;
    }

    public void Reset()
    {
        _timeExpired = false;
        this.LocalTime = 0;
    }

    public void Update()
    {
        if (_timeExpired)
            return;

        this.LocalTime += Time.deltaTime;

        switch (_state)
        {
            case TweenerState.Waiting:
                // Start values are captured only now, after the delay, so any change made to the
                // objects during the wait becomes the starting point.
                if (LocalTime >= MotionDelay)
                {
                    _state = TweenerState.Running;
                    // Restarting the clock makes the running phase measure from 0, without the
                    // delay.
                    LocalTime = 0;

                    MotionObjects.ForEach(o =>
                    {
                        o.Init();
                    });
                }
                else
                {
                    return;
                }
                break;
            case TweenerState.Stopped:
                return;
            default:
                break;
        }
        // Abs makes the PingPong return leg, where LocalTime runs from -MotionTime up to 0, give
        // progress falling from 1 to 0; with MotionTime 2, a LocalTime of -1.5 gives 0.75.
        Progress = Mathf.Abs(LocalTime) / MotionTime;
        if (Progress >= 1.0f)
        {
            switch (this.LoopType)
            {
                // None clamps progress to 1 so the last frame lands on the destination, and marks
                // the motion expired.
                case TweenLoopType.None:
                    Progress = 1.0f;
                    _timeExpired = true;
                    break;
                // Loop keeps the overshoot: with MotionTime 1 and LocalTime 1.2, both progress and
                // LocalTime become 0.2.
                case TweenLoopType.Loop:
                    Progress -= 1.0f;
                    LocalTime -= MotionTime;
                    break;
                // PingPong sends time to -MotionTime, so the following frames count back toward 0
                // and then forward again; this loop type never expires.
                case TweenLoopType.PingPong:
                    LocalTime = -MotionTime;
                    break;
                default:
                    break;
            }
        }

        // Nothing is written or reported below 0.001, for example on the first running frame or
        // when a PingPong leg passes through 0.
        if (Progress < .001)
            return;

        if (OnUpdate != null)
        {
            OnUpdate(Progress);
        }

        // Transform animation curve time to returned progress.
        var acVal = MotionCurve.Evaluate(Progress);

        foreach (var o in MotionObjects)
        {
            switch (this.MotionType)
            {
                case TweenMotionType.Zoom:
                    // Each case interpolates from the start value captured by Init toward the
                    // destination by acVal; a start scale of 1, a destination of 2 and an acVal of
                    // 0.5 give 1.5.
                    o.ObjectTransform.localScale = (o.StartScale + (DestinationV - o.StartScale) * acVal);
                    break;

                case TweenMotionType.Fade:
                    //Меняем прозрачность у объектов
                    if (o.ObjectText != null)
                    {
                        var curTextColor = o.ObjectText.color;
                        // Only alpha changes here; the RGB channels keep their current values.
                        curTextColor.a = o.StartTextColor.a + (DestinationA - o.StartTextColor.a) * acVal;
                        o.ObjectText.color = curTextColor;
                    }
                    if (o.ObjectImage != null)
                    {
                        var curImageColor = o.ObjectImage.color;
                        curImageColor.a = o.StartImageColor.a + (DestinationA - o.StartImageColor.a) * acVal;
                        o.ObjectImage.color = curImageColor;
                    }
                    break;

                case TweenMotionType.MoveTo:                    
                    o.ObjectTransform.anchoredPosition = o.StartPosition + (new Vector2(DestinationV.x, DestinationV.y) - o.StartPosition) * acVal;
                    break;

                case TweenMotionType.MoveBy:                    
                    // MoveBy treats DestinationV as an offset from the start, not as an absolute
                    // position.
                    o.ObjectTransform.anchoredPosition = o.StartPosition + new Vector2(DestinationV.x, DestinationV.y) * acVal;
                    break;

                case TweenMotionType.RotateBy:
                    // The scaled DestinationV is added to the starting Euler angles, and the
                    // result is written as world rotation.
                    o.ObjectTransform.rotation = Quaternion.Euler(o.StartRotation + DestinationV * acVal);
                    break;

                case TweenMotionType.ColorTo:
                    //Меняем цвет у объектов
                    if (o.ObjectText != null)
                        {
                            // ColorTo blends all four channels, alpha included, toward
                            // DestinationC.
                            o.ObjectText.color = o.StartTextColor + (DestinationC - o.StartTextColor) * acVal;
                    }
                    if (o.ObjectImage != null)
                    {
                        o.ObjectImage.color = o.StartImageColor + (DestinationC - o.StartImageColor) * acVal;
                    }
                    break;

                case TweenMotionType.SizeTo:                    
                    o.ObjectTransform.sizeDelta = o.StartSize + (new Vector2(DestinationV.x, DestinationV.y) - o.StartSize) * acVal;
                    break;
            }
        }
    }

    public void Stop()
    {
        // Stop only halts the state machine; _timeExpired stays as it was, so IsFinished is not
        // made true by stopping.
        LocalTime = 0;
        _state = TweenerState.Stopped;
    }

    public bool IsFinished()
    {
        return _timeExpired;
    }
}

/// <summary>
/// Holds one tweened object's components and the values they had when the motion left its delay;
/// Init refreshes those values and skips any null component.
/// </summary>
public class MotionObject
{
    public Image ObjectImage;
    public RectTransform ObjectTransform;
    public Text ObjectText;

    public Vector2 StartPosition;
    public Vector3 StartScale;
    public Vector2 StartSize;
    public Vector3 StartRotation;

    public Color StartImageColor;
    public Color StartTextColor;

    public void Init()
    {
        if (ObjectTransform != null)
        {
            StartPosition = ObjectTransform.anchoredPosition;
            StartScale = ObjectTransform.localScale;
            // Rotation is read in world space, which matches the world rotation that RotateBy
            // writes.
            StartRotation = ObjectTransform.rotation.eulerAngles;
            StartSize = ObjectTransform.sizeDelta;
        }

        if (ObjectImage != null)
        {
            StartImageColor = ObjectImage.color;
        }

        if (ObjectText != null)
        {
            StartTextColor = ObjectText.color;
        }
    }
}
