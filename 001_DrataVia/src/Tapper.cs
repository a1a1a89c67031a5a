/*
 * A Button that also raises its own click, down and up events with itself as the argument, and
 * tracks whether it is held. Pointer input is ignored while it is not interactable. The other
 * helpers switch its GameObject on or off, set its scale, and set anchored position and size
 * through a lazily cached RectTransform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Obsolete]
public class Tapper : Button
{
    /// <summary>
    /// The events start with empty handlers, so raising them never meets a null event.
    /// </summary>
    public event TapperHandler OnClick = (a) => { };
    public event TapperHandler OnDown = (a) => { };
    public event TapperHandler OnUp = (a) => { };
    public bool IsDown { get; private set; }

    public override void OnPointerClick(PointerEventData e)
    {
        if (!interactable) return;
        base.OnPointerClick(e);
        OnClick(this);
    }

    public override void OnPointerDown(PointerEventData e)
    {
        if (!interactable) return;
        base.OnPointerDown(e);
        IsDown = true;
        OnDown(this);
    }

    public override void OnPointerUp(PointerEventData e)
    {
        if (!interactable) return;
        base.OnPointerUp(e);
        // An up with no recorded down raises nothing. This happens, for example, when the press
        // came while the button was not interactable.
        if (!IsDown) return;
        IsDown = false;
        OnUp(this);
    }

    public void SetEnabled(bool val)
    {
        gameObject.SetActive(val);
    }

    public void Enable()
    {
        SetEnabled(true);
    }

    public void Disable()
    {
        SetEnabled(false);
    }

    public void SetScale(float scale = 1f)
    {
        transform.localScale = new Vector3(scale, scale, scale);
    }

    public void SetScaleX(float scale = 1f)
    {
        transform.localScale = new Vector3(scale, transform.localScale.y, transform.localScale.z);
    }

    public void SetScaleY(float scale = 1f)
    {
        transform.localScale = new Vector3(transform.localScale.x, scale, transform.localScale.z);
    }

    public void SetScaleZ(float scale = 1f)
    {
        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, scale);
    }

    RectTransform rect;

    public RectTransform Rect
    {
        get {
            if (rect == null)
            {
                // If the transform is not a RectTransform, the cast yields null, and the lookup is
                // repeated on every access.
                rect = transform as RectTransform;
            }
            return rect;
        }
    }

    public void SetRect(float tl = 0f, float tr = 0f, float bl = 0f, float br = 0f)
    {
        // tl and tr become the anchored position x and y, and bl and br become the size delta
        // width and height.
        Rect.anchoredPosition = new Vector2(tl, tr);
        Rect.sizeDelta = new Vector2(bl, br);
    }

    public void SetSize(float w, float h)
    {
        Rect.sizeDelta = new Vector2(w, h);
    }
}
