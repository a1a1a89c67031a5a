// Stands in for the Unity engine's physics (colliders, Rigidbody, raycasts, layers), from the game's calls: each fixed step a
// Rigidbody moves by its velocity and forces; queries and trigger/collision messages test the colliders' world-space
// axis-aligned bounds. Nothing is pushed apart and nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent, as Unity attaches a collider to a body.</summary>
        internal Rigidbody Body => GetComponentInParent<Rigidbody>();

        /// <summary>The collider's box in its object's own space.</summary>
        internal virtual Bounds Local => new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>The world-space axis-aligned box around the local box's eight corners.</summary>
        internal Bounds World
        {
            get
            {
                var local = Local;
                Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
                for (var i = 0; i < 8; i++)
                {
                    var e = local.extents;
                    var corner = transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
                    min = Vector3.Min(min, corner);
                    max = Vector3.Max(max, corner);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds Local => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override Bounds Local => new Bounds(Vector3.zero, Vector3.one * (2f * radius));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis the capsule lies along: 0 x, 1 y, 2 z.</summary>
        public int direction { get; set; } = 1;

        internal override Bounds Local
        {
            get
            {
                float d = 2f * radius, length = Mathf.Max(height, d);
                return new Bounds(center, new Vector3(direction == 0 ? length : d, direction == 1 ? length : d, direction == 2 ? length : d));
            }
        }
    }

    /// <summary>Its box is the bounds of the mesh of the object's MeshFilter.</summary>
    public class MeshCollider : Collider
    {
        internal override Bounds Local => GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? base.Local;
    }

    /// <summary>
    /// Each fixed step the velocity gains the forces added since the last step (and gravity), loses drag as
    /// v *= 1 - drag * dt, and moves the transform; so do the torques the turn. A force or torque that is not finite is
    /// refused with an error. Constraints hold their axes; a kinematic body is not moved.
    /// </summary>
    public class Rigidbody : Component
    {
        private static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);
        private Vector3 _force, _torque, _spin;

        public Vector3 velocity { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        public RigidbodyInterpolation interpolation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!Finite(force)) { Debug.LogError("AddForce: force is not finite"); return; }
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force = force * (1f / mass);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) _force += force;
            else velocity += force;
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            var torque = new Vector3(x, y, z);
            if (!Finite(torque)) { Debug.LogError("AddTorque: torque is not finite"); return; }
            if (mode == ForceMode.Force || mode == ForceMode.Impulse)
                torque = new Vector3(x / inertiaTensor.x, y / inertiaTensor.y, z / inertiaTensor.z);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) _torque += torque;
            else _spin += torque;
        }

        private static bool Finite(Vector3 v) => float.IsFinite(v.x) && float.IsFinite(v.y) && float.IsFinite(v.z);

        internal void Step(float dt)
        {
            var force = _force + (useGravity ? Gravity : Vector3.zero);
            var torque = _torque;
            _force = _torque = Vector3.zero;
            if (isKinematic) return;
            velocity = Hold((velocity + force * dt) * Mathf.Max(0f, 1f - drag * dt), RigidbodyConstraints.FreezePositionX);
            _spin = Hold((_spin + torque * dt) * Mathf.Max(0f, 1f - angularDrag * dt), RigidbodyConstraints.FreezeRotationX);
            transform.position += velocity * dt;
            if (_spin != Vector3.zero)
                transform.rotation = Quaternion.AngleAxis(_spin.magnitude * dt * Mathf.Rad2Deg, _spin.normalized) * transform.rotation;
        }

        /// <summary>Zeroes the axes that the constraints freeze, from the X flag of the kind (position or rotation).</summary>
        private Vector3 Hold(Vector3 v, RigidbodyConstraints x) => new Vector3(
            (constraints & x) != 0 ? 0f : v.x,
            (constraints & (RigidbodyConstraints)((int)x << 1)) != 0 ? 0f : v.y,
            (constraints & (RigidbodyConstraints)((int)x << 2)) != 0 ? 0f : v.z);
    }

    /// <summary>What OnCollisionEnter receives: the other collider.</summary>
    public class Collision
    {
        private readonly Collider _collider;
        public Collision(Collider collider) { _collider = collider; }
        public GameObject gameObject => _collider?.gameObject;
        public Transform transform => _collider?.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get; set; }
    }

    /// <summary>
    /// The queries test the enabled colliders' world bounds (Collider.World) on active objects: a ray finds a box where
    /// it enters it (not one it starts inside), a sphere cast the box grown by its radius. Triggers are found unless
    /// the query says Ignore. Step, run by Engine.Frame each fixed step, moves the bodies and sends the trigger and
    /// collision messages to both objects of a pair whose bounds start, go on, or stop overlapping, when either has a
    /// Rigidbody. Nothing is pushed apart.
    /// </summary>
    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2); // every layer but Ignore Raycast
        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(results, Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction));

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(results, Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction));

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = ~0,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(results, Colliders(layerMask, queryTriggerInteraction).Where(c => (Nearest(c.World, position) - position).magnitude <= radius));

        private static List<Collider> Colliders(int layerMask = ~0, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal) =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider>())
                .Where(c => c.enabled && !(c.isTrigger && query == QueryTriggerInteraction.Ignore)).ToList();

        private static IEnumerable<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            var dir = direction.normalized;
            foreach (var c in Colliders(layerMask, query))
            {
                var box = c.World;
                var grown = new Bounds(box.center, box.size + Vector3.one * (2f * radius));
                if (!Enters(origin, dir, grown, out var distance) || distance > maxDistance) continue;
                var point = origin + dir * distance;
                yield return new RaycastHit { point = radius > 0f ? Nearest(box, point) : point, distance = distance, collider = c, rigidbody = c.Body };
            }
        }

        /// <summary>Where a ray from outside the box enters it (slab test).</summary>
        private static bool Enters(Vector3 o, Vector3 d, Bounds box, out float distance)
        {
            float near = 0f, far = float.PositiveInfinity;
            var min = box.center - box.extents;
            var max = box.center + box.extents;
            distance = 0f;
            if (min.x <= o.x && o.x <= max.x && min.y <= o.y && o.y <= max.y && min.z <= o.z && o.z <= max.z) return false;
            return Slab(o.x, d.x, min.x, max.x, ref near, ref far) && Slab(o.y, d.y, min.y, max.y, ref near, ref far)
                && Slab(o.z, d.z, min.z, max.z, ref near, ref far) && (distance = near) >= 0f;
        }

        private static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (d == 0f) return min <= o && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            near = Mathf.Max(near, Mathf.Min(t1, t2));
            far = Mathf.Min(far, Mathf.Max(t1, t2));
            return near <= far;
        }

        private static Vector3 Nearest(Bounds box, Vector3 p) =>
            Vector3.Max(box.center - box.extents, Vector3.Min(box.center + box.extents, p));

        private static int Fill<T>(T[] results, IEnumerable<T> found)
        {
            var count = 0;
            foreach (var item in found)
            {
                if (count == results.Length) break;
                results[count++] = item;
            }
            return count;
        }

        /// <summary>One fixed step: the bodies move, then the touching pairs get their messages.</summary>
        internal static void Step(float dt)
        {
            foreach (var body in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>())) body.Step(dt);
            var colliders = Colliders();
            var boxes = colliders.Select(c => c.World).ToList();
            var bodies = colliders.Select(c => c.Body).ToList();
            var touching = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Count; i++)
                for (var j = i + 1; j < colliders.Count; j++)
                    if ((bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j] && Overlap(boxes[i], boxes[j]))
                        touching.Add((colliders[i], colliders[j]));
            foreach (var pair in touching) Send(pair, _touching.Contains(pair) ? "Stay" : "Enter");
            // A collider that was disabled, deactivated or destroyed gets no Exit, as in Unity.
            foreach (var pair in _touching.Where(p => !touching.Contains(p) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)).ToList())
                Send(pair, "Exit");
            _touching = touching;
        }

        /// <summary>A box of no size (a sphere of radius 0) touches nothing.</summary>
        private static bool Overlap(Bounds a, Bounds b)
        {
            if (a.size == Vector3.zero || b.size == Vector3.zero) return false;
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z;
        }

        private static void Send((Collider, Collider) pair, string phase)
        {
            var trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
            Tell(pair.Item1, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? (object)pair.Item2 : new Collision(pair.Item2));
            Tell(pair.Item2, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? (object)pair.Item1 : new Collision(pair.Item1));
        }

        /// <summary>To the collider's object and its body's, while active; disabled behaviours get it too, as in Unity.</summary>
        private static void Tell(Collider collider, string message, object other)
        {
            if (collider.Destroyed || !collider.gameObject.activeInHierarchy) return;
            var body = collider.Body;
            foreach (var go in new[] { collider.gameObject, body != null ? body.gameObject : null }.Distinct())
                if (go != null)
                    foreach (var behaviour in go.GetComponents<MonoBehaviour>()) Engine.Call(behaviour, message, new[] { other });
        }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> Names = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5
        };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>Names a project layer (8 to 31), as the project's tag and layer settings do.</summary>
        public static void DefineLayer(int layer, string name) => Names[name] = layer;

        /// <summary>The layer's index, or -1 for a name no layer has.</summary>
        public static int NameToLayer(string layerName) => layerName != null && Names.TryGetValue(layerName, out var layer) ? layer : -1;
    }
}
