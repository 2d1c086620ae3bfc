// Stand-in for Unity's cameras, physics, rendering assets, Resources, audio and the Android bridge
// (UnityEngine, UnityEngine.U2D). Nothing is drawn: materials and textures keep what is put in
// them, art is a blank placeholder named after what was asked, and a ray is cast for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c) return c;
                return null;
            }
        }

        // A perspective projection: the vertical field of view and the screen's aspect ratio.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = 1f * Screen.width / Screen.height;
            var local = new Vector3((2 * pos.x / Screen.width - 1) * tan * aspect, (2 * pos.y / Screen.height - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        // The parameter t of the first hit o + d * t of a local-space ray, or null.
        internal abstract float? Hit(Vector3 origin, Vector3 dir);
    }

    public sealed class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// The test runs in the transform's local space, so a non-uniform scale makes the sphere an
        /// ellipsoid; Unity scales a sphere collider's radius by the largest scale component.
        /// </summary>
        internal override float? Hit(Vector3 o, Vector3 d)
        {
            Vector3 oc = o - center;
            float a = Vector3.Dot(d, d), b = Vector3.Dot(oc, d), c = Vector3.Dot(oc, oc) - radius * radius, disc = b * b - a * c;
            if (disc < 0) return null;
            float t = (-b - (float)Math.Sqrt(disc)) / a;
            // An origin inside the sphere counts its exit point as a hit, while Unity's Raycast
            // doesn't detect a collider that the ray starts inside.
            if (t < 0) t = (-b + (float)Math.Sqrt(disc)) / a;
            return t < 0 ? (float?)null : t;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override float? Hit(Vector3 o, Vector3 d)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x - center.x, o.y - center.y, o.z - center.z }, ds = { d.x, d.y, d.z }, hs = { size.x / 2, size.y / 2, size.z / 2 };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f) { if (Math.Abs(os[i]) > hs[i]) return null; continue; }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0) return null;
            // As for spheres, an origin inside the box gives its exit point as a hit, unlike
            // Unity.
            return near >= 0 ? near : far;
        }
    }

    public static class Physics
    {
        // The nearest of every live sphere and box collider, each in its transform's space.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float best = float.PositiveInfinity;
            foreach (GameObject go in EngineLoop.objects.Where(g => g.activeInHierarchy))
                foreach (Collider c in go.components.OfType<Collider>())
                {
                    Matrix4x4 toLocal = c.transform.worldToLocalMatrix;
                    Vector3 o = toLocal.MultiplyPoint(ray.origin), d = toLocal.MultiplyPoint(ray.origin + ray.direction) - o;
                    float? t = c.Hit(o, d);
                    if (t == null) continue;
                    // The local ray maps world unit steps to d, so t is the world distance.
                    if (t.Value < best) { best = t.Value; hit = new RaycastHit { collider = c, distance = t.Value }; }
                }
            return hit.collider != null;
        }
    }
}

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        public void SetColor(string prop, Color value) { props[prop] = value; }
        public void SetTexture(string prop, Texture value) { props[prop] = value; }
        public void SetFloat(string prop, float value) { props[prop] = value; }
        public Color GetColor(string prop) { return props.TryGetValue(prop, out object v) ? (Color)v : default(Color); }
        public Texture GetTexture(string prop) { return props.TryGetValue(prop, out object v) ? (Texture)v : null; }
        public float GetFloat(string prop) { return props.TryGetValue(prop, out object v) ? (float)v : 0f; }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        private Material[] instances;
        // As in Unity, the first read gives this renderer its own copies of its materials.
        public Material[] materials
        {
            get { return instances ?? (instances = sharedMaterials.Select(m => new Material(m)).ToArray()); }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Material material;
        public Vector2 size { get { return sprite == null ? Vector2.zero : new Vector2(sprite.rect.width, sprite.rect.height) / sprite.pixelsPerUnit; } }
    }

    public sealed class Sprite : Object
    {
        /// <summary>
        /// Every sprite made here is 100 by 60 pixels at 100 pixels per unit, whatever art was
        /// asked for.
        /// </summary>
        public Rect rect = new Rect(0, 0, 100, 60);
        public float pixelsPerUnit = 100;
    }

    public class Texture : Object
    {
        public int width, height;
        private Color[] pixels;
        internal Color[] Pixels { get { return pixels ?? (pixels = new Color[width * height]); } }
        public Texture() : this(1, 1) { }
        internal Texture(int width, int height) { this.width = width; this.height = height; }
        internal void Set(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }
        internal Color Get(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height ? Pixels[y * width + x] : default(Color); }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }
        public void SetPixel(int x, int y, Color color) { Set(x, y, color); }
        public Color GetPixel(int x, int y) { return Get(x, y); }
        /// <summary>
        /// Does nothing, since GetPixel reads the stored pixels; in Unity, Apply uploads pixel
        /// changes to the GPU.
        /// </summary>
        public void Apply() { }
        // Copies a block of the active render texture to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    Set(destX + x, destY + y, from == null ? default(Color) : from.Get((int)source.x + x, (int)source.y + y));
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    public static class Graphics
    {
        // Copies the source's pixels in, stretched to the destination's size.
        public static void Blit(Texture source, RenderTexture dest)
        {
            // Samples the nearest source pixel with no filtering and leaves RenderTexture.active
            // unchanged, whereas Unity's Blit makes the destination the active render target.
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.Set(x, y, source.Get(x * source.width / dest.width, y * source.height / dest.height));
        }
    }

    public sealed class Font : Object { }

    public sealed class AudioClip : Object { }

    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // Only logs the call; no sound is played.
            Debug.Log("AudioSource.PlayOneShot(" + (clip == null ? "null" : clip.name) + ", " + volumeScale + ")");
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        // Text comes from the output's Resources/ folder, GameObjects from the prefab stand-ins, and
        // every other asset is a blank placeholder named after the last part of its path.
        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out Object asset)) return asset;
            if (type == typeof(TextAsset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
                if (!File.Exists(file)) return null;
                asset = new TextAsset { text = File.ReadAllText(file) };
            }
            else if (type == typeof(GameObject))
            {
                if (!Prefabs.builders.TryGetValue(path, out Func<GameObject> build)) return null;
                EngineLoop.buildingAsset = true;
                try { asset = build(); }
                finally { EngineLoop.buildingAsset = false; }
            }
            else asset = (Object)Activator.CreateInstance(type);
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            return cache[key] = asset;
        }

        public static void UnloadUnusedAssets() { }
    }

    public class AndroidJavaClass
    {
        private readonly Type type;

        // The class of that full name in the running program plays the Java class.
        public AndroidJavaClass(string className)
        {
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
        }

        public void CallStatic(string methodName, params object[] args) { CallStatic<object>(methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
        }
    }
}

namespace UnityEngine.U2D
{
    public sealed class SpriteAtlas : Object
    {
        // As Unity's, each call gives a new sprite named "name(Clone)".
        public Sprite GetSprite(string name) { return new Sprite { name = name + "(Clone)" }; }
    }
}
