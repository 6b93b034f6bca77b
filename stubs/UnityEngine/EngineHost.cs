// Stand-in for the Unity engine's player loop: lifecycle, coroutines, destroy, scene loading; EngineHost drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static bool Echo = true;
		public static List<string> Log { get; } = new List<string>();
		public static event Action<string> Printed;
		public static bool QuitRequested { get; internal set; }
		/// <summary>WWW requests not answered yet.</summary>
		public static int RequestsInFlight => WWW.InFlight;

		public static void RegisterScene(string name, Action build) => Engine.builders[name] = build;

		public static GameObject CreatePrefab(string name) => new GameObject(name) { isAsset = true };

		/// <summary>Loads a scene at once, outside a frame (how the host opens the first scene).</summary>
		public static void LoadScene(string name) => Engine.LoadNow(name);

		public static void Frame() => Engine.Frame();

		public static void RunSeconds(float seconds)
		{
			double end = Engine.time + seconds - 1e-6;
			while (Engine.time < end) Engine.Frame();
		}

		public static void PressKey(KeyCode key) => Input.pending.Add(key);

		public static void Reset()
		{
			Printed = null;
			foreach (GameObject go in Engine.objects.Where(g => g.transform.parent == null).ToList()) Engine.DestroyNow(go);
			Engine.objects.Clear();
			Engine.behaviours.Clear();
			Engine.routines.Clear();
			Engine.pendingDestroy.Clear();
			Engine.builders.Clear();
			Engine.pendingScene = null;
			Engine.building = 0;
			Engine.frame = 0;
			Engine.time = 0;
			SceneManager.activeName = "";
			Input.pending.Clear();
			Input.current.Clear();
			Screen.width = 1080;
			Screen.height = 1920;
			QuitRequested = false;
			Log.Clear();
		}

		internal static void Print(string line)
		{
			if (Echo) Console.WriteLine(line);
			Log.Add(line);
			Printed?.Invoke(line);
		}
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();     // creation order
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();       // start order
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static string pendingScene;
		internal static int building;      // > 0 while a scene is built: Awake/OnEnable wait
		internal static int frame;
		internal static double time;
		static bool endOfFramePhase;

		// ---- frame loop ----

		internal static void Frame()
		{
			frame++;
			time += Time.deltaTime;
			Input.current.Clear();
			Input.current.UnionWith(Input.pending);
			Input.pending.Clear();

			// Only Start and Update are called each frame in this stub; Unity also calls
			// FixedUpdate and LateUpdate.
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.onEnabled && !mb.started) { mb.started = true; Call(mb, "Start"); }
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.onEnabled && mb.started) Call(mb, "Update");

			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done || c.minFrame > frame) continue;
				if (c.wait == Coroutine.Wait.NextFrame
					|| c.wait == Coroutine.Wait.Seconds && time >= c.resumeAt - 1e-6
					|| c.wait == Coroutine.Wait.Poll && !c.poll.keepWaiting)
					Step(c);
			}

			endOfFramePhase = true;
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && c.wait == Coroutine.Wait.EndOfFrame && c.minFrame <= frame) Step(c);
			endOfFramePhase = false;

			// Objects queued in pendingDestroy during the frame are still alive for the
			// end-of-frame coroutines above; Unity destroys them after the Update loop, before
			// rendering and so before those coroutines.
			while (pendingDestroy.Count > 0)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}

			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				LoadNow(s);
			}
		}

		// ---- lifecycle ----

		internal static void RefreshTree(GameObject go)
		{
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) UpdateState(mb);
			foreach (Transform child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
		}

		// Brings a script's Awake/OnEnable/OnDisable state in line with its object's active state.
		internal static void UpdateState(MonoBehaviour mb)
		{
			if (mb.destroyed || building > 0 && !mb.awoken) return;
			if (!mb.awoken && mb.gameObject.activeInHierarchy)
			{
				mb.awoken = true;
				Call(mb, "Awake");
				if (mb.destroyed) return;
			}
			bool active = mb.gameObject.activeInHierarchy;
			bool enable = mb.awoken && active && mb.m_Enabled;
			if (enable && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); }
			else if (!enable && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
			if (!active) StopAllCoroutines(mb);
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed) return;
			pendingDestroy.Remove(o);
			if (o is GameObject go)
			{
				var tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
						if (mb.onEnabled && !mb.destroyed) { mb.onEnabled = false; Call(mb, "OnDisable"); }
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray()) DestroyComponent(c);
				foreach (GameObject g in tree) { g.destroyed = true; objects.Remove(g); }
				go.transform.Attach(null);
			}
			else if (o is Transform)
				Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.awoken) Call(mb, "OnDestroy");
				StopAllCoroutines(mb);
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.children) Collect(t.gameObject, list);
		}

		// ---- scenes ----

		internal static void LoadNow(string name)
		{
			// An unregistered name throws an ArgumentException out of this call, and out of Frame
			// when the load was queued; Unity's SceneManager.LoadScene logs an error for a scene
			// it can't load instead.
			if (!builders.TryGetValue(name, out Action build))
				throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no builder registered (EngineHost.RegisterScene).");
			foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.dontDestroy && !g.isAsset).ToList())
				DestroyNow(go);
			SceneManager.activeName = name;
			building++;
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { building--; }
			foreach (GameObject go in objects.ToArray())
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) UpdateState(mb);
		}

		// ---- script calls ----

		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		// A method by name, private or inherited, with no parameter or (preferring it when there is an argument) one.
		internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
		{
			var key = (type, name, withArgument);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					.OrderBy(m => m.GetParameters().Length == (withArgument ? 1 : 0) ? 0 : 1).ToList();
				found = candidates.FirstOrDefault();
			}
			return methods[key] = found;
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, false);
			if (m != null && m.GetParameters().Length == 0) Invoke(mb, m, null);
		}

		// Calls a script method as the engine does: an exception is printed and ends only this call;
		// a method returning IEnumerator runs as a coroutine.
		internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			object result;
			try { result = m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
			catch (ArgumentException e) { Debug.LogException(e); return; }
			// Any invoked method returning IEnumerator starts a coroutine here, Update included,
			// so an IEnumerator Update starts a new one every frame; Unity reports an error for an
			// Update that is a coroutine.
			if (result is IEnumerator routine) mb.StartCoroutine(routine);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { routine = routine, owner = owner };
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				// the routine ends; routines waiting for it are not resumed, as in the engine
				Debug.LogException(e);
				c.done = true;
				routines.Remove(c);
				return;
			}
			if (c.done) return;
			if (!more) { Finish(c); return; }
			object y = c.routine.Current;
			c.minFrame = frame + 1;
			c.wait = Coroutine.Wait.NextFrame;
			switch (y)
			{
				case WaitForSeconds w:
					c.wait = Coroutine.Wait.Seconds;
					c.resumeAt = time + w.seconds;
					break;
				case WaitForEndOfFrame _:
					c.wait = Coroutine.Wait.EndOfFrame;
					c.minFrame = endOfFramePhase ? frame + 1 : frame;
					break;
				case CustomYieldInstruction ci:
					c.wait = Coroutine.Wait.Poll;
					c.poll = ci;
					break;
				case Coroutine other:
					WaitFor(c, other);
					break;
				case IEnumerator nested:
					var child = new Coroutine { routine = nested, owner = c.owner };
					routines.Add(child);
					Step(child);
					WaitFor(c, child);
					break;
			}
		}

		static void WaitFor(Coroutine c, Coroutine other)
		{
			if (other.done) return;   // already over: resume next frame
			c.wait = Coroutine.Wait.Routine;
			(other.waiters ?? (other.waiters = new List<Coroutine>())).Add(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			routines.Remove(c);
			if (c.waiters == null) return;
			foreach (Coroutine w in c.waiters)
				if (!w.done && w.wait == Coroutine.Wait.Routine) Step(w);
		}

		internal static void StopCoroutine(Coroutine c)
		{
			if (c == null) return;
			c.done = true;
			routines.Remove(c);
		}

		internal static void StopAllCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in routines.Where(r => r.owner == mb).ToList()) StopCoroutine(c);
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Pose? pose)
		{
			// Only GameObjects and components are cloned here; any other Object fails this cast
			// with an InvalidCastException, while Unity also copies objects such as
			// ScriptableObjects.
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(RefComparer.Instance);
			GameObject copy = CloneTree(src, map);
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, 0);
			copy.m_Name = src.m_Name + "(Clone)";
			Transform t = copy.transform;
			t.m_LocalPosition = pose?.position ?? src.transform.position;
			t.m_LocalRotation = pose?.rotation ?? src.transform.rotation;
			RefreshTree(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.m_Name) { tag = src.tag, activeSelfFlag = src.activeSelfFlag };
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_GameObject = go;
				go.components.Add(nc);
				if (nc is MonoBehaviour mb) behaviours.Add(mb);
				map[c] = nc;
			}
			foreach (Transform child in st.children) CloneTree(child.gameObject, map).transform.Attach(t);
			return go;
		}

		// Copies what the engine serialises: public fields and [SerializeField] ones of serialisable types.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f))
						f.SetValue(to, CloneValue(f.GetValue(from), f.FieldType, map, depth));
		}

		static bool IsSerialized(FieldInfo f) =>
			!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true);

		static bool IsSerializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || t == typeof(string) || t.IsEnum) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			// a [Serializable] class or struct of the game's own (not System's)
			return !t.IsAbstract && !t.IsGenericType && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
				&& !(t.Namespace ?? "").StartsWith("System") && t != typeof(object);
		}

		static object CloneValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t))
				return v != null && map.TryGetValue((Object)v, out Object inCopy) ? inCopy : v;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && t.Namespace == "UnityEngine") return v;
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				var a = (Array)v;
				var na = Array.CreateInstance(et, a?.Length ?? 0);
				for (int i = 0; i < na.Length; i++) na.SetValue(CloneValue(a.GetValue(i), et, map, depth), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(t);
				if (v != null) foreach (object e in (IList)v) nl.Add(CloneValue(e, et, map, depth));
				return nl;
			}
			// a [Serializable] class or struct: a new instance (also for null), fields copied, depth limited as the engine does
			if (depth >= 7) return t.IsValueType ? Activator.CreateInstance(t) : null;
			object n = Activator.CreateInstance(t, true);
			if (v != null) CopyFields(v, n, map, depth + 1);
			return n;
		}

		sealed class RefComparer : IEqualityComparer<Object>
		{
			internal static readonly RefComparer Instance = new RefComparer();
			public bool Equals(Object a, Object b) => ReferenceEquals(a, b);
			public int GetHashCode(Object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
		}
	}
}
