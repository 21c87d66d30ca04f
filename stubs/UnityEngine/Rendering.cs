// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, textures, meshes, lights and render settings (state only, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mMaterials = new Material[0];
        bool mInstanced;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// True whenever the renderer is enabled on an active object here; Unity's isVisible means
        /// some camera currently sees it.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
        /// <summary>
        /// Always -1, meaning no lightmap, here; Unity reports the lightmap the renderer was baked
        /// into.
        /// </summary>
        public int lightmapIndex { get; } = -1;
        public Material[] sharedMaterials { get => (Material[])mMaterials.Clone(); set { mMaterials = value != null ? (Material[])value.Clone() : new Material[0]; mInstanced = false; } }
        // Reading material(s) gives this renderer its own copies, as the engine does.
        public Material[] materials
        {
            get
            {
                if (!mInstanced) { for (int i = 0; i < mMaterials.Length; i++) if (mMaterials[i] != null) mMaterials[i] = new Material(mMaterials[i]); mInstanced = true; }
                return (Material[])mMaterials.Clone();
            }
        }
        public Material material
        {
            get { if (mMaterials.Length == 0) return null; Material[] m = materials; return m[0]; }
            set { if (mMaterials.Length == 0) mMaterials = new Material[1]; mMaterials[0] = value; mInstanced = true; }
        }
        // World bounds of the mesh (MeshFilter's, or the skinned mesh's), or a point at the position.
        public virtual Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                Transform t = transform;
                if (mesh == null) return new Bounds(t != null ? t.position : Vector3.zero, Vector3.zero);
                return Mesh.Transformed(mesh.bounds, t);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Mesh sharedMesh { get; set; }
        public bool updateWhenOffscreen { set { } }
        public override Bounds bounds => sharedMesh == null ? base.bounds : Mesh.Transformed(sharedMesh.bounds, transform);
    }

    public class MeshFilter : Component
    {
        Mesh mMesh;
        bool mInstanced;
        /// <summary>
        /// The getter is internal here; Unity's sharedMesh can be read publicly.
        /// </summary>
        public Mesh sharedMesh { internal get => mMesh; set { mMesh = value; mInstanced = false; } }
        public Mesh mesh
        {
            get { if (!mInstanced && mMesh != null) { mMesh = mMesh.Copy(); mInstanced = true; } return mMesh; }
        }
    }

    public class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];
        public Vector3[] vertices { set => mVertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        /// <summary>
        /// Normals, UVs and triangles are dropped here, and vertices cannot be read back; Unity
        /// stores all of them.
        /// </summary>
        public Vector3[] normals { set { } }
        public Vector2[] uv { set { } }
        public Vector2[] uv2 { set { } }
        public int[] triangles { set { } }
        /// <summary>
        /// Changes only through RecalculateBounds here; in Unity, assigning triangles also
        /// recalculates it.
        /// </summary>
        public Bounds bounds { get; private set; }
        public void RecalculateBounds()
        {
            if (mVertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(mVertices[0], Vector3.zero);
            foreach (Vector3 v in mVertices) b.Encapsulate(v);
            bounds = b;
        }
        internal Mesh Copy() { Mesh m = (Mesh)MemberwiseClone(); m.name = name + " Instance"; return m; }
        // Local bounds carried to world space through a transform (its eight corners).
        internal static Bounds Transformed(Bounds local, Transform t)
        {
            if (t == null) return local;
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 c = local.center, e = local.extents;
            Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return b;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name gives a shader here, made on first request; Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!sShaders.TryGetValue(name, out Shader s)) sShaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> mProps = new Dictionary<string, object>();
        int mOwner;
        // The properties to write: a copy made by Instantiate gets its own on its first write.
        Dictionary<string, object> Props { get { if (mOwner != GetInstanceID()) { mProps = new Dictionary<string, object>(mProps); mOwner = GetInstanceID(); } return mProps; } }
        Shader mShader;
        internal Material(Material source) { name = source.name; mShader = source.mShader; mProps = new Dictionary<string, object>(source.mProps); }
        // From shader source text: the shader takes the name it declares.
        public Material(string contents)
        {
            // Only the first quoted text, or the whole text when there is none, becomes the
            // shader's name; nothing is compiled as Unity would.
            int a = contents.IndexOf('"'), b = a >= 0 ? contents.IndexOf('"', a + 1) : -1;
            shader = Shader.Find(b > a ? contents.Substring(a + 1, b - a - 1) : contents);
        }
        public void CopyPropertiesFromMaterial(Material m) { Props.Clear(); foreach (var kv in m.mProps) mProps[kv.Key] = kv.Value; }
        public Shader shader { get => mShader; set { mShader = value; if (value != null && string.IsNullOrEmpty(name)) name = value.name; } }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        T Get<T>(string key, T dflt) => mProps.TryGetValue(key, out object v) && v is T t ? t : dflt;
        void SetColor(string name, Color c) => Props[name] = c;
        Color GetColor(string name) => mProps.TryGetValue(name, out object v) ? (v is Color c ? c : v is Vector4 w ? new Color(w.x, w.y, w.z, w.w) : Color.white) : Color.white;
        public void SetVector(string name, Vector4 v) => Props[name] = v;
        public Vector4 GetVector(string name) => mProps.TryGetValue(name, out object v) ? (v is Vector4 w ? w : v is Color c ? (Vector4)c : Vector4.zero) : Vector4.zero;
        public void SetFloat(string name, float f) => Props[name] = f;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetTexture(string name, Texture t) => Props[name] = t;
        Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTextureOffset(string name, Vector2 v) => Props[name + "#offset"] = v;
        /// <summary>
        /// Always true and prepares nothing here; in Unity it sets up the pass for GL drawing.
        /// </summary>
        public bool SetPass(int pass) => true;
    }


    public class Texture : Object
    {
        public virtual int width { get; }
        public virtual int height { get; }
    }

    public class Texture2D : Texture
    {
        Color[] mPixels;
        int mW, mH;
        public Texture2D(int width, int height) { Resize(width, height); }
        public override int width => mW;
        public override int height => mH;
        void Resize(int width, int height) { mW = width; mH = height; mPixels = new Color[System.Math.Max(0, width * height)]; }
        // Coordinates wrap around, as with a repeating texture.
        int Index(int x, int y) => (y % mH + mH) % mH * mW + (x % mW + mW) % mW;
        public void SetPixel(int x, int y, Color c) { if (mW > 0 && mH > 0) mPixels[Index(x, y)] = c; }
        public void Apply() { }
    }


    public enum LightType { Point }

    public class Light : Behaviour
    {
        public LightType type { set { } }
        public Color color { set { } }
        public float intensity { set { } }
    }

    public class LightmapData
    {
        public Texture2D lightmapFar { get; }
        public Texture2D lightmapNear { get; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; } = new LightmapData[0];
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }

    public class Projector : Behaviour { }

    public class Flare : Object { }

    public class LensFlare : Behaviour
    {
        public Flare flare { get; set; }
    }

    // Unity's image effect (Standard Assets): only its switch matters here.
    public class MotionBlur : MonoBehaviour
    {
    }

    public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

    public static class QualitySettings
    {
        public static QualityLevel currentLevel { get; set; } = QualityLevel.Good;
        public static void IncreaseLevel() { if (currentLevel < QualityLevel.Fantastic) currentLevel++; }
        public static void DecreaseLevel() { if (currentLevel > QualityLevel.Fastest) currentLevel--; }
        public static int masterTextureLimit { get; set; }
    }

    // Immediate-mode drawing: accepted and dropped.
    public static class GL
    {
        public const int LINES = 1, QUADS = 7;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    // Editor gizmos: accepted and dropped.
    public static class Gizmos
    {
        public static Color color { set { } }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
