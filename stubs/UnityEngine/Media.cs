// Stand-in for the Unity engine: audio, particles, renderers, textures, sprites, WWW, Animator and 2D physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] internal float m_Length = 1f;
        public float length => m_Length;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, m_Length = lengthSamples / (float)Math.Max(1, frequency) };
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop, m_Mute, m_PlayOnAwake = true;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f;
        double endTime = -1, oneShotEnd = -1;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        /// <summary>
        /// isPlaying is worked out from realtime and clip length only; pitch does not stretch or
        /// shorten the play time here, unlike Unity, where pitch changes playback speed.
        /// </summary>
        public bool isPlaying => endTime >= 0 && (m_Loop || EngineHost.realtime < endTime) || EngineHost.realtime < oneShotEnd;
        public float time { get; set; }
        public void Play()
        {
            if (m_Clip == null) return;
            EngineHost.Sounds.Add(m_Clip.name);
            endTime = EngineHost.realtime + m_Clip.length;
        }
        /// <summary>
        /// The delay is ignored and the clip starts at once, whereas Unity waits the given number
        /// of samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void Stop() { endTime = -1; oneShotEnd = -1; }
        public void Pause() { endTime = -1; }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            EngineHost.Sounds.Add(clip.name);
            oneShotEnd = Math.Max(oneShotEnd, EngineHost.realtime + clip.length);
        }
        /// <summary>
        /// volumeScale is ignored here, unlike Unity, which scales the one-shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => PlayOneShot(clip);
        internal override void EngineEnabled() { if (m_PlayOnAwake && m_Clip != null && endTime < 0) Play(); }
    }

    public sealed class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public void Play() => Play(true);
        public void Play(bool withChildren) { playing = true; EngineHost.Particles.Add(gameObject != null ? gameObject.name : name); }
        public void Stop() => playing = false;
        public void Stop(bool withChildren) => playing = false;
        /// <summary>
        /// Clear does nothing here; Unity removes all live particles.
        /// </summary>
        public void Clear() { }
        public void Pause() => playing = false;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Find always returns a new Shader with the given name, unlike Unity, which returns null
        /// when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; foreach (var kv in source.props) props[kv.Key] = kv.Value; name = source.name; }
        public void SetFloat(string name, float value) => props[name] = value;
        public Color GetColor(string name) { object v; return props.TryGetValue(name, out v) && v is Color c ? c : Color.white; }
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) { object v; props.TryGetValue(name, out v); return v as Texture; }
        public bool HasProperty(string name) => props.ContainsKey(name);
    }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        [SerializeField] int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// LoadImage returns true for any non-null array without decoding it or changing width and
        /// height, unlike Unity, which parses PNG or JPG data and resizes the texture.
        /// </summary>
        public bool LoadImage(byte[] data) => data != null;
        public void Apply() { }
        public Color GetPixel(int x, int y) => Color.clear;
        public void SetPixel(int x, int y, Color c) { }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_Ppu = 100f;
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_Ppu;
        public bool packed => false;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(m_Rect.width / m_Ppu, m_Rect.height / m_Ppu, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
            => new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_Ppu = pixelsPerUnit, name = texture != null ? texture.name : "" };
        internal static Sprite Blank(string path) { var s = Create(new Texture2D(100, 100) { name = path }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f)); s.name = path; return s; }
    }

    public class TextAsset : Object
    {
        [SerializeField] string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text => m_Text;
        public byte[] bytes => Encoding.UTF8.GetBytes(m_Text);
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        /// <summary>
        /// material hands back the same object as sharedMaterial, creating one only when none is
        /// set, whereas Unity gives the renderer its own copy of the shared material on first
        /// access.
        /// </summary>
        public Material material { get => m_Material ?? (m_Material = new Material((Shader)null)); set => m_Material = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        /// <summary>
        /// bounds has zero size at the transform's position, unlike Unity, where it encloses the
        /// rendered geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] data;
        readonly string path;
        /// <summary>
        /// Only local paths are read, synchronously in the constructor, so isDone is true at once;
        /// Unity's WWW also fetches network URLs, asynchronously.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (path.StartsWith("/") && path.Length > 2 && path[2] == ':') path = path.Substring(1);
            if (File.Exists(path)) data = File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }
        public string url { get; }
        public bool isDone => true;
        public float progress => 1f;
        public string error { get; }
        public override bool keepWaiting => !isDone;
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        /// <summary>
        /// The texture is a blank 100 by 100 whatever bytes were read, unlike Unity, which decodes
        /// the image data.
        /// </summary>
        public Texture2D texture => data == null ? null : new Texture2D(100, 100) { name = Path.GetFileNameWithoutExtension(path) };
        public Texture2D textureNonReadable => texture;
        public void Dispose() { }
    }

    public class Animator : Behaviour
    {
        internal static readonly List<Animator> all = new List<Animator>();
        public float length = 1f;
        public List<string> events = new List<string>();
        float elapsed; bool fired;
        public float speed { get; set; } = 1f;
        public Animator() { all.Add(this); }
        internal static void Tick(float dt)
        {
            foreach (var a in all.ToArray())
            {
                if (a.destroyed) { all.RemoveAll(x => ReferenceEquals(x, a)); continue; }
                if (a.fired || !a.isActiveAndEnabled) continue;
                a.elapsed += dt * a.speed;
                if (a.elapsed + 1e-5f < a.length) continue;
                a.fired = true;
                foreach (var e in a.events.ToArray()) a.gameObject.SendMessage(e, SendMessageOptions.DontRequireReceiver);
            }
        }
        public void Play(string stateName) { elapsed = 0; fired = false; }
        /// <summary>
        /// These setters ignore their arguments, unlike Unity, where they feed the animator
        /// controller's parameters.
        /// </summary>
        public void SetTrigger(string name) { }
        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
        public void SetFloat(string name, float value) { }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public bool OverlapPoint(Vector2 p) { var b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one, m_Offset;
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale; var p = transform.position;
                return new Bounds(new Vector3(p.x + m_Offset.x * s.x, p.y + m_Offset.y * s.y, p.z), new Vector3(m_Size.x * Math.Abs(s.x), m_Size.y * Math.Abs(s.y), 0));
            }
        }
    }

    public class Rigidbody2D : Component { public Vector2 velocity { get; set; } public bool isKinematic { get; set; } public float gravityScale { get; set; } = 1f; }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1;
        public static Collider2D[] OverlapPointAll(Vector2 point) => OverlapPointAll(point, -1, float.NegativeInfinity, float.PositiveInfinity);
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask) => OverlapPointAll(point, layerMask, float.NegativeInfinity, float.PositiveInfinity);
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask, float minDepth) => OverlapPointAll(point, layerMask, minDepth, float.PositiveInfinity);
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask, float minDepth, float maxDepth)
        {
            var r = new List<Collider2D>();
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                float z = go.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                // Only BoxCollider2D components are tested here, so other 2D collider types never
                // match, unlike Unity.
                foreach (var c in go.components) if (c is BoxCollider2D b && b.enabled && b.OverlapPoint(point)) r.Add(b);
            }
            var arr = r.ToArray();
            var keys = Array.ConvertAll(arr, c => c.transform.position.z);
            Array.Sort(keys, arr);
            return arr;
        }
        public static Collider2D OverlapPoint(Vector2 point) => OverlapPoint(point, -1);
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) { var a = OverlapPointAll(point, layerMask); return a.Length > 0 ? a[0] : null; }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask, float minDepth, float maxDepth) { var a = OverlapPointAll(point, layerMask, minDepth, maxDepth); return a.Length > 0 ? a[0] : null; }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction, float.PositiveInfinity, -1);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) => RaycastAll(origin, direction, distance, -1);
        /// <summary>
        /// direction and distance are ignored: the result is the colliders overlapping the origin
        /// point, unlike Unity, which casts along the ray.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
            => Array.ConvertAll(OverlapPointAll(origin, layerMask), c => new RaycastHit2D { collider = c, point = origin });
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true, m_BlocksRaycasts = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }
}
