// Stand-in for the Unity engine's cameras, animation, audio, rendering and device queries, kept
// plain: nothing is drawn or heard, but states, clocks and values behave as the scripts read them.
// Written for this project from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
		public float frameRate = 30f;
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed = 1f;
		public float time;
		public float weight;
		public bool enabled;
		public WrapMode wrapMode;
		public int layer;
		public AnimationBlendMode blendMode;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public bool animatePhysics;

		public void AddClip(AnimationClip clip, string newName)
		{
			_states.RemoveAll(s => s.name == newName);
			_states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
			if (this.clip == null) this.clip = clip;
		}
		public void RemoveClip(string name) { _states.RemoveAll(s => s.name == name); }
		public int GetClipCount() { return _states.Count; }
		public AnimationState this[string name] { get { return _states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return _states.ToList().GetEnumerator(); }
		public bool isPlaying { get { return _states.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }

		AnimationState Ensure(string name)
		{
			var s = this[name];
			if (s == null && clip != null && clip.name == name) { AddClip(clip, name); s = this[name]; }
			return s;
		}
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			var s = Ensure(name);
			if (s == null) return false;
			foreach (var o in _states) if (o != s) { o.enabled = false; o.weight = 0f; }
			if (!s.enabled) s.time = s.speed < 0f ? s.length : 0f;
			s.enabled = true;
			s.weight = 1f;
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name); }
		public void Blend(string name) { var s = Ensure(name); if (s != null) { if (!s.enabled) s.time = 0f; s.enabled = true; s.weight = 1f; } }
		public void Blend(string name, float targetWeight, float fadeLength) { Blend(name); }
		public AnimationState PlayQueued(string name) { Play(name); return this[name]; }
		public AnimationState CrossFadeQueued(string name) { Play(name); return this[name]; }
		public void Stop() { foreach (var s in _states) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
		public void Rewind() { foreach (var s in _states) s.time = 0f; }
		public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0f; }
		public void Sample() { }

		internal override void EngineAwake()
		{
			if (clip != null && this[clip.name] == null) AddClip(clip, clip.name);
			if (playAutomatically && clip != null && enabled) Play(clip.name);
		}

		// Playing states advance by their speed; Once stops at the end, ClampForever keeps counting.
		internal override void EngineUpdate()
		{
			if (!enabled) return;
			foreach (var s in _states.Where(s => s.enabled).ToList())
			{
				s.time += Time.deltaTime * s.speed;
				WrapMode mode = s.wrapMode == WrapMode.Default ? (wrapMode == WrapMode.Default ? s.clip.wrapMode : wrapMode) : s.wrapMode;
				if ((mode == WrapMode.Once || mode == WrapMode.Default) && (s.time >= s.length || s.time < 0f))
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		public float speed = 1f;
		public void SetBool(string name, bool value) { _values[name] = value; }
		public bool GetBool(string name) { object v; return _values.TryGetValue(name, out v) && (bool)v; }
		public void SetFloat(string name, float value) { _values[name] = value; }
		public float GetFloat(string name) { object v; return _values.TryGetValue(name, out v) ? (float)v : 0f; }
		public void SetTrigger(string name) { _values[name] = true; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public bool playOnAwake = true;
		public bool mute;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float panLevel = 1f;
		public float dopplerLevel = 1f;
		public AudioRolloffMode rolloffMode;
		float _startedAt = float.NaN;
		AudioClip _playing;
		/// <summary>Clips played with PlayOneShot, in order (host-side record: nothing is heard).</summary>
		public readonly List<AudioClip> oneShots = new List<AudioClip>();

		public bool isPlaying
		{
			get
			{
				if (float.IsNaN(_startedAt) || _playing == null || _playing != clip) return false;
				return loop || Time.time - _startedAt < _playing.length;
			}
		}
		public float time { get { return float.IsNaN(_startedAt) ? 0f : Time.time - _startedAt; } set { _startedAt = Time.time - value; } }
		public void Play() { _playing = clip; _startedAt = Time.time; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { _playing = clip; _startedAt = Time.time + delay; }
		public void Stop() { _startedAt = float.NaN; _playing = null; }
		public void Pause() { Stop(); }
		public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
		internal override void EngineAwake() { if (playOnAwake && clip != null && enabled) Play(); }
	}

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
		public bool isSupported { get { return true; } }
	}

	public class Texture : Object
	{
		public int width { get; set; } = 256;
		public int height { get; set; } = 256;
		public TextureWrapMode wrapMode { get; set; }
	}
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			foreach (var p in source._props) _props[p.Key] = p.Value;
			name = source.name;
		}
		public Material() { }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public int renderQueue { get; set; }
		T Get<T>(string key, T fallback) { object v; return _props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
		public bool HasProperty(string name) { return _props.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
		public void SetFloat(string name, float value) { _props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetColor(string name, Color value) { _props[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetVector(string name, Vector4 value) { _props[name] = value; }
		public Vector4 GetVector(string name) { return Get(name, new Vector4()); }
		public void SetTexture(string name, Texture value) { _props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { _props[name + "_Offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_Offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { _props[name + "_Scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_Scale", Vector2.one); }
	}

	public class Renderer : Component
	{
		bool _enabled = true;
		Material[] _materials = new Material[0];
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material material
		{
			get { if (_materials.Length == 0) _materials = new[] { new Material() }; return _materials[0]; }
			set { if (_materials.Length == 0) _materials = new[] { value }; else _materials[0] = value; }
		}
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return _materials; } set { _materials = value ?? new Material[0]; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public bool isVisible { get { return _enabled && go.activeInHierarchy; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		readonly List<Vector3> _positions = new List<Vector3>();
		public bool useWorldSpace = true;
		public float startWidth, endWidth;
		public Color startColor, endColor;
		public int positionCount { get { return _positions.Count; } set { SetVertexCount(value); } }
		public void SetVertexCount(int count) { while (_positions.Count < count) _positions.Add(Vector3.zero); if (_positions.Count > count) _positions.RemoveRange(count, _positions.Count - count); }
		public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
		public Vector3 GetPosition(int index) { return _positions[index]; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class ParticleSystem : Component
	{
		bool _playing;
		public float startSpeed = 5f;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public bool loop = true;
		public bool playOnAwake = true;
		public float duration = 5f;
		public float startLifetime = 5f;
		public float startSize = 1f;
		public Color startColor = Color.white;
		public int particleCount { get { return _playing ? 1 : 0; } }
		public bool isPlaying { get { return _playing; } }
		public bool isStopped { get { return !_playing; } }
		public void Play() { _playing = true; }
		public void Play(bool withChildren) { Play(); if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p._playing = true; }
		public void Stop() { _playing = false; }
		public void Stop(bool withChildren) { Stop(); if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p._playing = false; }
		public void Pause() { _playing = false; }
		public void Clear() { }
		public void Emit(int count) { }
		internal override void EngineAwake() { if (playOnAwake) _playing = true; }
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2 }
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public LightType type = LightType.Point;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				return Scene.objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>())
					.FirstOrDefault(c => c != null && c.enabled);
			}
		}
		public static Camera mainCamera { get { return main; } }
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// Direction through a viewport point (0..1 on both axes) in world space, one unit deep.
		Vector3 ViewDirection(float vx, float vy)
		{
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3((vx * 2f - 1f) * t * aspect, (vy * 2f - 1f) * t, 1f);
			return transform.rotation * local;
		}
		public Ray ViewportPointToRay(Vector3 p) { return new Ray(transform.position, ViewDirection(p.x, p.y)); }
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return transform.position + ViewDirection(p.x, p.y) * p.z; }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Mathf.Abs(local.z) < 1e-6f) return new Vector3(0.5f, 0.5f, 0f);
			return new Vector3((local.x / (local.z * t * aspect) + 1f) * 0.5f, (local.y / (local.z * t) + 1f) * 0.5f, local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
	}

	public static class QualitySettings
	{
		public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int _level = 3;
		internal static void Reset() { _level = 3; }
		public static int GetQualityLevel() { return _level; }
		public static void SetQualityLevel(int index) { _level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
		public static void DecreaseLevel() { SetQualityLevel(_level - 1); }
		public static void IncreaseLevel() { SetQualityLevel(_level + 1); }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "Stand-in device";
		public static string deviceName { get; set; } = Environment.MachineName;
		public static string deviceUniqueIdentifier { get; set; } = "0";
		public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
		public static string processorType { get; set; } = "Stand-in CPU";
		public static int processorCount { get; set; } = Environment.ProcessorCount;
		public static int systemMemorySize { get; set; } = 1024;
		public static int graphicsMemorySize { get; set; } = 256;
		public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
		public static string graphicsDeviceVendor { get; set; } = "Stand-in";
		public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 2.0";
		public static int graphicsShaderLevel { get; set; } = 30;
		public static bool supportsImageEffects { get; set; } = true;
		public static bool supportsRenderTextures { get; set; } = true;
	}

	public static class Graphics
	{
		/// <summary>Host-side record of the blits made, newest last (nothing is drawn).</summary>
		public static readonly List<Material> blits = new List<Material>();
		public static void Blit(Texture source, RenderTexture dest) { blits.Add(null); }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { blits.Add(mat); }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { blits.Add(mat); }
	}

	// Loads a "://" address; file:// addresses are read from disk at once.
	public class WWW : IDisposable
	{
		public string url { get; private set; }
		public string text { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public float progress { get { return isDone ? 1f : 0f; } }
		public WWW(string url)
		{
			this.url = url;
			try
			{
				string path = url.StartsWith("file://") ? url.Substring(7) : url;
				bytes = File.ReadAllBytes(path);
				text = System.Text.Encoding.UTF8.GetString(bytes);
			}
			catch (Exception e) { error = e.Message; text = ""; }
			isDone = true;
		}
		public void Dispose() { }
	}

	public class GUIText : Behaviour { public string text; }
	public class GUITexture : Behaviour { public Texture texture; public Color color; }
	public class MeshFilter : Component { }
	public class TextMesh : Component { public string text; }
}
