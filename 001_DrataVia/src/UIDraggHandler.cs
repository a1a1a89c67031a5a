/*
 * Turns EventSystem pointer and drag callbacks into C# events that other code can subscribe to,
 * and exposes the rect of its RectTransform. Pointer up and pointer down raise events with empty
 * arguments. Begin, end and drag wrap the PointerEventData in argument objects that are reused on
 * every call.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDraggHandler : MonoBehaviour,
    IBeginDragHandler, // Не получится навесить событие на слайдер
    IPointerUpHandler,
    IPointerDownHandler, 
    IDragHandler,
    IEndDragHandler,
    IControlRotate
{
    public event EventHandler PointerUp;
    public event EventHandler PointerDown;
    public event EventHandler<EventArgsGeneric<PointerEventData>> PointerBeginDragg;
    public event EventHandler<EventArgsGeneric<PointerEventData>> PointerEndDragg;
    public event EventHandler<EventArgsGeneric<PointerEventData>> PointerDragg;

    /// <summary>
    /// Each drag event's argument object is created once and re-initialized on every call, so a
    /// handler has to read the data during the call rather than keep the instance.
    /// </summary>
    private EventArgsGeneric<PointerEventData> _begin = new EventArgsGeneric<PointerEventData>(null);
    private EventArgsGeneric<PointerEventData> _end = new EventArgsGeneric<PointerEventData>(null);
    private EventArgsGeneric<PointerEventData> _dragg = new EventArgsGeneric<PointerEventData>(null);
    public void OnPointerUp(PointerEventData eventData)
    {
        PointerUp.SafeRaise(this, EventArgs.Empty);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        PointerDown.SafeRaise(this, EventArgs.Empty);
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        _begin.Initialize(eventData);
        PointerBeginDragg.SafeRaise(this, _begin);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        _end.Initialize(eventData);
        PointerEndDragg.SafeRaise(this, _end);
    }

    public void OnDrag(PointerEventData data)
    {
        _dragg.Initialize(data);
        PointerDragg.SafeRaise(this, _dragg);
    }

    /// <summary>
    /// The cast needs the GameObject to use a RectTransform; otherwise it throws
    /// InvalidCastException.
    /// </summary>
    public Rect Rect => ((RectTransform)transform).rect;
}
