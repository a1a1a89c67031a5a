/*
 * Chest content item that adds a description text to the icon item. Init sets the base icon and
 * width first, then the text. OnDespawn clears the base sprite first, then the text, so a reused
 * instance starts blank.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
public class UIChestContentPreviewPrfb : UIChestContentPrfb
{
    public string Description { get { return _description.text; } private set { } }

    [SerializeField] private Text _description;

    protected override void OnDespawn()
    {
        base.OnDespawn();
        _description.text = string.Empty;
    }

    public void Init(Sprite icon, string description, float width)
    {
        base.Init(icon, width);
        _description.text = description;
    }
}
}
