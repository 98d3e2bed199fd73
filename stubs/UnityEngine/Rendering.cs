// Stand-in for Unity (not the engine): what the scripts set on renderers, meshes, materials,
// texts, particles and gizmos. Nothing is drawn; the values are kept so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    // An image is its size: no pixels.
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Texture mainTexture;

        public Material(string name)
        {
            this.name = name;
        }

        public void SetColor(string propertyName, Color color)
        {
            colors[propertyName] = color;
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>
        /// Reading material hands back the shared one, unlike Unity, which makes this renderer its
        /// own copy on first read.
        /// </summary>
        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        // The box around the vertices.
        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0)
                {
                    return new Bounds();
                }
                Vector3 lo = vertices[0], hi = vertices[0];
                foreach (Vector3 v in vertices)
                {
                    lo = new Vector3(System.Math.Min(lo.x, v.x), System.Math.Min(lo.y, v.y), System.Math.Min(lo.z, v.z));
                    hi = new Vector3(System.Math.Max(hi.x, v.x), System.Math.Max(hi.y, v.y), System.Math.Max(hi.z, v.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public float characterSize = 1f;
    }

    // Particles are not drawn: emitting and playing leave nothing to see.
    public class ParticleSystem : Component
    {
        public void Emit(int count)
        {
        }

        public void Play()
        {
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public static class GL
    {
        public static void InvalidateState()
        {
        }
    }

    // The editor's gizmos: the last wire box drawn is kept, since nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Bounds lastWireCube { get; private set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
            lastWireCube = new Bounds(center, size);
        }
    }
}
