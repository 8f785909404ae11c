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

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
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
		public float length { get { return clip.length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public void AddClip(AnimationClip clip, string newName)
		{
			_states.RemoveAll(s => s.name == newName);
			_states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
			if (this.clip == null) this.clip = clip;
		}
		public AnimationState this[string name] { get { return _states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return _states.ToList().GetEnumerator(); }
		public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }

		AnimationState Ensure(string name)
		{
			var s = this[name];
			if (s == null && clip != null && clip.name == name) { AddClip(clip, name); s = this[name]; }
			return s;
		}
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
		/// <summary>
		/// Switches at once with no fade; Unity's CrossFade blends the two states over a fade time,
		/// 0.3 seconds by default.
		/// </summary>
		public void CrossFade(string name) { Play(name); }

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
		/// <summary>
		/// The value is only kept in a private table that no shown member reads, so nothing
		/// changes; in Unity the controller's transitions react to it.
		/// </summary>
		public void SetBool(string name, bool value) { _values[name] = value; }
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
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float maxDistance = 500f;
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
		public void Play() { _playing = clip; _startedAt = Time.time; }
		public void Stop() { _startedAt = float.NaN; _playing = null; }
		/// <summary>
		/// Only records the clip and ignores volumeScale, so nothing sounds; Unity plays the clip
		/// once over whatever the source is already playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }
		internal override void EngineAwake() { if (playOnAwake && clip != null && enabled) Play(); }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class Shader : Object
	{
	}

	public class Texture : Object
	{
		public int width { get; set; } = 256;
		public int height { get; set; } = 256;
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is dropped here; Unity keeps it as the precision, in bits, of the
		/// texture's depth buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material() { }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		T Get<T>(string key, T fallback) { object v; return _props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
		/// <summary>
		/// True for any property set before and for _Color and _MainTex whatever the shader; Unity
		/// answers from the material's shader.
		/// </summary>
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
	}

	public class Renderer : Component
	{
		bool _enabled = true;
		Material[] _materials = new Material[0];
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public Material material
		{
			// Gives the stored material itself; Unity's renderer.material first makes a copy for
			// this renderer and returns that.
			get { if (_materials.Length == 0) _materials = new[] { new Material() }; return _materials[0]; }
			set { if (_materials.Length == 0) _materials = new[] { value }; else _materials[0] = value; }
		}
		public Material[] materials { get { return _materials; } set { _materials = value ?? new Material[0]; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		bool _playing;
		public float startSpeed = 5f;
		public float emissionRate = 10f;
		public bool playOnAwake = true;
		public bool isPlaying { get { return _playing; } }
		/// <summary>
		/// Only sets a flag: no particles are emitted, unlike Unity.
		/// </summary>
		public void Play() { _playing = true; }
		public void Stop() { _playing = false; }
		internal override void EngineAwake() { if (playOnAwake) _playing = true; }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				return Scene.objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>())
					.FirstOrDefault(c => c != null && c.enabled);
			}
		}
		public static Camera mainCamera { get { return main; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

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
		/// <summary>
		/// Level names and the starting level are fixed here; Unity takes both from the project's
		/// quality settings.
		/// </summary>
		public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int _level = 3;
		internal static void Reset() { _level = 3; }
		public static int GetQualityLevel() { return _level; }
		public static void SetQualityLevel(int index) { _level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void DecreaseLevel() { SetQualityLevel(_level - 1); }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed or host values with public setters; Unity's SystemInfo properties are read-only
		/// and describe the running device.
		/// </summary>
		public static string deviceModel { get; set; } = "Stand-in device";
		public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
		public static string processorType { get; set; } = "Stand-in CPU";
		public static int processorCount { get; set; } = Environment.ProcessorCount;
		public static int systemMemorySize { get; set; } = 1024;
		public static int graphicsMemorySize { get; set; } = 256;
		public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
	}

	public static class Graphics
	{
		/// <summary>Host-side record of the blits made, newest last (nothing is drawn).</summary>
		public static readonly List<Material> blits = new List<Material>();
		/// <summary>
		/// Source and dest are ignored; Unity renders source into dest through the material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { blits.Add(mat); }
	}

	// Loads a "://" address; file:// addresses are read from disk at once.
	public class WWW : IDisposable
	{
		public string url { get; private set; }
		public string text { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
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
}
