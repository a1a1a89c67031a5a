/*
 * Reusable chest content item showing one icon at a set width. Awake caches the RectTransform that
 * Init resizes. OnDespawn clears the sprite so a reused instance does not show the old icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
public class UIChestContentPrfb : BaseObj
{
    public Vector2 SizeDelta { get { return _rt.sizeDelta; } private set { } }
    public Sprite Icon { get { return _icon.sprite; } private set { } }

    [SerializeField] protected Image _icon;
    protected RectTransform _rt;

    private void Awake()
    {
        // Init relies on this cached RectTransform, so Awake must have run before Init is called.
        _rt = GetComponent<RectTransform>();
    }

    protected override void OnDespawn()
    {
        _icon.sprite = null;
    }

    public virtual void Init(Sprite icon, float width)
    {
        _icon.sprite = icon;
        // Only the width changes; the height is kept. For example, width 120 on an item sized
        // 200x80 gives 120x80.
        _rt.sizeDelta = new Vector2(width, _rt.sizeDelta.y);
    }
}
}
