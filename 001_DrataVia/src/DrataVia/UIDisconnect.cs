/*
 * Pulses a no-connection indicator. The image's alpha follows _curve over cycles of _timeScale
 * seconds, restarting whenever the normalized time passes 1. The feedback button opens the
 * feedback window tagged "[NoConnectionPopup]". Its listener is added on enable and removed on
 * disable, so it never stacks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIDisconnect : BaseUI {
        [SerializeField]
        private Button feedbackButton;
        [SerializeField][Range(0.001f, 10f)]
        private float _timeScale = 1f;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private AnimationCurve _curve;

        private float _currTime;
        private Color _color = Color.white;

        private void OnEnable() {
            ResetTime();
            feedbackButton.onClick.AddListener(() => App.UI.OpenFeedbackWindow("[NoConnectionPopup]"));
        }

        private void ResetTime() {
            _currTime = Time.time;
        }

        private void Update() {
            // Normalizes elapsed time to cycles. With _timeScale 2 and 3 s elapsed, the curve is
            // evaluated at 1.5 for that frame, then the cycle restarts. The Range attribute keeps
            // the divisor at 0.001 or more.
            float currTime = (Time.time - _currTime) / _timeScale;
            _color.a = _curve.Evaluate(currTime);
            _image.color = _color;
            if (currTime > 1) {
                ResetTime();
            }
        }

        private void OnDisable()
        {
            feedbackButton.onClick.RemoveAllListeners();
        }
    }
}
