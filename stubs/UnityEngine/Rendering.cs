// Stands in for the Unity engine's rendering (renderers, Camera, Light, ParticleSystem, Gizmos, IMGUI, SpriteAtlas): these hold their values and do nothing; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Which renderer made each instance: a copy made by Instantiate shares the original's instance until it makes its own.
        private static readonly ConditionalWeakTable<Material, Renderer> Owners = new ConditionalWeakTable<Material, Renderer>();

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        /// <summary>This renderer's own copy of its material, made on first use, so changing it leaves the shared one alone.</summary>
        public Material material
        {
            get
            {
                var shared = sharedMaterial;
                if (shared != null && Owners.TryGetValue(shared, out var owner) && ReferenceEquals(owner, this)) return shared;
                var instance = shared != null ? new Material(shared) : new Material((Shader)null);
                instance.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
                Owners.AddOrUpdate(instance, this);
                return sharedMaterial = instance;
            }
            set
            {
                sharedMaterial = value;
                if (value != null) Owners.AddOrUpdate(value, this);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> _blendShapeWeights = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) => _blendShapeWeights[index] = value;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class MeshFilter : Component
    {
        private static readonly ConditionalWeakTable<Mesh, MeshFilter> Owners = new ConditionalWeakTable<Mesh, MeshFilter>();

        public Mesh sharedMesh { get; set; }

        /// <summary>This filter's own copy of its mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                var shared = sharedMesh;
                if (shared != null && Owners.TryGetValue(shared, out var owner) && ReferenceEquals(owner, this)) return shared;
                var instance = shared != null ? Object.Instantiate(shared) : new Mesh();
                instance.name = (shared != null ? shared.name : "") + " Instance";
                Owners.AddOrUpdate(instance, this);
                return sharedMesh = instance;
            }
            set
            {
                sharedMesh = value;
                if (value != null) Owners.AddOrUpdate(value, this);
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    /// <summary>
    /// A pinhole camera: it draws nothing, but maps between world and screen (Screen.width by Screen.height pixels, or
    /// its targetTexture's) from its transform, fieldOfView (vertical, degrees) or orthographicSize.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged MainCamera in the scene.</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }

        private float Width => targetTexture != null ? targetTexture.width : Screen.width;
        private float Height => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>Pixels per world unit at distance 1 (perspective) or at any distance (orthographic).</summary>
        private float Scale => orthographic ? Height / 2f / orthographicSize : Height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        /// <summary>Screen pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var scale = orthographic ? Scale : Scale / local.z;
            return new Vector3(Width / 2f + local.x * scale, Height / 2f + local.y * scale, local.z);
        }

        /// <summary>The world point at the screen pixel (x, y), position.z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var scale = orthographic ? Scale : Scale / position.z;
            var local = new Vector3((position.x - Width / 2f) / scale, (position.y - Height / 2f) / scale, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>The ray from the near plane through the screen pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightShadows shadows { get; set; }
    }

    public class ParticleSystem : Component
    {
        public void Stop() { }
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // IMGUI (OnGUI): nothing is drawn; the skin holds its styles.
    public class GUIStyle { }

    public class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin { name = "Default" };
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void Label(string text) { }
        public static void Label(string text, GUIStyle style) { }
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard: it holds what was copied into it.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}

namespace UnityEngine.U2D
{
    /// <summary>Art is not shipped: an atlas gives a blank sprite of the name asked for.</summary>
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name) => new Sprite { name = name };
    }

    public static class SpriteAtlasManager
    {
        /// <summary>Raised when a sprite needs an atlas that is not loaded; nothing here needs one, so it is never raised.</summary>
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
    }
}

namespace UnityEngine.Rendering
{
    // The game only imports this namespace (Bootstrapper); it holds this one type so that the import resolves.
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
