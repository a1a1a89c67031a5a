/*
 * One selectable slot in the ammo panel: a button that reports itself through OnSlotClicked, an
 * ammo icon, an outline marking the chosen slot and an optional count label. The panel calls
 * SetParamsPreShow before opening, which leaves every part transparent, then fades them with
 * SetActiveImagesAlpha; Init and Deinit attach and detach the click listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace DrataVia {
    public class UIAmmoTypeSlot : MonoBehaviour {
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Image _outlineImage;
        [SerializeField]
        private Image _ammoImage;
        [SerializeField]
        private Text _countText;
        /// <summary>
        /// Unavailable slots are tinted half grey and ignored by the panel's click handler.
        /// </summary>
        public bool Available { get; private set; }
        /// <summary>
        /// -1 means no count label, and SetActiveImagesAlpha fades the label only when Count is
        /// above -1.
        /// </summary>
        public int Count { get; private set; }
        public bool Chosen { get; private set; }

        /// <summary>
        /// The panel compares this with its current type to decide whether a click changes ammo.
        /// </summary>
        public CannonballType Type;

        public event Action<UIAmmoTypeSlot> OnSlotClicked = (a) => { };

        public void Init() {
            _button.onClick.AddListener(OnClicked);
        }

        public void Deinit() {
            _button.onClick.RemoveListener(OnClicked);
        }

        public void SetChosen(bool chosen) {
            Chosen = chosen;
            _outlineImage.gameObject.SetActive(chosen);
        }

        public void SetCount(int count) {
            // Without a label, Count is left unchanged too.
            if (_countText == null) return;
            _countText.text = count.ToString();
            Count = count;
        }

        public void SetAvailable(bool available) {
            Available = available;
            // Availability changes only the RGB tint and keeps the current alpha.
            var color = Available ? 1.0f : 0.5f;
            _ammoImage.color = new Color(color, color, color, _ammoImage.color.a);
        }

        public void SetParamsPreShow(bool chosen, bool available, int count = -1) {
            Available = available;
            Count = count;
            Chosen = chosen;
            if (_countText != null) {
                if (count < 0) {
                    _countText.gameObject.SetActive(false);
                } else {
                    _countText.gameObject.SetActive(true);
                    _countText.text = count.ToString();
                    // The label is shown but stays transparent until the fade-in.
                    _countText.color = new Color(_countText.color.r, _countText.color.g, _countText.color.b, 0);
                }
            }

            var color = Available ? 1.0f : 0.5f;
            _ammoImage.color = new Color(color, color, color, 0);
            if (chosen) {
                _outlineImage.gameObject.SetActive(true);
                // The outline gets the same tint as the icon, also at alpha 0.
                _outlineImage.color = new Color(color, color, color, 0);
            } else {
                _outlineImage.gameObject.SetActive(false);
            }
        }

        private void OnClicked() {
            OnSlotClicked(this);
        }

        public void SetInteractible(bool val) {
            _button.interactable = val;
        }

        public void SetActiveImagesAlpha(float a) {
            _ammoImage.color = new Color(_ammoImage.color.r, _ammoImage.color.g, _ammoImage.color.b, a);
            // Only the chosen slot's outline is faded; unchosen outlines stay inactive.
            if (Chosen) {
                _outlineImage.color = new Color(_outlineImage.color.r, _outlineImage.color.g, _outlineImage.color.b, a);
            }
            if (Count > -1 && _countText != null) {
                _countText.color = new Color(_countText.color.r, _countText.color.g, _countText.color.b, a);
            }
        }
    }
}
