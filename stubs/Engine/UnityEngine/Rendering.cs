// Stand-in for the Unity engine's rendering types (UnityEngine): renderers, materials, meshes, textures, lights and cameras keep what the scripts set; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureScale = Vector2.one;
        internal Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name; color = source.color;
            mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale;
        }
    }

    public class MaterialPropertyBlock
    {
        /// <summary>
        /// Only colors are stored. Unity's property block also holds floats, vectors, matrices and
        /// textures, and this stub has no setters for those.
        /// </summary>
        internal readonly Dictionary<string, Color> values = new Dictionary<string, Color>();
        public bool isEmpty => values.Count == 0;
        public void Clear() => values.Clear();
        public void SetColor(string name, Color value) => values[name] = value;
        public Color GetColor(string name) => values.TryGetValue(name, out var c) ? c : default;
    }

    public class Renderer : Component
    {
        Material[] m_mats = new Material[0];
        [NonSerialized] HashSet<Material> m_own;                             // copies this renderer made
        [NonSerialized] Dictionary<int, Dictionary<string, Color>> m_blocks; // key -1: whole renderer
        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_mats.Length > 0 ? m_mats[0] : null;
            set { if (m_mats.Length == 0) m_mats = new Material[1]; m_mats[0] = value; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_mats.Clone();
            set => m_mats = value == null ? new Material[0] : (Material[])value.Clone();
        }
        // Reading material/materials gives this renderer its own copies, made once per slot.
        public Material material { get { Own(0); return sharedMaterial; } set => sharedMaterial = value; }
        public Material[] materials
        {
            get { for (int i = 0; i < m_mats.Length; i++) Own(i); return sharedMaterials; }
            set => sharedMaterials = value;
        }
        void Own(int i)
        {
            if (i >= m_mats.Length || m_mats[i] == null) return;
            if (m_own == null) m_own = new HashSet<Material>();
            if (m_own.Contains(m_mats[i])) return;
            var m = new Material(m_mats[i]) { name = m_mats[i].name + " (Instance)" };
            m_own.Add(m);
            m_mats[i] = m;
        }

        public void GetPropertyBlock(MaterialPropertyBlock block) => GetPropertyBlock(block, -1);
        public void GetPropertyBlock(MaterialPropertyBlock block, int materialIndex)
        {
            block.values.Clear();
            if (m_blocks != null && m_blocks.TryGetValue(materialIndex, out var v))
                foreach (var kv in v) block.values[kv.Key] = kv.Value;
        }
        public void SetPropertyBlock(MaterialPropertyBlock block) => SetPropertyBlock(block, -1);
        public void SetPropertyBlock(MaterialPropertyBlock block, int materialIndex)
        {
            if (m_blocks == null) m_blocks = new Dictionary<int, Dictionary<string, Color>>();
            if (block == null || block.isEmpty) m_blocks.Remove(materialIndex);
            else m_blocks[materialIndex] = new Dictionary<string, Color>(block.values);
        }

        // World bounds of the MeshFilter's mesh; a zero Bounds without a mesh.
        public Bounds bounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                Mesh m = f != null ? f.sharedMesh : null;
                if (m == null) return default;
                Bounds b = m.bounds, r = default;
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1);
                    Vector3 p = transform.TransformPoint(b.center + Vector3.Scale(b.extents, corner));
                    if (i == 0) r = new Bounds(p, Vector3.zero); else r.Encapsulate(p);
                }
                return r;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; } // no per-object copy here
    }

    public class Mesh : Object
    {
        Vector3[] m_verts = new Vector3[0];
        readonly List<int[]> m_subs = new List<int[]> { new int[0] };
        public Rendering.IndexFormat indexFormat;
        public Vector3[] normals = new Vector3[0];
        /// <summary>
        /// A plain field: assigning vertices or triangles leaves it as it was until
        /// RecalculateBounds runs, unlike Unity, where assigning triangles recalculates the bounds.
        /// </summary>
        public Bounds bounds;

        public Vector3[] vertices { get => (Vector3[])m_verts.Clone(); set => m_verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        public int vertexCount => m_verts.Length;
        public int subMeshCount
        {
            get => m_subs.Count;
            set
            {
                while (m_subs.Count < value) m_subs.Add(new int[0]);
                if (value >= 0 && value < m_subs.Count) m_subs.RemoveRange(value, m_subs.Count - value);
            }
        }
        // Getter: all submeshes' triangles; setter: one submesh.
        public int[] triangles
        {
            get { var l = new List<int>(); foreach (var s in m_subs) l.AddRange(s); return l.ToArray(); }
            set { m_subs.Clear(); m_subs.Add(value == null ? new int[0] : (int[])value.Clone()); }
        }
        public void SetTriangles(int[] triangles, int submesh) => m_subs[submesh] = (int[])triangles.Clone();
        public int[] GetTriangles(int submesh) => (int[])m_subs[submesh].Clone();

        public void RecalculateBounds()
        {
            bounds = default;
            for (int i = 0; i < m_verts.Length; i++)
                if (i == 0) bounds = new Bounds(m_verts[0], Vector3.zero); else bounds.Encapsulate(m_verts[i]);
        }
        // Area-weighted average of the faces around each vertex.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_verts.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 f = Vector3.Cross(m_verts[t[i + 1]] - m_verts[t[i]], m_verts[t[i + 2]] - m_verts[t[i]]);
                n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    // Pixels start clear (0,0,0,0).
    public class Texture2D : Texture
    {
        Color[] m_px;
        public Texture2D(int width, int height) { this.width = width; this.height = height; m_px = new Color[width * height]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_px[y * width + x] = c; }
        public Color GetPixel(int x, int y) => m_px.Length == 0 ? default : m_px[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        /// <summary>
        /// An empty body: nothing is uploaded or drawn. In Unity, Apply sends the pixels changed by
        /// SetPixel to the GPU so they are rendered.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public Texture cookie;
        public LightRenderMode renderMode;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Always the full screen height here. In Unity it is the height of the camera's viewport
        /// in pixels, which is smaller when the camera's rect does not cover the whole screen.
        /// </summary>
        public int pixelHeight => Screen.height;
    }
}
