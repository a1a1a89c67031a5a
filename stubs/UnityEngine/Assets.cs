// Stands in for the Unity engine's asset types (Sprite, Texture, Material, Font, Shader, Mesh): art is not
// shipped, so these are blank placeholders that hold their values.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Placeholders holding only what they are given; no pixel, shader or GPU data.
    /// </summary>
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; } = new Texture2D();
        public Rect rect => new Rect(0, 0, texture.width, texture.height);
    }

    public class Font : Object { }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        /// <summary>
        /// Any name gives a new Shader in this stub, unlike Unity, where a name with no shader
        /// gives null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out var id)) Ids[name] = id = Ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> _properties = new Dictionary<int, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            _properties = new Dictionary<int, object>(source._properties);
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }

        public void SetFloat(int id, float value) => _properties[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int id) => _properties.TryGetValue(id, out var v) ? (float)v : 0f;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetColor(int id, Color value) => _properties[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int id) => _properties.TryGetValue(id, out var v) ? (Color)v : Color.white;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetTexture(int id, Texture value) => _properties[id] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public Texture GetTexture(int id) => _properties.TryGetValue(id, out var v) ? (Texture)v : null;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
    }

    public class Mesh : Object
    {
        /// <summary>
        /// The getter hands out the stored array itself, unlike Unity, which returns a copy, so
        /// writing into it changes the mesh.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int vertexCount => vertices.Length;
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var min = vertices[0];
            var max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>
        /// These do nothing in this stub, unlike Unity, which computes them from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
    }
}
