// Stand-in for the Unity engine: objects, components, transforms, lookups, coroutines and the frame loop.
// There are no scenes or prefabs: a lookup of an object that was never there creates it, empty and active,
// where the path says; GetComponent<T>() adds a missing T (a UI Graphic is not added beside a Renderer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed, pendingDestroy;
		internal object MemberwiseCloneComponent() => MemberwiseClone();

		public string name
		{
			get { var c = this as Component; return c != null && c.go != null ? c.go.name : objName; }
			set { var c = this as Component; if (c != null && c.go != null) c.go.name = value; else objName = value; }
		}

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
		/// <summary>
		/// worldPositionStays is ignored here. The copy keeps the original's local position under
		/// the new parent, whereas Unity keeps the world position when the flag is true.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			// A null original gives an empty object named "(Clone)" here, with a T added when T is
			// neither GameObject nor Object; Unity throws an ArgumentException instead.
			if (IsNull(original))
			{
				var empty = new GameObject("(Clone)");
				if (parent != null) empty.transform.SetParent(parent, false);
				if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object)) return empty as T;
				return (T)(object)empty.AddComponent(typeof(T));
			}
			if (original is Component comp)
			{
				var copy = EngineLoop.Clone(comp.go, parent);
				return (T)(object)copy.components[comp.go.components.IndexOf(comp)];
			}
			if (original is GameObject g) return EngineLoop.Clone(g, parent) as T;
			var shallow = (T)original.MemberwiseCloneComponent();
			shallow.name = original.name + "(Clone)";
			return shallow;
		}

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0) EngineLoop.delayedDestroys.Add((obj, Time.time + t));
			else { obj.pendingDestroy = true; EngineLoop.pendingDestroys.Add(obj); }
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.go;
			if (g != null) g.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) =>
			EngineLoop.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c));
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		public bool isActiveAndEnabled => enabled && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartRoutine(this, routine);
		public void StopAllCoroutines() => EngineLoop.routines.RemoveAll(r => r.owner == this);
		public void Invoke(string methodName, float time) => EngineLoop.invokes.Add((this, methodName, Time.time + time));
		public static void print(object message) => Debug.Log(message);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true, keepOnLoad;
		public string tag = "Untagged";
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform in this stub, while a new GameObject in Unity has
			// a plain Transform.
			transform = new RectTransform();
			transform.go = this;
			components.Add(transform);
			EngineLoop.all.Add(this);
		}

		public bool activeSelf => activeSelf_;
		public bool activeInHierarchy => activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool GetActive() => activeInHierarchy;
		public GameObject gameObject => this;

		/// <summary>
		/// Only Awake is sent on activation; Unity also calls OnEnable on activation and OnDisable
		/// on deactivation, which this stub never sends.
		/// </summary>
		public void SetActive(bool value)
		{
			activeSelf_ = value;
			if (activeInHierarchy) EngineLoop.AwakeTree(this);
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.go = this;
			components.Add(c);
			if (activeInHierarchy) EngineLoop.Awake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public T GetComponent<T>()
		{
			var found = components.OfType<T>().FirstOrDefault();
			if (found != null || !CanAdd(typeof(T))) return found;
			return (T)(object)AddComponent(typeof(T));
		}

		bool CanAdd(Type t)
		{
			if (t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) return false;
			bool IsUi(Type x) => x.FullName.StartsWith("UnityEngine.UI.");
			return !(IsUi(t) && components.Any(c => c.GetType().Name.EndsWith("Renderer")));
		}

		/// <summary>
		/// When no T exists, GetComponent adds one first, so the array holds that new T rather than
		/// being empty as in Unity.
		/// </summary>
		public T[] GetComponents<T>()
		{
			if (!components.OfType<T>().Any()) GetComponent<T>();
			return components.OfType<T>().ToArray();
		}

		/// <summary>
		/// With no match on this object or its active children, this falls back to GetComponent,
		/// which may add a T here; Unity returns null.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			var found = GetComponentsInChildren<T>().FirstOrDefault();
			return found != null ? found : GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			void Walk(Transform t)
			{
				if (!includeInactive && !t.go.activeInHierarchy) return;
				list.AddRange(t.go.components.OfType<T>());
				foreach (var ch in t.children) Walk(ch);
			}
			Walk(transform);
			return list.ToArray();
		}

		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (var c in components.OfType<MonoBehaviour>().ToList())
			{
				var m = EngineLoop.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				received = true;
				var ps = m.GetParameters();
				// A string value is parsed into an enum or converted to the parameter's type with
				// the invariant culture; Unity passes the argument unchanged.
				object arg = ps.Length == 0 ? null : value is string s && ps[0].ParameterType != typeof(string)
					? (ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, s)
					: Convert.ChangeType(s, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture)) : value;
				EngineLoop.Call(c, m, ps.Length == 0 ? null : new[] { arg });
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) => EngineLoop.Find(name);
		/// <summary>
		/// An unknown tag gives an empty array here; Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			EngineLoop.all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition, localScale = new Vector3(1, 1, 1), localEulerAngles;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get => parent_; set => SetParent(value); }
		public Transform root => parent_ == null ? this : parent_.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		/// <summary>
		/// Parent rotation and scale are ignored, so world position is just the sum of local
		/// positions up the chain. A child at (1,0,0) under a parent at (2,0,0) with scale 2 is at
		/// (3,0,0) here but at (4,0,0) in Unity.
		/// </summary>
		public Vector3 position
		{
			get => parent_ == null ? localPosition : parent_.position + localPosition;
			set => localPosition = parent_ == null ? value : value - parent_.position;
		}
		/// <summary>
		/// Both eulerAngles and forward ignore rotation here: eulerAngles returns the local angles
		/// and forward is always (0,0,1). In Unity both follow the world rotation.
		/// </summary>
		public Vector3 eulerAngles { get => localEulerAngles; set => localEulerAngles = value; }
		public Vector3 forward => new Vector3(0, 0, 1);
		/// <summary>
		/// Translate adds straight to localPosition; Unity's default moves along the object's own
		/// axes.
		/// </summary>
		public void Translate(Vector3 translation) => localPosition += translation;

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			var world = position;
			parent_?.children.Remove(this);
			parent_ = p;
			p?.children.Add(this);
			if (worldPositionStays) position = world;
			if (go.activeInHierarchy) EngineLoop.AwakeTree(go);
		}


		// Sees inactive children too; a child that was never there is created.
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				var next = t.children.FirstOrDefault(c => c.go.name == part);
				if (next == null)
				{
					if (EngineLoop.IsGone(EngineLoop.PathOf(t) + "/" + part)) return null;
					next = new GameObject(part).transform;
					next.SetParent(t, false);
				}
				t = next;
			}
			return t;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition, sizeDelta, anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// rect is built from sizeDelta alone. In Unity, sizeDelta is the full size only when
		/// anchorMin equals anchorMax, and otherwise the anchors' span is added.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; protected internal set; }
		public float progress { get; protected internal set; }
		public bool allowSceneActivation = true;
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public static class Time
	{
		public static float deltaTime { get; set; }
		public static float time { get; set; }
		public static int frameCount { get; set; }
	}

	public static class Debug
	{
		public static void Log(object message) => EngineLoop.Write(message?.ToString());
		public static void LogError(object message) => EngineLoop.Write("Error: " + message);
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { English = 10 }

	public static class Application
	{
		public static string identifier = "com.example.footballcards";
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static int targetFrameRate = -1;
		public static string persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
			?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-client-data");
		/// <summary>
		/// OpenURL and Quit only write a trace line, while Unity opens the URL or quits the player.
		/// </summary>
		public static void OpenURL(string url) => EngineLoop.Trace("OpenURL " + url);
		public static void Quit() => EngineLoop.Trace("Quit");
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = EngineLoop.activeScene };
		public static void LoadScene(string sceneName) => EngineLoop.RequestScene(sceneName, new AsyncOperation());
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation { allowSceneActivation = true };
			EngineLoop.RequestScene(sceneName, op);
			return op;
		}
	}
}

namespace UnityStandIn
{
	using UnityEngine;

	// The engine's part: frames (Start, Update, coroutines, Invoke, end-of-frame destroys, scene loads).
	public static class EngineLoop
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static readonly List<(MonoBehaviour b, string m, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		internal static readonly List<(Object o, float at)> delayedDestroys = new List<(Object, float)>();
		static readonly HashSet<string> gone = new HashSet<string>();
		static (string name, AsyncOperation op)? pendingScene;
		internal static string activeScene = "";

		/// <summary>What each scene starts with: the scene's start script on its object.</summary>
		public static readonly Dictionary<string, Action> SceneStarters = new Dictionary<string, Action>();
		public static readonly List<string> Log = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool Echo = true;

		public static void Write(string line)
		{
			lock (Log) Log.Add(line);
			if (Echo) Console.WriteLine(line);
		}
		public static void Trace(string line) => Write("[engine] " + line);

		/// <summary>Empties the world: every object, routine, pending load and the log.</summary>
		public static void Reset()
		{
			foreach (var g in all.ToList()) Kill(g, false);
			all.Clear(); routines.Clear(); invokes.Clear(); pendingDestroys.Clear(); delayedDestroys.Clear();
			gone.Clear(); pendingScene = null; activeScene = ""; Log.Clear(); Exceptions.Clear();
			Time.time = 0; Time.frameCount = 0;
		}

		/// <summary>Loads a scene at once: its start script's object is created and wakes.</summary>
		public static void LoadScene(string name)
		{
			Trace("LoadScene " + name);
			foreach (var g in all.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) Kill(g, false);
			gone.Clear();
			activeScene = name;
			if (SceneStarters.TryGetValue(name, out var start)) start();
		}

		internal static void RequestScene(string name, AsyncOperation op)
		{
			Trace("scene requested: " + name);
			pendingScene = (name, op);
		}

		public static void Step(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			Time.frameCount++;
			var live = all.Where(g => g.activeInHierarchy && !g.pendingDestroy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
			foreach (var b in live.Where(b => !b.started))
				if (Runnable(b)) { b.started = true; var r = Send(b, "Start"); if (r is IEnumerator e) StartRoutine(b, e); }
			foreach (var b in live.Where(b => b.started)) if (Runnable(b)) Send(b, "Update");
			foreach (var r in routines.ToList()) if (routines.Contains(r)) r.Tick();
			foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
			{
				invokes.Remove(inv);
				if (Runnable(inv.b)) Send(inv.b, inv.m);
			}
			UnityEngine.Input.EndFrame();
			foreach (var d in delayedDestroys.Where(d => d.at <= Time.time).ToList()) { delayedDestroys.Remove(d); Object.Destroy(d.o); }
			foreach (var o in pendingDestroys.ToList()) Kill(o, true);
			pendingDestroys.Clear();
			if (pendingScene.HasValue)
			{
				var (name, op) = pendingScene.Value;
				if (op.progress < 0.9f) op.progress = 0.9f;
				if (op.allowSceneActivation) { pendingScene = null; LoadScene(name); op.progress = 1f; op.isDone = true; }
			}
		}

		static bool Runnable(MonoBehaviour b) => !b.destroyed && !b.pendingDestroy && b.enabled && b.go.activeInHierarchy && !b.go.pendingDestroy;

		/// <summary>Sends a message to every active object's components, as the engine does (OnApplicationPause…).</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (var b in all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
				Send(b, message, args);
		}

		internal static object Send(Component c, string message, params object[] args)
		{
			var m = FindMethod(c.GetType(), message);
			return m == null ? null : Call(c, m, m.GetParameters().Length == 0 ? null : args);
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Fail(e.InnerException); return null; }
		}

		static void Fail(Exception e)
		{
			Exceptions.Add(e);
			Write("Exception: " + e);
		}

		internal static MethodInfo FindMethod(Type t, string name)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				if (m != null) return m;
			}
			return null;
		}

		internal static void Awake(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			Send(c, "Awake");
		}

		internal static void AwakeTree(GameObject g)
		{
			if (!g.activeInHierarchy) return;
			foreach (var c in g.components.ToList()) Awake(c);
			foreach (var ch in g.transform.children.ToList()) AwakeTree(ch.go);
		}

		static void Kill(Object o, bool remember)
		{
			if (o.destroyed) return;
			if (o is Component c)
			{
				// Destroying a Transform is silently ignored here, while Unity logs an error for
				// it.
				if (c is Transform) return;
				c.destroyed = true;
				c.go.components.Remove(c);
				routines.RemoveAll(r => r.owner == c);
				return;
			}
			var g = (GameObject)o;
			if (remember) gone.Add(PathOf(g.transform));
			foreach (var ch in g.transform.children.ToList()) Kill(ch.go, false);
			g.transform.parent_?.children.Remove(g.transform);
			g.transform.parent_ = null;
			foreach (var comp in g.components) comp.destroyed = true;
			routines.RemoveAll(r => r.owner.go == g);
			g.destroyed = true;
			all.Remove(g);
		}

		internal static string PathOf(Transform t) => t.parent == null ? t.go.name : PathOf(t.parent) + "/" + t.go.name;
		internal static bool IsGone(string path) => gone.Contains(path);

		/// <summary>A prefab asset: an object outside the scene that Instantiate copies into it.</summary>
		public static GameObject Prefab(string name)
		{
			var g = new GameObject(name);
			all.Remove(g);
			return g;
		}

		/// <summary>The active object at a path, without creating one.</summary>
		public static GameObject FindExisting(string path) => Find(path, false);

		// Find sees active objects only; a path that was never there is created, empty and active.
		internal static GameObject Find(string path, bool create = true)
		{
			var parts = path.TrimStart('/').Split('/');
			bool Matches(Transform t, int i) => t.go.name == parts[i] && (i == 0 ? !path.StartsWith("/") || t.parent == null : t.parent != null && Matches(t.parent, i - 1));
			var hit = all.FirstOrDefault(g => g.activeInHierarchy && Matches(g.transform, parts.Length - 1));
			if (hit != null || !create) return hit;
			if (all.Any(g => Matches(g.transform, parts.Length - 1)) || gone.Any(p => ("/" + p).EndsWith("/" + path.TrimStart('/')))) return null;
			var first = all.FirstOrDefault(g => g.activeInHierarchy && g.name == parts[0])?.transform ?? new GameObject(parts[0]).transform;
			return parts.Length == 1 ? first.go : first.Find(string.Join("/", parts.Skip(1)))?.go;
		}

		internal static GameObject Clone(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>();
			GameObject Copy(GameObject src, Transform p)
			{
				var dst = new GameObject(src.name) { tag = src.tag, activeSelf_ = src.activeSelf_ };
				map[src] = dst;
				map[src.transform] = dst.transform;
				dst.transform.localPosition = src.transform.localPosition;
				dst.transform.localScale = src.transform.localScale;
				dst.transform.localEulerAngles = src.transform.localEulerAngles;
				if (p != null) { dst.transform.parent_ = p; p.children.Add(dst.transform); }
				foreach (var c in src.components.Skip(1))
				{
					var cc = (Component)c.MemberwiseCloneComponent();
					cc.go = dst; cc.awoken = false;
					if (cc is MonoBehaviour mb) mb.started = false;
					dst.components.Add(cc);
					map[c] = cc;
				}
				foreach (var ch in src.transform.children) Copy(ch.go, dst.transform);
				return dst;
			}
			var root = Copy(original, parent);
			root.name = original.name + "(Clone)";
			foreach (var pair in map.Where(p => p.Value is Component && !(p.Value is Transform)))
				foreach (var f in AllFields(pair.Value.GetType()))
				{
					var v = f.GetValue(pair.Value);
					if (v != null && map.TryGetValue(v, out var nv)) f.SetValue(pair.Value, nv);
				}
			AwakeTree(root);
			return root;
		}

		static IEnumerable<FieldInfo> AllFields(Type t)
		{
			for (; t != null && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(Object).IsAssignableFrom(f.FieldType)) yield return f;
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e)
		{
			var r = new Routine { owner = owner, handle = new Coroutine() };
			r.stack.Push(e);
			routines.Add(r);
			r.Advance();
			return r.handle;
		}

		internal class Routine
		{
			internal MonoBehaviour owner;
			internal Coroutine handle;
			internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			object wait;
			float since;
			int frame;

			internal void Tick()
			{
				if (owner.destroyed || !owner.go.activeInHierarchy) { routines.Remove(this); return; }
				bool ready = wait switch
				{
					WaitForSeconds w => Time.time >= since + w.seconds,
					AsyncOperation op => op.isDone,
					CustomYieldInstruction cy => !cy.keepWaiting,
					Coroutine co => co.done,
					_ => Time.frameCount > frame,
				};
				if (ready) Advance();
			}

			internal void Advance()
			{
				while (stack.Count > 0)
				{
					var top = stack.Peek();
					bool more;
					try { more = top.MoveNext(); }
					catch (Exception e) { Fail(e); more = false; stack.Clear(); break; }
					if (!more) { stack.Pop(); continue; }
					if (top.Current is IEnumerator inner && !(top.Current is CustomYieldInstruction)) { stack.Push(inner); continue; }
					wait = top.Current; since = Time.time; frame = Time.frameCount;
					return;
				}
				handle.done = true;
				routines.Remove(this);
			}
		}
	}
}
