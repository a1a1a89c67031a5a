using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ExitGames.UtilityScripts
{
    /// <summary>
    /// UI Script that needs to be put on the buttons which are inside a scroll list.
    /// That way, it is possible to 'cancel' a click when the finger/mouse is moving over the list, which
    /// normally doesn't happen for UI Buttons.
    /// </summary>
    public class ButtonInsideScrollList : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private ScrollRect scrollRect;
        void Start()
        {
            // Found once at Start; a button not under a ScrollRect does nothing extra on press.
            scrollRect = GetComponentInParent<ScrollRect>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (scrollRect != null)
            {
                // Stops any ongoing scroll and disables the ScrollRect while the pointer is held
                // down.
                scrollRect.StopMovement();
                scrollRect.enabled = false;

            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Scrolling is turned back on at release.
            if (scrollRect != null && !scrollRect.enabled)
            {
                scrollRect.enabled = true;
            }
        }
    }
}
