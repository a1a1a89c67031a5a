// Stands in for the Unity engine (UnityEngine.Transform, RectTransform): a real hierarchy with local and world
// position, rotation and scale. Written from the game's calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> Children = new List<Transform>();
        internal Transform ParentRef;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => ParentRef;
            set => SetParent(value);
        }

        public Transform root => ParentRef == null ? this : ParentRef.root;
        public int childCount => Children.Count;

        public Vector3 position
        {
            get => ParentRef == null ? localPosition : ParentRef.TransformPoint(localPosition);
            set => localPosition = ParentRef == null ? value : ParentRef.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => ParentRef == null ? localRotation : ParentRef.rotation * localRotation;
            set => localRotation = ParentRef == null ? value : Quaternion.Inverse(ParentRef.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => ParentRef == null ? localScale : Mul(ParentRef.lossyScale, localScale);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        private static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        private static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Mul(lossyScale, point);
        public Vector3 InverseTransformPoint(Vector3 point) => Div(Quaternion.Inverse(rotation) * (point - position), lossyScale);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == ParentRef) return;
            var before = Engine.ActiveBehaviours(gameObject).ToList();
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            ParentRef?.Children.Remove(this);
            ParentRef = newParent;
            ParentRef?.Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = ParentRef == null ? scale : Div(scale, ParentRef.lossyScale);
            }
            Engine.ActivationChanged(gameObject, before);
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        public Transform GetChild(int index) => Children[index];
        /// <summary>
        /// A root object always gives 0 here; Unity gives its place among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => ParentRef?.Children.IndexOf(this) ?? 0;

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, whereas Unity reorders it among the scene's
            // roots.
            if (ParentRef == null) return;
            ParentRef.Children.Remove(this);
            ParentRef.Children.Insert(Mathf.Clamp(index, 0, ParentRef.Children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.Children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var delta = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * delta;
            else rotation = delta * rotation;
        }

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        /// <summary>
        /// worldUp is ignored here; Unity uses it as the up direction for the turn.
        /// </summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction);
        }

        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// This is a plain stored value here; in Unity offsetMax is worked out from the anchors,
        /// size and position, and setting it changes them.
        /// </summary>
        public Vector2 offsetMax { get; set; }

        /// <summary>
        /// The size here is always sizeDelta, whatever the anchors; in Unity, stretched anchors add
        /// part of the parent's size to it.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
