// Stand-in for the engine (UnityEngine): assets (ScriptableObject, textures, sprites, text, audio),
// recorded drawing (RenderTexture, GL, Graphics, Mesh) and the plain engine components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)EngineHost.NewAsset(typeof(T), null);
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7 }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect };
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    // Drawing is recorded: Graphics.DrawTexture adds (texture, rect) to the active texture's Draws.
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public readonly List<(Texture texture, Rect rect)> Draws = new();
        public int depth;
        public RenderTextureFormat format;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }
        public bool Create() => true;
        public void Release() => Draws.Clear();
    }

    public static class GL
    {
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1) => RenderTexture.active?.Draws.Clear();
    }

    public static class Graphics
    {
        /// <summary>
        /// The sourceRect and the borders are dropped here; only the texture and the screen rect
        /// are recorded.
        /// </summary>
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) =>
            RenderTexture.active?.Draws.Add((texture, screenRect));
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Color32[] colors32 { get; set; }
    }

    public class CanvasRenderer
    {
        public Mesh mesh;
        public void SetMesh(Mesh mesh) => this.mesh = mesh;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Picks the first active, enabled camera here; the engine's Camera.main is the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => EngineHost.all.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }

    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Playing never ends on its own here; in the engine isPlaying turns false when a
        /// non-looping clip finishes.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public struct AnimatorStateInfo { public float length; }

    // The host fills StateLengths; CrossFade sets CurrentState.
    public class Animator : Behaviour
    {
        public Dictionary<string, float> StateLengths = new();
        public string CurrentState;
        /// <summary>
        /// Switches state at once here; the engine blends into the new state over the given
        /// transition time.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0) => CurrentState = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new() { length = CurrentState != null && StateLengths.TryGetValue(CurrentState, out var l) ? l : 0 };
    }
}
