// Stand-in for the Unity engine's player loop: the objects of the running scene, messages,
// Awake/Start/Update/FixedUpdate/LateUpdate on a simulated clock, coroutines, Invoke, destroys and
// scene switching. Written for this project; the host drives it through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		internal class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }
		internal class PendingDestroy { public Object target; public float time; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<Component> pendingAwake = new List<Component>();
		internal static int building;
		internal static string pendingLevel;
		internal static string loadedLevel = "";

		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Reset()
		{
			objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); loads.Clear();
			builders.Clear(); pendingAwake.Clear(); building = 0; pendingLevel = null; loadedLevel = "";
		}

		internal static MethodInfo Method(Type type, string name)
		{
			MethodInfo m;
			if (_methods.TryGetValue((type, name), out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
			}
			_methods[(type, name)] = m;
			return m;
		}

		// Calls a method by name with an optional argument, as the engine's messages do.
		internal static object Call(Component target, string name, object arg)
		{
			MethodInfo m = Method(target.GetType(), name);
			if (m == null) return null;
			return Invoke(target, m, arg);
		}

		static object Invoke(Component target, MethodInfo m, object arg)
		{
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static bool Send(GameObject go, string name, object arg, bool onlyEnabled)
		{
			bool any = false;
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				if (onlyEnabled && !((MonoBehaviour)c).enabled) continue;
				MethodInfo m = Method(c.GetType(), name);
				if (m == null) continue;
				any = true;
				Invoke(c, m, arg);
			}
			return any;
		}

		// Sends an engine message (trigger, collision, controller hit) to the object's scripts.
		internal static void Message(GameObject go, string name, object arg)
		{
			if (go != null && !go.destroyed && go.activeInHierarchy) Send(go, name, arg, false);
		}

		static void RunHook(Component c, string name)
		{
			object r = Call(c, name, null);
			if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r, name);
		}

		internal static void Added(Component c)
		{
			if (building > 0) { pendingAwake.Add(c); return; }
			if (c.go.activeInHierarchy) Awake(c);
		}

		static void Awake(Component c)
		{
			if (c.destroyed) return;
			var mb = c as MonoBehaviour;
			if (mb == null) { c.EngineAwake(); return; }
			if (mb.awoken) return;
			mb.awoken = true;
			RunHook(mb, "Awake");
			if (mb.enabled && mb.go.activeInHierarchy && !mb.destroyed) RunHook(mb, "OnEnable");
		}

		internal static void FinishBuild()
		{
			var list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (var c in list) if (c.go.activeInHierarchy) Awake(c);
		}

		static IEnumerable<Component> Subtree(GameObject go)
		{
			foreach (var c in go.components.ToArray()) yield return c;
			foreach (Transform t in go.transform) foreach (var c in Subtree(t.gameObject)) yield return c;
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (var c in Subtree(go).ToList())
			{
				var mb = c as MonoBehaviour;
				if (nowActive)
				{
					if (building > 0) continue;
					if (mb == null || !mb.awoken) Awake(c);
					else if (mb.enabled) RunHook(mb, "OnEnable");
				}
				else if (mb != null && mb.awoken)
				{
					if (mb.enabled) RunHook(mb, "OnDisable");
					StopCoroutines(mb, x => true);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || !mb.awoken) return;
			RunHook(mb, enabled ? "OnEnable" : "OnDisable");
		}

		// ---- coroutines and invokes ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var co = new Coroutine { owner = owner, methodName = name };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.Where(c => c.owner == owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
		}

		static void Advance(Coroutine co)
		{
			co.waitingOn = null;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); }
				if (co.done) return;
				if (!more)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				// Any yield other than a nested IEnumerator, WaitForSeconds, Coroutine,
				// AsyncOperation or WWW, for example WaitForFixedUpdate, waits just one frame
				// here, unlike Unity, which resumes after WaitForFixedUpdate once the next physics
				// step has run.
				if (y is WaitForSeconds) { co.resumeAt = Time.time + ((WaitForSeconds)y).seconds; co.waitingOn = y; }
				else if (y is Coroutine || y is AsyncOperation || y is WWW) co.waitingOn = y;
				else { co.waitingOn = null; co.resumeAt = Time.frameCount + 1; }
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.waitingOn;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt - 1e-5f;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			return Time.frameCount >= co.resumeAt;
		}

		static void RunCoroutines()
		{
			foreach (var co in coroutines.ToList())
			{
				if (co.done) continue;
				if (Object.IsNull(co.owner)) { co.done = true; coroutines.Remove(co); continue; }
				if (!co.owner.go.activeInHierarchy) continue;
				if (Ready(co)) Advance(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (var inv in invokes.Where(i => i.time <= Time.time + 1e-5f).OrderBy(i => i.time).ToList())
			{
				if (!invokes.Contains(inv)) continue;
				if (Object.IsNull(inv.owner)) { invokes.Remove(inv); continue; }
				if (inv.repeat > 0f) inv.time += inv.repeat; else invokes.Remove(inv);
				Call(inv.owner, inv.method, null);
			}
		}

		// ---- the frame ----
		static List<MonoBehaviour> Live()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>()
				.Where(m => m.enabled && m.awoken && !m.destroyed).ToList();
		}

		static void Starts()
		{
			foreach (var mb in Live())
			{
				if (mb.started || mb.destroyed || !mb.enabled || !mb.go.activeInHierarchy) continue;
				mb.started = true;
				RunHook(mb, "Start");
			}
		}

		static void CallAll(string hook)
		{
			foreach (var mb in Live())
			{
				if (!mb.started || mb.destroyed || !mb.enabled || !mb.go.activeInHierarchy) continue;
				Call(mb, hook, null);
			}
		}

		internal static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = Host.FrameTime;
			Time.time += Host.FrameTime;
			Starts();
			// Fixed steps catch up here with no limit on how many run in one frame, unlike Unity,
			// which caps the catch-up with Time.maximumDeltaTime.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				float t = Time.time;
				Time.deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.deltaTime = Host.FrameTime;
			}
			Starts();
			CallAll("Update");
			RunCoroutines();
			RunInvokes();
			foreach (var c in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !(c is MonoBehaviour)).ToList())
				c.EngineUpdate();
			CallAll("LateUpdate");
			foreach (var op in loads.ToList()) op.Step();
			foreach (var d in destroys.Where(d => d.time <= Time.time + 1e-5f).ToList())
			{
				destroys.Remove(d);
				DestroyNow(d.target);
			}
			if (pendingLevel != null)
			{
				string lvl = pendingLevel;
				pendingLevel = null;
				SwitchTo(lvl);
			}
			Input.EndFrame();
		}

		// ---- scenes ----
		internal static void SwitchTo(string name)
		{
			foreach (var go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(go);
			destroys.RemoveAll(d => Object.IsNull(d.target));
			loads.Clear();
			loadedLevel = name;
			Time.levelLoadTime = Time.time;
			Action build;
			if (builders.TryGetValue(name, out build)) Build(build);
		}

		internal static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building == 0) FinishBuild();
		}

		// ---- destroy ----
		internal static void Destroy(Object obj, float t)
		{
			destroys.Add(new PendingDestroy { target = obj, time = Time.time + t });
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			var go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (var c in go.components.ToList()) DestroyComponent(c, active);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
				return;
			}
			var comp = obj as Component;
			if (comp is Transform) { DestroyNow(comp.go); return; }
			if (comp != null)
			{
				DestroyComponent(comp, comp.go.activeInHierarchy);
				comp.go.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			var mb = c as MonoBehaviour;
			if (mb != null && mb.awoken && !mb.destroyed)
			{
				if (active && mb.enabled) RunHook(mb, "OnDisable");
				RunHook(mb, "OnDestroy");
				StopCoroutines(mb, x => true);
				invokes.RemoveAll(i => i.owner == mb);
			}
			c.destroyed = true;
		}

		// ---- instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// An Object that is neither a GameObject nor a Component comes back as the same
			// instance here, unlike Unity, which instantiates a copy of it, as it does for a
			// ScriptableObject.
			if (src == null) return original;
			var map = new Dictionary<Object, Object>();
			building++;
			GameObject copy;
			try
			{
				copy = CloneTree(src, null, map);
				foreach (var pair in map.ToList())
				{
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
				}
			}
			finally { building--; }
			copy.name = src.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (building == 0) FinishBuild();
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.SetParentRaw(parent);
			foreach (var c in src.components.Skip(1))
			{
				if (c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				go.components.Add(n);
				map[c] = n;
				Added(n);
			}
			foreach (Transform child in src.transform) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Namespace == "UnityEngine";
					if (!serialized || f.IsInitOnly || f.Name == "go" || f.Name == "awoken" || f.Name == "started" || f.Name == "destroyed") continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (o != null) { Object r; return map.TryGetValue(o, out r) ? r : o; }
			var arr = v as Array;
			if (arr != null)
			{
				var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
				return copy;
			}
			var list = v as IList;
			if (list != null && v.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in list) copy.Add(Remap(e, map));
				return copy;
			}
			// Any other reference, such as an instance of a [Serializable] class, is shared
			// between the original and the clone here, unlike Unity, which gives the clone its own
			// copy of serialized class fields.
			return v;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		internal static float levelLoadTime;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string level;
		public float progress { get; private set; }
		public bool isDone { get; private set; }
		public bool allowSceneActivation = true;
		internal void Step()
		{
			if (isDone) return;
			// Progress rises by a fixed 0.3 each frame whatever the level holds, so with
			// allowSceneActivation set, loading finishes on the third Step. In Unity, progress
			// instead follows the actual loading work.
			progress = Mathf.Min(0.9f, progress + 0.3f);
			if (progress >= 0.9f && allowSceneActivation)
			{
				progress = 1f;
				isDone = true;
				Scene.loads.Remove(this);
				Scene.pendingLevel = level;
			}
		}
	}

	public static class Application
	{
		public static string loadedLevelName { get { return Scene.loadedLevel; } }
		/// <summary>
		/// These paths and isEditor can be assigned here, unlike Unity, where they are read-only.
		/// </summary>
		public static string dataPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
		public static string persistentDataPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Documents");
		public static string streamingAssetsPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static bool isEditor { get; set; }

		public static void LoadLevel(string name)
		{
			if (!Scene.builders.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' could not be loaded because it has not been added to the build settings.");
				return;
			}
			Scene.pendingLevel = name;
		}
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation { level = name };
			if (!Scene.builders.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' could not be loaded because it has not been added to the build settings.");
				return op;
			}
			Scene.loads.Add(op);
			return op;
		}
	}
}
