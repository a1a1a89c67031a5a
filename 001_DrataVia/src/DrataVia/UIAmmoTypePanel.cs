/*
 * Drives an ammo selector. One button shows the current cannonball type, and clicking it opens a
 * panel of three slots whose choice is reported through OnTypeChanged. Init must run before use,
 * and Deinit removes its subscriptions and stops animations. Opening fills the panel image and
 * then fades the slot icons in. Closing fades the icons and the panel's alpha out, and picking a
 * different slot also cross-fades the button's icon. Every animation is a coroutine guarded by
 * _lockedByAction and _panelShown, while SetBombs feeds in the bomb count and falls back to normal
 * ammo when it runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace DrataVia {
    public class UIAmmoTypePanel : MonoBehaviour {
        [SerializeField]
        private Image _activeSlotNormal;
        [SerializeField]
        private Image _activeSlotChains;
        [SerializeField]
        private Image _activeSlotBombs;
        [SerializeField]
        private Text _activeSlotText;
        [SerializeField]
        private Button _activeSlotButton;
        [SerializeField]
        private UIAmmoTypeSlot _bombSlot;
        [SerializeField]
        private UIAmmoTypeSlot _chainSlot;
        [SerializeField]
        private UIAmmoTypeSlot _normalSlot;
        [SerializeField]
        private float _panelShowSpeed;
        [SerializeField]
        private float _panelHideSpeed;
        [SerializeField]
        private float _iconsShowSpeed;
        [SerializeField]
        private float _iconsHideSpeed;
        [SerializeField]
        private float _panelAlpha = 0.5f;

        [SerializeField]
        private Image _panelImage;

        /// <summary>
        /// True from the start of any open or close sequence until its final callback. A click
        /// arriving while it is set stops all running coroutines and flips _panelShown, so the
        /// branch taken reverses the interrupted animation.
        /// </summary>
        private bool _lockedByAction;
        /// <summary>
        /// Becomes true only when the opening finishes and false when the closing finishes, so it
        /// is still false while the panel is opening.
        /// </summary>
        private bool _panelShown;

        /// <summary>
        /// Shared alpha of the slot icons. Closing fades from its current value, so an interrupted
        /// opening closes from wherever the icons were, while opening always restarts from 0.
        /// </summary>
        private float _iconsLerpAlpha = 1.0f;

        /// <summary>
        /// Whichever of the three button icons is on display; both the cross-fade and SetBombs swap
        /// it.
        /// </summary>
        private Image _activeSlotCurrentImage;
        private CannonballType _type;
        private UIAmmoTypeSlot _chosenSlot;
        /// <summary>
        /// Last count passed to SetBombs, read when the panel opens to decide whether the bomb slot
        /// is selectable.
        /// </summary>
        private int _bombsCount;

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event Action<CannonballType> OnTypeChanged = (a) => { };

        public void Init() {
            _activeSlotButton.onClick.AddListener(AmmoButtonClicked);

            _bombSlot.Init();
            _bombSlot.OnSlotClicked += OnSlotClicked;
            _bombSlot.SetParamsPreShow(false, true, 10);

            _chainSlot.Init();
            _chainSlot.OnSlotClicked += OnSlotClicked;
            _chainSlot.SetParamsPreShow(false, true, -1);

            _normalSlot.Init();
            _normalSlot.OnSlotClicked += OnSlotClicked;
            _normalSlot.SetParamsPreShow(true, true, -1);

            // The panel starts unfilled; ShowPanelRoutine wipes it in through fillAmount.
            _panelImage.fillAmount = 0;

            _activeSlotChains.gameObject.SetActive(false);
            _activeSlotBombs.gameObject.SetActive(false);

            _type = CannonballType.Normal;
            _activeSlotNormal.gameObject.SetActive(true);
            _activeSlotCurrentImage = _activeSlotNormal;
            _chosenSlot = _normalSlot;

            // Only the alpha is forced to 1, in case an earlier fade left the normal icon
            // transparent.
            _activeSlotCurrentImage.color = new Color(_activeSlotCurrentImage.color.r, _activeSlotCurrentImage.color.g, _activeSlotCurrentImage.color.b, 1.0f);
            _activeSlotText.gameObject.SetActive(false);
        }

        public void Deinit() {
            _activeSlotButton.onClick.RemoveListener(AmmoButtonClicked);

            // Stops any fade part-way; the flags and icon alpha are reset below so a later opening
            // starts from a closed, unlocked state.
            StopAllCoroutines();

            _iconsLerpAlpha = 1.0f;
            _lockedByAction = false;
            _panelShown = false;

            _bombSlot.Deinit();
            _bombSlot.OnSlotClicked -= OnSlotClicked;

            _chainSlot.Deinit();
            _chainSlot.OnSlotClicked -= OnSlotClicked;

            _normalSlot.Deinit();
            _normalSlot.OnSlotClicked -= OnSlotClicked;
        }

        private void AmmoButtonClicked() {
            // For example, mid-opening _panelShown is still false, becomes true here, and the
            // close branch below runs instead.
            if (_lockedByAction) {
                StopAllCoroutines();
                _panelShown = !_panelShown;
            }
            _lockedByAction = true;
            if (_panelShown) {
                StartCoroutine(HideSlotsRoutine(() => {
                }));
                StartCoroutine(HidePanelRoutine(() => {
                    _lockedByAction = false;
                    _panelShown = false;
                }));
            } else {
                // Slot states are refreshed before each opening, and SetParamsPreShow also zeroes
                // their alphas so ShowSlotsRoutine can fade them in. The bomb slot is greyed out
                // when _bombsCount is 0 or less.
                _normalSlot.SetParamsPreShow(_normalSlot.Chosen, true, -1);
                _chainSlot.SetParamsPreShow(_chainSlot.Chosen, true, -1);
                _bombSlot.SetParamsPreShow(_bombSlot.Chosen, _bombsCount > 0, _bombsCount);

                StartCoroutine(ShowAll());
            }
        }

        private void OnSlotClicked(UIAmmoTypeSlot slot) {
            if (_lockedByAction) {
                StopAllCoroutines();
                _panelShown = !_panelShown;
            }
            if (!slot.Available)
                return;
            _lockedByAction = true;

            // Picking the current type only closes the panel. A new type moves the outline, raises
            // OnTypeChanged and cross-fades the button icon.
            if (_type != slot.Type) {
                _chosenSlot.SetChosen(false);
                slot.SetChosen(true);
                _chosenSlot = slot;


                _type = slot.Type;
                OnTypeChanged(slot.Type);
                Image showImage;
                bool showText;

                switch (slot.Type) {
                    case CannonballType.Chain:
                        showImage = _activeSlotChains;
                        showText = false;
                        break;
                    case CannonballType.Bomb:
                        showImage = _activeSlotBombs;
                        // Only bombs carry a count on the button, taken from the slot's Count.
                        showText = true;
                        _activeSlotText.text = slot.Count.ToString();
                        break;
                    case CannonballType.Normal:
                    default:
                        showImage = _activeSlotNormal;
                        showText = false;
                        break;
                }

                StartCoroutine(HideSlotsRoutine(() => {
                }));
                // The old icon fades out while the new one fades in at the same time. Because
                // hideText is the inverse of showText, exactly one of the two routines drives the
                // count text: switching from bombs to chains fades it out, and switching to bombs
                // leaves it to ShowNewAmmoRoutine.
                StartCoroutine(HideOldAmmoRoutine(_activeSlotCurrentImage, !showText));
                // Reassigned after the hide routine has captured the old image and before the new
                // one starts.
                _activeSlotCurrentImage = showImage; 
                StartCoroutine(ShowNewAmmoRoutine(showImage, showText));
            } else {
                StartCoroutine(HideSlotsRoutine(() => {
                }));
            }

            // Both branches close the panel, and its callback unlocks input once the panel's fade
            // ends.
            StartCoroutine(HidePanelRoutine(() => {
                _lockedByAction = false;
                _panelShown = false;
            }));
        }

        private IEnumerator ShowAll() {
            StartCoroutine(ShowPanelRoutine(() => {
            }));
            // The slots start fading in 0.2 s after the panel starts filling, without waiting for
            // the panel routine to finish.
            yield return new WaitForSeconds(0.2f);
            StartCoroutine(ShowSlotsRoutine(() => {
                // Only the end of the slot fade marks the panel as open and unlocks it.
                _lockedByAction = false;
                _panelShown = true;
            }));
        }

        private IEnumerator HideSlotsRoutine(Action callback = null) {
            // Buttons are disabled first so slots can't be clicked while fading out.
            _bombSlot.SetInteractible(false);
            _chainSlot.SetInteractible(false);
            _normalSlot.SetInteractible(false);

            while (_iconsLerpAlpha > 0.001f) {
                // Lerping toward 0 by speed times frame time removes a fixed share each frame. At
                // a speed of 5 and 60 fps about 8% goes per frame, so reaching 0.001 takes roughly
                // 80 frames. If that product is 1 or more, Lerp clamps it and 0 is reached in one
                // frame; a speed of 0 never gets there.
                _iconsLerpAlpha = Mathf.Lerp(_iconsLerpAlpha, 0, _iconsHideSpeed * Time.deltaTime);
                _bombSlot.SetActiveImagesAlpha(_iconsLerpAlpha);
                _chainSlot.SetActiveImagesAlpha(_iconsLerpAlpha);
                _normalSlot.SetActiveImagesAlpha(_iconsLerpAlpha);
                yield return null;
            }
            _iconsLerpAlpha = 0;
            _bombSlot.SetActiveImagesAlpha(_iconsLerpAlpha);
            _chainSlot.SetActiveImagesAlpha(_iconsLerpAlpha);
            _normalSlot.SetActiveImagesAlpha(_iconsLerpAlpha);

            if (callback != null) callback();
        }

        private IEnumerator HidePanelRoutine(Action callback = null) {
            // Starts from the configured maximum rather than the image's current alpha. Closing
            // fades only alpha, and fillAmount stays where the opening left it.
            var alpha = _panelAlpha;
            while (alpha > 0.001f) {
                alpha = Mathf.Lerp(alpha, 0, _panelHideSpeed * Time.deltaTime);
                _panelImage.color = new Color(_panelImage.color.r, _panelImage.color.g, _panelImage.color.b, alpha);
                yield return null;
            }
            _panelImage.color = new Color(_panelImage.color.r, _panelImage.color.g, _panelImage.color.b, 0);
            if (callback != null) callback();
        }


        private IEnumerator ShowNewAmmoRoutine(Image toShow, bool showText, Action callback = null) {
            var alpha = 0.0f;
            // Activated before fading in, because HideOldAmmoRoutine and SetBombs deactivate
            // unused icons.
            toShow.gameObject.SetActive(true);
            if (showText)
                _activeSlotText.gameObject.SetActive(true);

            while (alpha < 0.999f) {
                // With a small t, SmoothStep moves only about 3t² of the remaining gap. At a speed
                // of 6 and 60 fps t is 0.1, giving 2.8% per frame, so these fades run slower than
                // the Lerp ones at equal speeds.
                alpha = Mathf.SmoothStep(alpha, 1, _iconsShowSpeed * Time.deltaTime);
                toShow.color = new Color(toShow.color.r, toShow.color.g, toShow.color.b, alpha);
                if (showText)
                    _activeSlotText.color = new Color(_activeSlotText.color.r, _activeSlotText.color.g, _activeSlotText.color.b, alpha);
                yield return null;
            }
            toShow.color = new Color(toShow.color.r, toShow.color.g, toShow.color.b, 1);
            if (showText)
                _activeSlotText.color = new Color(_activeSlotText.color.r, _activeSlotText.color.g, _activeSlotText.color.b, 1);

            if (callback != null) callback();
        }

        private IEnumerator HideOldAmmoRoutine(Image toHide, bool hideText, Action callback = null) {
            var alpha = 1f;
            while (alpha > 0.001f) {
                alpha = Mathf.SmoothStep(alpha, 0, _iconsHideSpeed * Time.deltaTime);
                toHide.color = new Color(toHide.color.r, toHide.color.g, toHide.color.b, alpha);
                if (hideText)
                    _activeSlotText.color = new Color(_activeSlotText.color.r, _activeSlotText.color.g, _activeSlotText.color.b, alpha);

                yield return null;
            }
            // Deactivated at the end so the button shows only the current icon.
            toHide.gameObject.SetActive(false);
            if (hideText)
                _activeSlotText.gameObject.SetActive(false);

            if (callback != null) callback();
        }

        private IEnumerator ShowPanelRoutine(Action callback = null) {
            var alpha = 0f;

            // Opening restores the panel image's alpha to _panelAlpha at once, undoing the close
            // fade, and animates fillAmount from 0. The loop ends above 0.999 without setting
            // fillAmount to exactly 1.
            _panelImage.color = new Color(_panelImage.color.r, _panelImage.color.g, _panelImage.color.b, _panelAlpha);
            while (alpha < 0.999f) {
                alpha = Mathf.SmoothStep(alpha, 1, _panelShowSpeed * Time.deltaTime);
                _panelImage.fillAmount = alpha;
                yield return null;
            }
            if (callback != null) callback();
        }

        private IEnumerator ShowSlotsRoutine(Action callback = null) {


            // Always restarts at 0, matching the zero alphas that SetParamsPreShow left on the
            // slots.
            _iconsLerpAlpha = 0;
            _bombSlot.SetInteractible(true);
            _chainSlot.SetInteractible(true);
            _normalSlot.SetInteractible(true);

            while (_iconsLerpAlpha < 0.999f) {
                _iconsLerpAlpha = Mathf.SmoothStep(_iconsLerpAlpha, 1, _iconsShowSpeed * Time.deltaTime);
                _bombSlot.SetActiveImagesAlpha(_iconsLerpAlpha);
                _chainSlot.SetActiveImagesAlpha(_iconsLerpAlpha);
                _normalSlot.SetActiveImagesAlpha(_iconsLerpAlpha);
                yield return null;
            }
            _iconsLerpAlpha = 1;
            _bombSlot.SetActiveImagesAlpha(_iconsLerpAlpha);
            _chainSlot.SetActiveImagesAlpha(_iconsLerpAlpha);
            _normalSlot.SetActiveImagesAlpha(_iconsLerpAlpha);

            if (callback != null) callback();
        }

        public void SetBombs(int bombsCount) {
            _bombsCount = bombsCount;
            // A positive count only refreshes the button's number, and only when bombs are the
            // active type.
            if (_bombsCount > 0) {
                if (_type == CannonballType.Bomb) {
                    _activeSlotText.text = _bombsCount.ToString();
                }
            } else {
                // At 0 or below, normal ammo is forced and OnTypeChanged is raised even if normal
                // was already active. The icon swap is immediate, with no fade.
                _type = CannonballType.Normal;
                OnTypeChanged(_type);

                _activeSlotCurrentImage.gameObject.SetActive(false);
                _activeSlotText.gameObject.SetActive(false);

                _activeSlotCurrentImage = _activeSlotNormal;
                _activeSlotCurrentImage.gameObject.SetActive(true);
                _activeSlotCurrentImage.color = new Color(_activeSlotCurrentImage.color.r, _activeSlotCurrentImage.color.g, _activeSlotCurrentImage.color.b, 1.0f);

                // While the panel is open, the bomb slot is unchosen and greyed out here. When
                // closed, its availability is instead set from _bombsCount at the next opening.
                if (_panelShown) {
                    _normalSlot.SetChosen(true);
                    _bombSlot.SetChosen(false);

                    _bombSlot.SetAvailable(false);
                }
            }
            // The slot's count label is updated only while the panel is fully open.
            if (_panelShown) {
                _bombSlot.SetCount(bombsCount);
            }
        }
    }
}
