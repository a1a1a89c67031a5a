/*
 * Shows a wind arrow whose opacity follows a wind strength value, and a mistral icon for a set
 * time; both start hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIWindIndicators : BaseObj
    {
        [Header("Settings")] [SerializeField] private float windDotMinThreshold = .5f;
        [SerializeField] private float windDotMaxThreshold = 1f;

        [Header("Images")] [SerializeField] private Image wind;
        [SerializeField] private Image mistral;

        public void SetWind(float windForce)
        {
            var windColor = wind.color;

            // Show wind arrow depending on the wind force in DOT
            if (windForce > windDotMinThreshold)
            {
                wind.gameObject.SetActive(true);
                // Maps the range between the thresholds onto alpha: with thresholds 0.5 and 1, a
                // force of 0.75 gives an alpha of 0.5.
                var alphaNormalized = (windForce - windDotMinThreshold) / (windDotMaxThreshold - windDotMinThreshold);
                windColor.a = alphaNormalized;
            }
            else
            {
                windColor.a = 0f;
                wind.gameObject.SetActive(false);
            }

            wind.color = windColor;
        }

        public void EnableMistral(float duration)
        {
            mistral.gameObject.SetActive(true);
            // Boot.WaitTime schedules the icon to be hidden again after duration.
            Boot.WaitTime(duration, () => mistral.gameObject.SetActive(false));
        }

        private void Start()
        {
            wind.gameObject.SetActive(false);
            mistral.gameObject.SetActive(false);
        }
    }
}
