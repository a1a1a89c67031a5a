/*
 * Loops an image's alpha along an animation curve. Elapsed time is divided by _timeScale to get
 * curve time. Once that passes 1, the start time is reset and the cycle begins again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
public class UIBlink : MonoBehaviour
{
    [SerializeField, Range(0.001f,10f)] private float _timeScale = 1;
    [SerializeField] private Image _image;
    [SerializeField] private AnimationCurve _curve;

    private Color _color = Color.white;
    private float _currTime = 0;

    private void OnEnable()
    {
        // Keeps the image's RGB as it was at enable; only the alpha is driven from here on.
        _color = _image.color;
        ResetTime();
    }

    private void ResetTime()
    {
        _currTime = Time.time;
    }

    void Update()
    {
        // Example: with _timeScale 2 and 1 second elapsed, t is 0.5. After 2.1 seconds t is 1.05,
        // that value is still applied, and then the cycle restarts.
        var t = (Time.time - _currTime) / _timeScale;
        _color.a = _curve.Evaluate(t);
        _image.color = _color;
        if (t > 1f)
        {
            ResetTime();
        }
    }
}
}
