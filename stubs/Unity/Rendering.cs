// Stand-in for Unity's rendering types: Camera, renderers, meshes, materials, textures, sprites, Animator, ScreenCapture (nothing is drawn).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Here the aspect is read-only and always follows the fixed screen size. In Unity it can
        /// be set.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));

        // Camera space: looks along +z; a viewport point (0..1) at depth z.
        Vector3 Local(float vx, float vy, float z)
        {
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector3((2f * vx - 1f) * t * aspect, (2f * vy - 1f) * t, z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToWorldPoint(Vector3 p) => transform.position + transform.rotation * Local(p.x, p.y, p.z);
        public Ray ViewportPointToRay(Vector3 p) => new Ray(transform.position, transform.rotation * Local(p.x, p.y, 1f));
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));

        internal override string Describe() => (enabled ? "enabled" : "disabled") + ", fov " + fieldOfView + (CompareTag("MainCamera") ? ", main" : "");
    }

    internal static class WorldBox
    {
        // The world-space box around a local box seen through the transform (its 8 corners).
        internal static Bounds Of(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            var b = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool receiveShadows = true;
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] private readonly List<Material> instances = new List<Material>();

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        // The renderer's own copy, made on first use (as Unity does).
        Material Own(int i)
        {
            Material m = sharedMaterials[i];
            if (m == null || instances.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            instances.Add(copy);
            return sharedMaterials[i] = copy;
        }
        public Material material
        {
            get => sharedMaterials.Length > 0 ? Own(0) : null;
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < sharedMaterials.Length; i++) Own(i); return (Material[])sharedMaterials.Clone(); }
            set => sharedMaterials = (Material[])value.Clone();
        }

        public Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : WorldBox.Of(transform, mesh.bounds);
            }
        }

        internal override string Describe() => (enabled ? "enabled" : "disabled") + ", bounds " + bounds.center + " size " + bounds.size;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;

        internal override string Describe() => (enabled ? "enabled" : "disabled") + ", size " + size + (sprite != null ? ", sprite " + sprite.name : "");
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] private Mesh own;

        // The filter's own copy, made on first use (as Unity does); a new mesh when there is none.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = own = new Mesh();
                else if (!ReferenceEquals(sharedMesh, own)) sharedMesh = own = new Mesh(sharedMesh);
                return sharedMesh;
            }
            set => sharedMesh = value;
        }
    }

    public class Mesh : Object
    {
        private int[] _triangles = new int[0];
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Bounds bounds;

        public Mesh() { }
        internal Mesh(Mesh m)
        {
            name = m.name + " Instance";
            vertices = (Vector3[])m.vertices.Clone();
            normals = (Vector3[])m.normals.Clone();
            uv = (Vector2[])m.uv.Clone();
            _triangles = (int[])m._triangles.Clone();
            bounds = m.bounds;
        }

        // Assigning triangles recalculates the bounds, as in Unity.
        public int[] triangles { get => _triangles; set { _triangles = value; RecalculateBounds(); } }

        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; _triangles = new int[0]; bounds = default; }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Each vertex's normal is the normalized sum of its triangles' face normals.
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 f = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

        // Tangents are not kept: nothing is shaded.
        public void RecalculateTangents() { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // Any name gives a shader here, one shared instance per name. Unity's Shader.Find
            // returns null for a shader it cannot find.
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        private readonly Dictionary<string, object> props = new Dictionary<string, object> { ["_Color"] = Color.white };

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => props.TryGetValue("_MainTex", out object t) ? (Texture)t : null; set => props["_MainTex"] = value; }
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out object c) ? (Color)c : new Color(0, 0, 0, 0);
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out object f) ? (float)f : 0f;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain argument is ignored here, and no mipmaps exist. In Unity it decides whether
        /// the texture gets a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { format = textureFormat; Resize(width, height); }

        // The contents are blank after a resize.
        public bool Resize(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            colors.CopyTo(pixels, 0);
        }
        /// <summary>
        /// Does nothing here. Unity's Apply uploads the pixels to the GPU, which this code never
        /// uses since nothing is drawn.
        /// </summary>
        public void Apply() { }

        // No renderer behind the screen: the read area is black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, height); y++)
                for (int x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, width); x++)
                    pixels[y * width + x] = Color.black;
        }

        // Takes the size from a PNG's IHDR; the pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted here, so JPEG gives false. Unity's LoadImage reads both
            // PNG and JPEG and decodes the pixels.
            if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            return Resize(BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20)));
        }

        public byte[] EncodeToPNG()
        {
            int ch = format == TextureFormat.RGB24 ? 3 : 4;
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * ch];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color c = pixels[y * width + x];
                        int o = 1 + x * ch;
                        row[o] = Byte(c.r); row[o + 1] = Byte(c.g); row[o + 2] = Byte(c.b);
                        if (ch == 4) row[o + 3] = Byte(c.a);
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
            BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
            ihdr[8] = 8; ihdr[9] = (byte)(ch == 4 ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte Byte(float v) => (byte)(Mathf.Clamp01(v) * 255f + 0.5f);

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(tail, ~crc);
            s.Write(head); s.Write(data); s.Write(tail);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot is dropped here. Unity keeps it on the sprite as its pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Animator : Behaviour
    {
        // Triggers set so far, last one last (no animation is played).
        [NonSerialized] internal readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
        internal override string Describe() => triggers.Count > 0 ? "trigger " + triggers[triggers.Count - 1] : null;
    }

    public static class StaticBatchingUtility
    {
        // Nothing is drawn, so there is nothing to batch.
        public static void Combine(GameObject staticBatchRoot) { }
    }

    public static class ScreenCapture
    {
        // No renderer: a black image of the screen's size, written under persistentDataPath.
        public static void CaptureScreenshot(string filename)
        {
            var shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            string path = Path.Combine(Application.persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, shot.EncodeToPNG());
        }
    }
}
