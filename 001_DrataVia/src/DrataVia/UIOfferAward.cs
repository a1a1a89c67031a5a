/*
 * Write-only setters that forward an award's value text, time text and icon sprite straight to the
 * serialized UI components; nothing is read back or stored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIOfferAward : BaseUI
    {
        [SerializeField] private Text AwardValue;
        [SerializeField] private Text AwardTimeValue;
        [SerializeField] private Image AwardIcon;

        public string AwardValueText
        {
            set => AwardValue.text = value;
        }

        public string AwardTimeText
        {
            set => AwardTimeValue.text = value;
        }

        public Sprite AwardIconSprite
        {
            set => AwardIcon.sprite = value;
        }
    }
}
