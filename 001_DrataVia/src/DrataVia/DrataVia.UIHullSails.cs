/*
 * Hull and sail gauges. SetHull and SetSail set the main image's fill, threshold colour and label
 * immediately. A separate tweak image for each gauge trails behind. Update starts a trail once the
 * tweak is at least _delta above the main fill, then lerps it each frame until the two are
 * approximately equal. OnSpawn resets colours and tweak fills to full and hides the panel; Init
 * and Deinit show and hide it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIHullSails : BaseUI
    {
        [SerializeField] private Image imageSails;
        [SerializeField] private Text textSails;

        [SerializeField] private Image imageHull;
        [SerializeField] private Text textHull;

        [SerializeField] private Image imageHullTweak;
        [SerializeField] private Image imageSailsTweak;

        [SerializeField] private Color hullFull;
        [SerializeField] private Color hullMiddle;
        [SerializeField] private Color hullLow;

        [SerializeField] private Color sailsFull;
        [SerializeField] private Color sailsMiddle;
        [SerializeField] private Color sailsLow;


        private bool _updateHull;
        private bool _updateSails;

        private float _delta = 0.001f;

        protected override void OnSpawn()
        {
            imageHull.color = hullFull;
            imageSails.color = sailsFull;
            imageHullTweak.fillAmount = 1f;
            imageSailsTweak.fillAmount = 1f;
            Disable();
        }

        public void Init()
        {
            Enable();
        }
       
        public void Deinit()
        {
            Disable();
        }

        public void SetHull(float fillAmountHull, string hull)
        {
            imageHull.fillAmount = fillAmountHull;
            imageHull.color = CalcHullColor(fillAmountHull);
            textHull.text = hull;
        }

        public void SetSail(float fillAmountSails, string sails)
        {
            imageSails.fillAmount = fillAmountSails;
            imageSails.color = CalcSailsColor(fillAmountSails);
            textSails.text = sails;
        }

        private void Update()
        {
            if (!_updateHull)
            {
                // Only a drop starts a trail. If the main fill rises above the tweak, the
                // difference is negative and nothing starts.
                if (imageHullTweak.fillAmount - imageHull.fillAmount >= _delta)
                {
                    _updateHull = true;
                }
            }
            else
            {
                // Lerping by deltaTime closes a small share of the gap each frame. At 60 fps, a
                // tweak at 1.0 chasing 0.5 moves to about 0.9917 on the first frame.
                imageHullTweak.fillAmount = Mathf.Lerp(imageHullTweak.fillAmount, imageHull.fillAmount, Time.deltaTime);
                _updateHull = !Mathf.Approximately(imageHullTweak.fillAmount, imageHull.fillAmount);
            }

            if (!_updateSails)
            {
                if (imageSailsTweak.fillAmount - imageSails.fillAmount >= _delta)
                {
                    _updateSails = true;
                    return;
                }
            }
            else
            {
                imageSailsTweak.fillAmount = Mathf.Lerp(imageSailsTweak.fillAmount, imageSails.fillAmount, Time.deltaTime);
                _updateSails = !Mathf.Approximately(imageSailsTweak.fillAmount, imageSails.fillAmount);
            }
        }

        private Color CalcHullColor(float hp)
        {
            // Above 0.5 is full, above 0.25 up to 0.5 is middle, and anything lower is low; e.g.
            // 0.5 gives middle and 0.25 gives low.
            if (hp > 0.5f)
            {
                return hullFull;
            }

            if (hp <= 0.5f
                && hp > 0.25f)
            {
                return hullMiddle;
            }

            return hullLow;
        }

        /// <summary>
        /// Uses the same thresholds as the hull, with the sail colour set.
        /// </summary>
        private Color CalcSailsColor(float hp)
        {
            if (hp > 0.5f)
            {
                return sailsFull;
            }

            if (hp <= 0.5f
                && hp > 0.25f)
            {
                return sailsMiddle;
            }

            return sailsLow;
        }
    }
}
