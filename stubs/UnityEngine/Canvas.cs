// Stands in for the Unity engine (Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility): written from the game's calls; these hold their values and the utility is plain geometry on RectTransforms.
namespace UnityEngine
{
    /// <summary>The root of a UI hierarchy; nothing is drawn.</summary>
    public class Canvas : Behaviour { }

    /// <summary>Alpha and interaction for a UI subtree: a Selectable below an interactable-off group is not interactable.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    /// <summary>What a graphic hands over to be drawn: the cross-fade color and the material.</summary>
    public class CanvasRenderer : Component
    {
        private Color _color = Color.white;
        internal Material Material;

        public Color GetColor() => _color;
        public void SetColor(Color color) => _color = color;
        public void SetAlpha(float alpha) => _color = new Color(_color.r, _color.g, _color.b, alpha);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Where the ray through the screen point meets the rect's plane. Without a camera (an overlay canvas) a screen
        /// pixel is a world unit and the ray runs along +z.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            var ray = cam != null
                ? cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f))
                : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            var normal = rect.rotation * Vector3.back;
            var facing = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(facing) < 1e-6f) return false;
            var distance = Vector3.Dot(rect.position - ray.origin, normal) / facing;
            if (distance < 0f) return false;
            worldPoint = ray.origin + ray.direction * distance;
            return true;
        }

        /// <summary>The bounds of the transform's active RectTransforms (itself and below), in its own local space.</summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) => CalculateRelativeRectTransformBounds(trans, trans);

        /// <summary>The bounds of child's active RectTransforms (itself and below), in root's local space.</summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            var corners = new Vector3[4];
            foreach (var rect in rects)
            {
                rect.GetWorldCorners(corners);
                foreach (var corner in corners)
                {
                    var p = root.InverseTransformPoint(corner);
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
