/*
 * Lets the attached button answer the app-wide back event: while the button is active in the
 * hierarchy, it sets the event's flag and invokes its click handlers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    [RequireComponent(typeof(Button))]
    public class CancelButtonHandler : MonoBehaviour
    {
        Button _button;

        void Awake()
        {
            _button = GetComponent<Button>();
            App.BackEvent.Back += OnBack;
        }

        void OnBack(object sender, FlagEventArgs e)
        {
            // Inactive buttons ignore the event and leave the flag unchanged.
            if (_button.gameObject.activeInHierarchy == false)
                return;

            e.flag = true;
            _button.onClick.Invoke();
        }

        void OnDestroy()
        {
            // Skips unsubscribing when App.Instance is null.
            if (App.Instance == null)
                return;

            var backEvent = App.BackEvent;
            backEvent.Back -= OnBack;
        }
    }
}
