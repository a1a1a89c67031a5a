/*
 * Morale display. OnSpawn binds the popup tapper, hides the object and lays out one tick and label
 * per morale level. OnShow reads the current morale, subscribes to backend changes and redraws;
 * OnHide and OnDespawn unsubscribe. The label shows morale as a percent and the bar fills
 * morale/100.
 */
using System;
using System.Collections.Generic;
using Common.Models.Condition;
using UnityEngine;
using UnityEngine.UI;
using Warship.Models.Data.Awards;

namespace DrataVia
{
    [Obsolete("Morale is no more")]
    public class UIMainStats : BaseUI
    {
        [SerializeField] private GameObject ScalePrefab;
        [SerializeField] private GameObject TextPrefab;
        [SerializeField] private RectTransform OuterRect;

        public Text moralePercentage;

        public Image moraleBar;

        public Tapper MoralePopUp;

        private int _morale;

        protected override void OnSpawn()
        {
            App.UIManager.Bind(MoralePopUp, UIEnums.UIMainStats_MoralePopUp, App.UI.ShowMoralePopUp);
            gameObject.SetActive(false);

            InitMoraleLevels();
        }

        private void InitMoraleLevels()
        {
            List<StepAward> levels = App.Backend.Modes[0].Awards.Morale;

            // The width is split equally. Tick i sits at (i+1)*stepX, and its label is placed half
            // a step to the left, between ticks.
            float stepX = OuterRect.rect.width / levels.Count;
            // The label values are a running total that starts at -100, each level adding
            // ceil(Award*100). For example, awards 1.0 and 1.2 give "+0%" and then "+120%".
            float levelVal = -100;

            levels.For((level, i) =>
            {
                GameObject levelScale = Instantiate(ScalePrefab, OuterRect);
                RectTransform levelScaleRT = levelScale.GetComponent<RectTransform>();
                levelScaleRT.anchoredPosition = new Vector2((i + 1) * stepX, 0);

                Text levelText = Instantiate(TextPrefab, OuterRect).GetComponent<Text>();
                levelVal += Mathf.CeilToInt((float)level.Award * 100);
                levelText.text = string.Format("+{0}%", levelVal);
                levelText.rectTransform.anchoredPosition = new Vector2((i + 1) * stepX - (stepX / 2), -4);
            });
        }

        protected override void OnHide()
        {
            App.Backend.OnMoraleChanged -= OnPlayerMoraleUpdate;
        }

        protected override void OnShow()
        {
            _morale = App.Backend.PlayerMorale;
            // Subscribing here and removing in OnHide limits updates to while the panel is shown;
            // OnDespawn removes the handler too.
            App.Backend.OnMoraleChanged += OnPlayerMoraleUpdate;
            UpdateStatsInfo();
        }

        protected override void OnDespawn()
        {
            App.Backend.OnMoraleChanged -= OnPlayerMoraleUpdate;
        }

        private void OnPlayerMoraleUpdate(int newVal)
        {
            _morale = newVal;
            UpdateStatsInfo();
        }

        private void UpdateStatsInfo()
        {
            moralePercentage.text = $"{_morale}%";
            // For example, 75 gives a fill of 0.75; Image clamps fill amounts to the 0..1 range.
            moraleBar.fillAmount = _morale / 100f;
        }
    }
}
