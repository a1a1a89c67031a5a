/*
 * Recycles a fixed pool of views to show a longer horizontal list of content. Init stores the pool
 * and the left and right limits and must come before Reset; Reset binds the first items to the
 * views and hooks scrolling; OnDrag then moves a view that has left the viewport to the other end
 * and binds it to the next or previous content item. _elements is kept in display order, and
 * SizeFitter's width changes by one view width per move.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class FixedSizeListHorizontal : MonoBehaviour
{
    public List<IUICustomizationElementContent> LoadedContent { get; private set; }

    [SerializeField]
    private ScrollRect ScrollRectComponent;

    [SerializeField]
    private RectTransform Viewport;

    [SerializeField]
    private RectTransform ListContainer;

    [SerializeField]
    private LayoutElement SizeFitter;
    
    [SerializeField]
    private RectTransform LeftViewportBound;

    [SerializeField]
    private RectTransform RightViewportBound;

    private float _prevScrollPosition;
    private float _veryLeftX;
    private float _veryRightX;
    private List<GameObject> _elementsGO;
    /// <summary>
    /// The pool in current display order; index 0 is the leftmost view, and each view's
    /// ContentIndex records which content item it shows.
    /// </summary>
    private List<IScrollableListElement> _elements;
    private int _displayElementsMaxCount;
    private int _displayElementsActualCount;

    public void Init(List<IScrollableListElement> elements)
    {
        _elements = elements;
        _displayElementsMaxCount = elements.Count;

        _elementsGO = new List<GameObject>();

        _veryLeftX = LeftViewportBound.anchoredPosition.x;
        // Right limit is the viewport width plus the right bound marker's x offset.
        _veryRightX = Viewport.sizeDelta.x + RightViewportBound.anchoredPosition.x;
    }

    public void Reset(List<IUICustomizationElementContent> loadedContent)
    {
        LoadedContent = loadedContent;

        ScrollRectComponent.onValueChanged.RemoveListener(OnDrag);

        SizeFitter.preferredWidth = SizeFitter.minWidth = 0;
        ScrollRectComponent.normalizedPosition = new Vector2(0, 0); // unsubscribe from onvalue change before!
        _prevScrollPosition = ListContainer.anchoredPosition.y;

        // Only as many views as there are items are used; with a pool of 5 and 3 items, views 0 to
        // 2 are bound and views 3 and 4 are hidden below.
        _displayElementsActualCount = Mathf.Min(_displayElementsMaxCount, LoadedContent.Count);

        _elementsGO.Clear();

        for (int i = 0; i < _displayElementsActualCount; i++)
        {
            var go = _elements[i].CachedRectTransform.gameObject;
            go.SetActive(true);

            _elementsGO.Add(go);

            // apply data here
            var dataIdx = i;

            var component = _elements[i];
            var cachedRect = go.GetComponent<RectTransform>();

            component.ContentIndex = i;
            component.Apply(LoadedContent[dataIdx]);

            cachedRect.SetParent(ListContainer);
            // For example, view 0 goes to sibling slot 1, leaving slot 0 to the bound marker.
            cachedRect.SetSiblingIndex(i + 1); // accomodate Left viewport bound
            cachedRect.localScale = Vector3.one;
        }

        // deactivate left-over elements
        if (_displayElementsActualCount < _displayElementsMaxCount)
        {
            for (var i = _displayElementsActualCount; i < _displayElementsMaxCount; i++)
            {
                _elements[i].CachedRectTransform.gameObject.SetActive(false);
            }
        }

        // Reattached after the position reset, so scrolling recycles views again.
        ScrollRectComponent.onValueChanged.AddListener(OnDrag);
    }

    /// <summary>
    /// idx is a position in the pool's current display order, not a content index.
    /// </summary>
    public void ApplyOnIndex(int idx, object data)
    {
        _elements[idx].Apply(data);
    }

    private void OnDrag(Vector2 newValue)
    {
        if (_elements.Count == 0)
        {
            return;
        }

        // A falling container x means the content moved left, the forward direction.
        var forward = ListContainer.anchoredPosition.x - _prevScrollPosition < 0;
        _prevScrollPosition = ListContainer.anchoredPosition.x;

        if (forward)
        {
            if (_elements[0].CachedRectTransform.anchoredPosition.x + _elements[0].CachedRectTransform.sizeDelta.x
                - SizeFitter.minWidth + ListContainer.anchoredPosition.x + 10 < _veryLeftX) // magical 10, not pixel perfect?
            {
                var first = _elements[0];
                // With 5 views and 20 items, the front view is recycled as items 5, 6 and so on
                // until the last view shows item 19.
                if (_elements.GetLast().ContentIndex < LoadedContent.Count - 1)
                {
                    var dataIdx = _elements.GetLast().ContentIndex + 1;
                    first.ContentIndex = dataIdx;
                    first.Apply(LoadedContent[dataIdx]);

                    // The layout width grows by one view width each time a view goes from front to
                    // back.
                    SizeFitter.preferredWidth += first.CachedRectTransform.sizeDelta.x;
                    SizeFitter.minWidth = SizeFitter.preferredWidth;

                    first.CachedRectTransform.SetSiblingIndex(_elements.GetLast().CachedRectTransform.GetSiblingIndex());

                    _elements.RemoveAt(0);
                    _elements.Add(first);
                }
            }
        }
        else
        {
            if (_elements.GetLast().CachedRectTransform.anchoredPosition.x - SizeFitter.minWidth + ListContainer.anchoredPosition.x > _veryRightX)
            {
                var last = _elements.GetLast();
                // Stops once the first view already shows item 0.
                if (_elements[0].ContentIndex > 0)
                {
                    var dataIdx = _elements[0].ContentIndex - 1;
                    last.ContentIndex = dataIdx;
                    last.Apply(LoadedContent[dataIdx]);

                    last.CachedRectTransform.SetSiblingIndex(_elements[0].CachedRectTransform.GetSiblingIndex());

                    // Takes back the width added in the forward case, one view width per view
                    // moved to the front.
                    SizeFitter.preferredWidth -= last.CachedRectTransform.sizeDelta.x;
                    SizeFitter.minWidth = SizeFitter.preferredWidth;

                    _elements.RemoveAt(_elements.Count - 1);
                    _elements.Insert(0, last);
                }
            }
        }
    }
}

public static class IListEx
{
    /// <summary>
    /// Throws ArgumentOutOfRangeException on an empty list, as the index becomes -1.
    /// </summary>
    public static T GetLast<T>(this List<T> self)
    {
        return self[self.Count - 1];
    }
}
