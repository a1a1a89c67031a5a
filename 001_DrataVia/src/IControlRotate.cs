using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A touch area that steers: its pointer and drag events and its size.
/// </summary>
public interface IControlRotate
{
    event EventHandler PointerDown;
    event EventHandler PointerUp;
    event EventHandler<EventArgsGeneric<PointerEventData>> PointerBeginDragg;
    event EventHandler<EventArgsGeneric<PointerEventData>> PointerEndDragg;
    event EventHandler<EventArgsGeneric<PointerEventData>> PointerDragg;
    Rect Rect { get; }
}
