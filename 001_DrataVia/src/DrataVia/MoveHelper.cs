/*
 * Binds the speed slider to the game: each user change is sent through the global Speed event as
 * the difference from the previous value, and one visual per whole speed step is shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class MoveHelper : MonoBehaviour
    {
        [SerializeField] private Slider _slider;
        [SerializeField] private Transform[] _speedVisual;
        
        private float _last;

        public void Activate()
        {
            _slider.interactable = true;
        }

        public void DeActivate()
        {
            _slider.interactable = false;
        }

        public void InitializeSpeed(float val)
        {
            _last = val;
            // The listener is detached while the value is set, so a programmatic change raises no
            // Speed delta.
            _slider.onValueChanged.RemoveAllListeners();
            _slider.value = val;
            _slider.onValueChanged.AddListener(OnValueChanged);
            UpdateVisual((int)_last);
        }

        private void OnEnable()
        {
            _slider.value = 0;
            _last = 0;
            _slider.onValueChanged.AddListener(OnValueChanged);
            UpdateVisual((int)_last);
        }

        private void OnDisable()
        {
            _slider.onValueChanged.RemoveAllListeners();
            _slider.value = 0;
            _last = 0;
        }

        private void OnValueChanged(float val)
        {
            if (_last != val)
            {
                // Example: _last 1 and val 3 raise +2, which BattleInputCommon adds to its running
                // speed.
                float current = val - _last;
                
                UpdateVisual((int)val);
                App.EventsManager.Raise(EventLogic.Speed, new EventArgsGeneric<object[]>(new object[] {current}));
            }

            _last = val;
        }

        private void UpdateVisual(int speedIndex)
        {
            for (int i = 0; i < _speedVisual.Length; i++)
            {
                // An index outside the array hides every visual.
                _speedVisual[i].gameObject.SetActive(i == speedIndex);
            }
        }

        public void UpdateVisualAndSet(int speedIndex)
        {
            // With _last at 0, the resulting slider change raises the whole speedIndex as a delta;
            // Unity's Slider raises nothing if the value does not change.
            _last = 0;
            UpdateVisual(speedIndex);
            _slider.value = speedIndex;
        }
    }
}
