// Stand-in for the Unity engine's assets and Resources: text assets read from src/Resources (copied
// to the build output), pictures whose size is read from their bytes, and blank placeholders for
// the art and prefabs that are not shipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<string, (Type[] components, Action<GameObject> configure)> prefabs = new Dictionary<string, (Type[], Action<GameObject>)>();
        private static readonly string[] textExtensions = { ".json", ".txt", ".bytes" };
        private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

        public static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        /// <summary>
        /// Names the components a prefab that is not shipped carries; a path ending in '/' names
        /// every prefab under it. Otherwise a prefab carries the component its file name names.
        /// </summary>
        public static void RegisterPrefab(string path, params Type[] components)
        {
            RegisterPrefab(path, components, null);
        }

        /// <summary>As above; configure then sets what the prefab file would hold.</summary>
        public static void RegisterPrefab(string path, Type[] components, Action<GameObject> configure)
        {
            prefabs[path] = (components, configure);
            loaded.Remove(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            if (!loaded.TryGetValue(path, out Object asset) || Object.IsNull(asset) || !Fits(asset, type))
            {
                // A path with no file gives a blank here (a placeholder GameObject, a 2×2 texture
                // or a new instance of the type), unlike Unity, which returns null; only a
                // TextAsset or an abstract type still gives null.
                asset = LoadFile(path, type) ?? Blank(path, type);
                if (asset == null)
                {
                    return null;
                }
                loaded[path] = asset;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return asset;
        }

        private static bool Fits(Object asset, Type type)
        {
            return type.IsInstanceOfType(asset) || asset is GameObject go && typeof(Component).IsAssignableFrom(type) && go.GetComponent(type) != null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
            {
                return new T[0];
            }
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'), typeof(T)))
                .OfType<T>().ToArray();
        }

        /// <summary>Every live object of the type, active or not, prefabs included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Only GameObjects and their components are found, unlike Unity, which also returns
            // loaded assets such as textures, materials and text assets.
            return GameObject.all.Where(go => !go.destroyed)
                .SelectMany(go => new Object[] { go }.Concat(go.components))
                .OfType<T>().ToArray();
        }

        private static Object LoadFile(string path, Type type)
        {
            string basePath = Path.Combine(Root, path);
            string name = Path.GetFileName(path);
            foreach (string ext in imageExtensions)
            {
                if (File.Exists(basePath + ext) && (type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(Sprite)))
                {
                    var tex = new Texture2D(2, 2) { name = name };
                    tex.LoadImage(File.ReadAllBytes(basePath + ext));
                    return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
                }
            }
            foreach (string ext in textExtensions)
            {
                if (File.Exists(basePath + ext) && (type == typeof(Object) || type == typeof(TextAsset)))
                {
                    return new TextAsset(File.ReadAllBytes(basePath + ext)) { name = name };
                }
            }
            return null;
        }

        private static Object Blank(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                return null;
            }
            if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                return new Texture2D(2, 2) { name = name };
            }
            if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(Object) && type != typeof(GameObject))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            var go = new GameObject(name, true) { placeholder = true, isAsset = true };
            foreach (Type t in PrefabComponents(path, type))
            {
                if (!go.components.Any(c => t.IsInstanceOfType(c)))
                {
                    Lifecycle.AddComponent(go, t, true);
                }
            }
            string key = PrefabKey(path);
            if (key != null)
            {
                prefabs[key].configure?.Invoke(go);
            }
            return go;
        }

        private static string PrefabKey(string path)
        {
            return prefabs.Keys.Where(k => k == path || k.EndsWith("/") && path.StartsWith(k)).OrderByDescending(k => k.Length).FirstOrDefault();
        }

        private static IEnumerable<Type> PrefabComponents(string path, Type requested)
        {
            string key = PrefabKey(path);
            if (key != null)
            {
                foreach (Type t in prefabs[key].components)
                {
                    yield return t;
                }
            }
            else
            {
                string name = Path.GetFileName(path);
                Type named = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => a.GetTypes())
                    .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
                if (named != null)
                {
                    yield return named;
                }
            }
            if (typeof(Component).IsAssignableFrom(requested) && !requested.IsAbstract)
            {
                yield return requested;
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        internal int w = 2;
        internal int h = 2;

        public virtual int width
        {
            get { return w; }
            set { w = value; }
        }

        public virtual int height
        {
            get { return h; }
            set { h = value; }
        }
    }

    public class Texture2D : Texture
    {
        private byte[] encoded;

        private Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
            this.format = format;
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        /// <summary>Takes the picture's size from its PNG or JPEG header.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || !TryReadSize(data, out int width, out int height))
            {
                w = 8;
                h = 8;
                return false;
            }
            encoded = data;
            w = width;
            h = height;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            // Gives back the bytes LoadImage kept, so a JPEG stays JPEG and a texture never loaded
            // gives null, unlike Unity, which encodes the texture's pixels as PNG.
            return encoded;
        }

        public void Apply()
        {
        }

        internal static bool TryReadSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF)
                {
                    i++;
                    continue;
                }
                byte marker = d[i + 1];
                int length = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = d[i + 5] << 8 | d[i + 6];
                    width = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            w = width;
            h = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        private Sprite()
        {
            texture = new Texture2D(2, 2);
            rect = new Rect(0, 0, 2, 2);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }

        public Bounds bounds
        {
            // The centre is always zero whatever the pivot, unlike Unity, where the pivot shifts
            // the bounds.
            get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); }
        }
    }

    public class Material : Object
    {
        public Material()
        {
        }

        public Material(Material source)
        {
            // Only the offset and colour are copied, unlike Unity, which copies the shader and
            // every property.
            mainTextureOffset = source.mainTextureOffset;
            color = source.color;
        }

        public Vector2 mainTextureOffset { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class AudioClip : Object
    {
        public float length
        {
            // Always 0, unlike Unity, which gives the clip's length in seconds.
            get { return 0f; }
        }
    }

    public class Font : Object
    {
    }
}
