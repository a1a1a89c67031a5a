/*
 * Fills a sales item with an icon and a value. For the "premium" kind the value counts as seconds
 * and is shown as a shortened time, which is rebuilt whenever the localization changes; any other
 * kind shows the plain number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIAdditionalSalesItem : BaseObj
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _value;

        private Localization _localization;
        private int         _valueData;
        public override int PreSpawn => 5;

        public void Init(Sprite icon, int value, string kind)
        {
            _icon.sprite = icon;
            if (kind == "premium")
            {
                _localization          =  Boot.Localization; 
                _localization.OnChanged += UpdateLocalizationPremuim;
                _valueData             =  value;
                _value.text            =  UIAssistent.ConvertSecondsToTimeReduction(_valueData);
            }
            else
                _value.text = value.ToString();
        }

        void UpdateLocalizationPremuim()
        {
            _value.text = UIAssistent.ConvertSecondsToTimeReduction(_valueData);
        }
    }
}
