using UnityEngine;

/// <summary>
/// An item of a recycled scroll list: the list moves it and fills it with the content at ContentIndex.
/// </summary>
public interface IScrollableListElement
{
    RectTransform CachedRectTransform { get; }
    int ContentIndex { get; set; }
    void Apply(object content);
}
