using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The steering stick of the classic and hybrid schemes, whose inputs turn the ship on EventLogic.Steer: dragged
/// sideways from where the finger pressed it, it asks for a turn from -1 (hard to port) to 1 (hard to starboard) at
/// half its width; let go, the helm goes amidships.
/// </summary>
public class UIStick : BaseUIBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    private Vector2 pressed;

    public void OnPointerDown(PointerEventData data)
    {
        pressed = data.position;
    }

    public void OnDrag(PointerEventData data)
    {
        Steer((data.position.x - pressed.x) / (((RectTransform)transform).rect.width / 2));
    }

    public void OnPointerUp(PointerEventData data)
    {
        Steer(0);
    }

    private static void Steer(float turn)
    {
        DrataVia.App.EventsManager.Raise(EventLogic.Steer, new EventArgsGeneric<object[]>(new object[] { Mathf.Clamp(turn, -1f, 1f) }));
    }
}
