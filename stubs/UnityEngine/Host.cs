// Stand-in for the Unity engine's host side: what the editor or player does around the scripts.
// Tests and the example register scene builders, build objects, set input and run frames here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Seconds each frame advances the clock.</summary>
		public static float FrameTime = 0.02f;
		/// <summary>Every message written through Debug, as "Log: ...", "Warning: ...", "Error: ...".</summary>
		public static readonly List<string> Logs = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>When false, Debug writes only to Logs and not to the console.</summary>
		public static bool Echo = true;

		/// <summary>Empties the world: objects, scenes, clock, input and logs.</summary>
		public static void Reset()
		{
			// Again while an OnDestroy made new objects (an Instance getter, say).
			List<GameObject> roots;
			while ((roots = Scene.objects.Where(g => g.transform.parent == null).ToList()).Count > 0)
				foreach (var go in roots) Scene.DestroyNow(go);
			Scene.Reset();
			Graphics.blits.Clear();
			Physics.Reset();
			Input.Reset();
			Logs.Clear();
			Exceptions.Clear();
			Time.time = 0f; Time.deltaTime = FrameTime = 0.02f; Time.fixedTime = 0f; Time.frameCount = 0; Time.levelLoadTime = 0f;
			Time.fixedDeltaTime = 0.02f;
			Random.InitState(0);
			Screen.width = 1024; Screen.height = 768;
			QualitySettings.Reset();
			AudioListener.volume = 1f;
		}

		public static void RegisterScene(string name, Action build) { Scene.builders[name] = build; }
		/// <summary>Switches to a registered scene at once, as a load does at the end of a frame.</summary>
		public static void LoadScene(string name) { Scene.SwitchTo(name); }
		/// <summary>Runs code that creates objects the way a scene is loaded: Awake comes after all of it.</summary>
		public static void Build(Action build) { Scene.Build(build); }

		/// <summary>
		/// Renders a camera the way the engine ends a frame: each enabled script on its object that has
		/// OnRenderImage(source, destination) gets it in turn, one's destination the next one's source.
		/// </summary>
		public static void Render(Camera camera)
		{
			var source = new RenderTexture(Screen.width, Screen.height, 24);
			foreach (var mb in camera.GetComponents<MonoBehaviour>().Where(m => m.enabled))
			{
				var m = mb.GetType().GetMethod("OnRenderImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				if (m == null) continue;
				var destination = new RenderTexture(Screen.width, Screen.height, 24);
				try { m.Invoke(mb, new object[] { source, destination }); }
				catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
				source = destination;
			}
		}

		public static void Frame() { Scene.Frame(); }
		public static void Frames(int count) { for (int i = 0; i < count; i++) Scene.Frame(); }
		public static void RunFor(float seconds)
		{
			float end = Time.time + seconds - 1e-4f;
			while (Time.time < end) Scene.Frame();
		}
		public static void RunUntil(Func<bool> condition, float maxSeconds = 60f)
		{
			float end = Time.time + maxSeconds;
			while (!condition() && Time.time < end) Scene.Frame();
		}

		// ---- input ----
		public static void TouchDown(int fingerId, Vector2 position) { Input.SetTouch(fingerId, position, TouchPhase.Began); }
		public static void TouchMove(int fingerId, Vector2 position) { Input.SetTouch(fingerId, position, TouchPhase.Moved); }
		public static void TouchUp(int fingerId) { Input.SetTouch(fingerId, null, TouchPhase.Ended); }
		public static void MouseDown(int button, Vector2 position) { Input.mousePosition = position; Input.Mouse(button, true); }
		public static void MouseUp(int button, Vector2 position) { Input.mousePosition = position; Input.Mouse(button, false); }
	}

	public static class Debug
	{
		static void Write(string kind, object message)
		{
			string line = kind + ": " + message;
			Host.Logs.Add(line);
			if (Host.Echo) Console.WriteLine(line);
		}
		public static void Log(object message) { Write("Log", message); }
		public static void Log(object message, Object context) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogWarning(object message, Object context) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogError(object message, Object context) { Write("Error", message); }
		public static void LogException(Exception e) { Host.Exceptions.Add(e); Write("Exception", e); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> _touches = new List<Touch>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly bool[] _up = new bool[3];
		public static Vector3 mousePosition { get; set; }

		internal static void Reset()
		{
			_touches.Clear(); axes.Clear();
			for (int i = 0; i < 3; i++) _up[i] = false;
			mousePosition = Vector3.zero;
		}

		internal static void SetTouch(int id, Vector2? position, TouchPhase phase)
		{
			int i = _touches.FindIndex(t => t.fingerId == id);
			Touch old = i >= 0 ? _touches[i] : new Touch { fingerId = id, position = position ?? Vector2.zero };
			Vector2 p = position ?? old.position;
			var t2 = new Touch { fingerId = id, position = p, deltaPosition = p - old.position, deltaTime = Time.deltaTime, tapCount = 1, phase = phase };
			if (i >= 0) _touches[i] = t2; else _touches.Add(t2);
		}

		internal static void Mouse(int button, bool down)
		{
			if (!down) _up[button] = true;
		}

		// After a frame: began and moved touches rest, ended ones are lifted, one-frame flags clear.
		internal static void EndFrame()
		{
			_touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < _touches.Count; i++)
			{
				Touch t = _touches[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				_touches[i] = t;
			}
			for (int i = 0; i < 3; i++) _up[i] = false;
		}

		public static int touchCount { get { return _touches.Count; } }
		public static Touch[] touches { get { return _touches.ToArray(); } }
		public static Touch GetTouch(int index) { return _touches[index]; }
		public static bool GetMouseButtonUp(int button) { return _up[button]; }
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		public static void ResetInputAxes()
		{
			axes.Clear();
			for (int i = 0; i < 3; i++) _up[i] = false;
		}
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}
}
