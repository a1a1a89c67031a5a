/*
 * Scrolls a horizontal row of chest content previews to the left without end. SpawnItem adds
 * children under a HorizontalLayoutGroup, each optionally with a copy. StartAnim resets the row
 * and starts a coroutine that slides it every frame. Whenever the row has moved past the first
 * child's width plus spacing, Next jumps it back by that amount and moves that child to the end.
 * DespawnAll stops the coroutine, calls Despawn on every tracked item and blocks further rotation
 * until the next StartAnim.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
public class UIRouletteController : MonoBehaviour
{
    [SerializeField]
    private float _speed;
    [SerializeField]
    private bool _duplicate;

    private RectTransform _rt;
    private HorizontalLayoutGroup _hlg;
    /// <summary>
    /// Cached from the layout group in Awake and added to each item's width to get the distance of
    /// one rotation.
    /// </summary>
    private float _spacing;
    /// <summary>
    /// Width of the current first child, read in Next; it is 0 until Next has run once.
    /// </summary>
    private float _width;
    /// <summary>
    /// Displacement per second; Hide multiplies it by Time.deltaTime.
    /// </summary>
    private Vector2 _step;
    Coroutine _coroutine;
    List<UIChestContentPrfb> _items = new List<UIChestContentPrfb>();
    /// <summary>
    /// When set by DespawnAll, this makes Next return at once; StartAnim clears it.
    /// </summary>
    bool _despawned = false;

    void Awake()
    {
        _rt = GetComponent<RectTransform>();
        _hlg = GetComponent<HorizontalLayoutGroup>();
        _spacing = _hlg.spacing;

        _step = new Vector2(this._speed, 0);
    }

    public void DespawnAll()
    {
        if (_coroutine != null)
            StopCoroutine(_coroutine);
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].Despawn();
        }
        _despawned = true;
        _items.Clear();
    }

    public void SpawnItem(Sprite icon, string description, float width)
    {
        var itemProto = Boot.Spawn<UIChestContentPreviewPrfb>(this.transform);
        itemProto.Init(icon, description, width);
        itemProto.transform.SetParent(this.transform);
        itemProto.gameObject.SetActive(true);
        _items.Add(itemProto);
        if (_duplicate)
        {
            // With children A and A' already present, the new B is moved to index 3 / 2 = 1 and
            // its copy is moved to the end, which gives A B A' B', so the row repeats the spawned
            // items in order.
            itemProto.transform.SetSiblingIndex(this.transform.childCount / 2);

            var itemCopy = Boot.Spawn<UIChestContentPreviewPrfb>(this.transform);
            itemCopy.Init(itemProto.Icon, itemProto.Description, itemProto.SizeDelta.x);
            itemCopy.gameObject.SetActive(true);
            itemCopy.transform.SetSiblingIndex(this.transform.childCount);
            _items.Add(itemCopy);
        }
    }

    public void StartAnim()
    {
        this.gameObject.SetActive(true);
        _despawned = false;

        // Next shifts the row right by 110 plus the stored width and spacing and rotates one
        // child; on the first run _width is still 0, so x becomes 110 + spacing.
        _rt.anchoredPosition = Vector2.zero;
        Next(new Vector2(110, 0));
        _coroutine = StartCoroutine(Hide());
    }

    void Next(Vector2 val)
    {
        if (_despawned)
            return;
        // Subtracting the negated width and spacing adds them back, which cancels the distance of
        // the child that moves to the end; width 100, spacing 10 and val.x -111 give -1.
        _rt.anchoredPosition = val - new Vector2(-(_width + _spacing), 0);
        // Child 0 moves to the end of the row, so the next item becomes first.
        transform
            .GetChild(0)
            .GetComponent<Transform>()
            .SetSiblingIndex(transform.childCount);
        var item = transform.GetChild(0);
        var itemRt = item.GetComponent<RectTransform>();
        // The new first child's width becomes the threshold that Hide checks, so items of
        // different widths each scroll fully out before they rotate.
        _width = itemRt.sizeDelta.x;
    }

    IEnumerator Hide()
    {
        // One WaitForEndOfFrame instance is reused on every pass; the loop runs until DespawnAll
        // stops the coroutine.
        WaitForEndOfFrame frame = new WaitForEndOfFrame();
        while (true)
        {
            // While the row has moved less than one first-item width plus spacing to the left it
            // keeps sliding; past that point, Next resets it and this frame's step is still
            // included.
            if (_rt.anchoredPosition.x > -(_width + _spacing))
               _rt.anchoredPosition -= _step * Time.deltaTime;
            else
                Next(_rt.anchoredPosition - _step * Time.deltaTime);
            yield return frame;
        }
    }
}
}
