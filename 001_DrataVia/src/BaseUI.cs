using System;
using UnityEngine;

/// <summary>
/// Base of the game's screens and pooled UI items: Show and Hide switch the object on and off and run
/// ShowImpl/HideImpl (OnShow/OnHide); Closed is raised when a shown screen is hidden.
/// </summary>
public class BaseUI : BaseObj
{
    public event EventHandler Closed;

    public bool Showed { get; private set; }

    public RectTransform Rect => transform as RectTransform;

    /// <summary>A screen, whose Awake binds its controls once, is made once.</summary>
    public override int PreSpawn => 1;

    public void Show()
    {
        Enable();
        if (Showed)
        {
            return;
        }
        Showed = true;
        ShowImpl();
    }

    public void Hide()
    {
        var wasShowed = Showed;
        Showed = false;
        if (wasShowed)
        {
            HideImpl();
        }
        Disable();
        if (wasShowed)
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    public void SetShow(bool show)
    {
        if (show)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    protected virtual void ShowImpl()
    {
        OnShow();
    }

    protected virtual void HideImpl()
    {
        OnHide();
    }

    protected virtual void OnShow() { }

    protected virtual void OnHide() { }
}
