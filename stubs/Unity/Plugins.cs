// Stand-in for the project's Unity plug-ins: OBJLoader (runtime OBJ/MTL import), TextureScale (bilinear resize) and SFB.StandaloneFileBrowser (panels asked on the console).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class OBJLoader
{
    public static string shaderName = "Standard";

    sealed class Part
    {
        public string name;
        public readonly List<Vector3> vertices = new List<Vector3>(), normals = new List<Vector3>();
        public readonly List<Vector2> uv = new List<Vector2>();
        public readonly Dictionary<(int, int, int), int> index = new Dictionary<(int, int, int), int>();
        public readonly List<(Material material, List<int> triangles)> groups = new List<(Material, List<int>)>();
        public bool missingNormals;
    }

    static string[] Lines(byte[] data) =>
        new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd().Split('\n');

    static string[] Tokens(string line)
    {
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        return line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
    }

    static float F(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

    static string Rest(string[] t) => string.Join(" ", t, 1, t.Length - 1);

    // OBJ index: 1-based, or negative counting back from the end of the list so far.
    static int Index(string s, int count)
    {
        int i = int.Parse(s, CultureInfo.InvariantCulture);
        int r = i > 0 ? i - 1 : count + i;
        if (i == 0 || r < 0 || r >= count) throw new FormatException("OBJ index out of range: " + s);
        return r;
    }

    static Dictionary<string, Material> LoadMtl(byte[] mtl, Dictionary<string, byte[]> textures)
    {
        var materials = new Dictionary<string, Material>();
        if (mtl == null) return materials;
        Material current = null;
        foreach (string line in Lines(mtl))
        {
            string[] t = Tokens(line);
            if (t.Length < 2) continue;
            if (t[0] == "newmtl") materials[Rest(t)] = current = new Material(Shader.Find(shaderName)) { name = Rest(t) };
            else if (current == null) continue;
            else if (t[0] == "Kd") current.color = new Color(F(t[1]), F(t[2]), F(t[3]));
            else if (t[0] == "map_Kd")
            {
                string file = Path.GetFileName(t[t.Length - 1].Replace('\\', '/'));
                if (textures != null && textures.TryGetValue(file, out byte[] bytes))
                {
                    var tex = new Texture2D(2, 2) { name = file };
                    tex.LoadImage(bytes);
                    current.mainTexture = tex;
                }
            }
        }
        return materials;
    }

    // Builds a GameObject with a child per OBJ object (o/g); each child's mesh holds its faces grouped
    // by material (usemtl), in the order of its renderer's materials. As Unity's importers do, x is
    // mirrored (OBJ is right-handed) and the winding reversed. Bad input gives null.
    public static GameObject LoadOBJFile(byte[] obj, byte[] mtl, Dictionary<string, byte[]> textures, string name)
    {
        var parts = new List<Part>();
        try
        {
            if (obj == null) return null;
            Dictionary<string, Material> materials = LoadMtl(mtl, textures);
            var v = new List<Vector3>(); var vt = new List<Vector2>(); var vn = new List<Vector3>();
            Material fallback = null, material = null;
            Part part = null;
            foreach (string line in Lines(obj))
            {
                string[] t = Tokens(line);
                if (t.Length == 0) continue;
                switch (t[0])
                {
                    case "v": v.Add(new Vector3(-F(t[1]), F(t[2]), F(t[3]))); break;
                    case "vt": vt.Add(new Vector2(F(t[1]), t.Length > 2 ? F(t[2]) : 0f)); break;
                    case "vn": vn.Add(new Vector3(-F(t[1]), F(t[2]), F(t[3]))); break;
                    case "o":
                    case "g":
                        part = new Part { name = t.Length > 1 ? Rest(t) : "default" };
                        parts.Add(part);
                        break;
                    case "usemtl":
                        material = t.Length > 1 && materials.TryGetValue(Rest(t), out Material m) ? m : null;
                        break;
                    case "f":
                        if (t.Length < 4) throw new FormatException("face with fewer than 3 vertices");
                        if (part == null) { part = new Part { name = "default" }; parts.Add(part); }
                        Material use = material ?? (fallback ??= new Material(Shader.Find(shaderName)) { name = "default" });
                        int g = part.groups.FindIndex(x => x.material == use);
                        if (g < 0) { part.groups.Add((use, new List<int>())); g = part.groups.Count - 1; }
                        var corners = new int[t.Length - 1];
                        for (int i = 1; i < t.Length; i++)
                        {
                            string[] s = t[i].Split('/');
                            int vi = Index(s[0], v.Count);
                            int ti = s.Length > 1 && s[1] != "" ? Index(s[1], vt.Count) : -1;
                            int ni = s.Length > 2 && s[2] != "" ? Index(s[2], vn.Count) : -1;
                            if (!part.index.TryGetValue((vi, ti, ni), out int k))
                            {
                                part.index[(vi, ti, ni)] = k = part.vertices.Count;
                                part.vertices.Add(v[vi]);
                                part.uv.Add(ti >= 0 ? vt[ti] : Vector2.zero);
                                part.normals.Add(ni >= 0 ? vn[ni] : Vector3.zero);
                                if (ni < 0) part.missingNormals = true;
                            }
                            corners[i - 1] = k;
                        }
                        List<int> tris = part.groups[g].triangles;
                        for (int i = 1; i + 1 < corners.Length; i++) { tris.Add(corners[0]); tris.Add(corners[i + 1]); tris.Add(corners[i]); }
                        break;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("OBJLoader: " + e.Message);
            return null;
        }
        parts.RemoveAll(p => p.groups.Count == 0);
        if (parts.Count == 0) return null;

        var root = new GameObject(name);
        foreach (Part p in parts)
        {
            var child = new GameObject(p.name);
            child.transform.SetParent(root.transform, false);
            var mesh = new Mesh { name = p.name, vertices = p.vertices.ToArray(), uv = p.uv.ToArray(), normals = p.normals.ToArray() };
            var triangles = new List<int>();
            var mats = new Material[p.groups.Count];
            for (int i = 0; i < mats.Length; i++) { mats[i] = p.groups[i].material; triangles.AddRange(p.groups[i].triangles); }
            mesh.triangles = triangles.ToArray();
            if (p.missingNormals) mesh.RecalculateNormals();
            child.AddComponent<MeshFilter>().sharedMesh = mesh;
            child.AddComponent<MeshRenderer>().sharedMaterials = mats;
        }
        return root;
    }
}

public static class TextureScale
{
    // Resizes the texture in place; each new pixel blends the four source pixels around its centre.
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        int w = tex.width, h = tex.height;
        Color[] src = tex.GetPixels();
        var dst = new Color[newWidth * newHeight];
        if (w > 0 && h > 0)
            for (int y = 0; y < newHeight; y++)
            {
                float sy = Mathf.Clamp((y + 0.5f) * h / newHeight - 0.5f, 0f, h - 1);
                int y0 = (int)sy, y1 = Math.Min(y0 + 1, h - 1);
                float fy = sy - y0;
                for (int x = 0; x < newWidth; x++)
                {
                    float sx = Mathf.Clamp((x + 0.5f) * w / newWidth - 0.5f, 0f, w - 1);
                    int x0 = (int)sx, x1 = Math.Min(x0 + 1, w - 1);
                    float fx = sx - x0;
                    dst[y * newWidth + x] = Mix(Mix(src[y0 * w + x0], src[y0 * w + x1], fx), Mix(src[y1 * w + x0], src[y1 * w + x1], fx), fy);
                }
            }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(dst);
        tex.Apply();
    }

    static Color Mix(Color a, Color b, float t) =>
        new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
}

namespace SFB
{
    // The panels ask on the console: the title is printed and the next typed line is the path (empty: cancelled).
    public static class StandaloneFileBrowser
    {
        static string Ask(string panel, string title)
        {
            StandIn.Player.Print(panel + ": " + title);
            return StandIn.Player.ReadLine()?.Trim() ?? string.Empty;
        }

        /// <summary>
        /// The directory, extension and multiselect arguments are ignored here, so at most one path
        /// comes back. The plug-in's native dialog uses them.
        /// </summary>
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string path = Ask("Open file", title);
            return path.Length == 0 ? new string[0] : new[] { path };
        }

        /// <summary>
        /// The directory, default name and extension are ignored here. The plug-in's native save
        /// dialog uses them.
        /// </summary>
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) => Ask("Save file", title);
    }
}
