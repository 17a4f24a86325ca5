// Stand-in for the engine (Unity): part of the plain stand-in written for this project from the game's callers.
// Host: the engine's loop and the host side used by the example and the tests (not Unity's API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		// ---- host side ----
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool quitCalled;
		static string _prefsFile;
		/// <summary>Setting it loads that file (a missing file gives empty prefs); PlayerPrefs.Save writes it.</summary>
		public static string prefsFile { get { return _prefsFile; } set { _prefsFile = value; PlayerPrefs.Load(); } }

		public static void Seed(int seed) { Random.rng = new System.Random(seed); }
		public static void SetMouse(bool down, Vector3 screenPos) { Input.mouseNext = down; Input.mouseNextPos = screenPos; }
		public static void SetKey(KeyCode key, bool down) { if (down) Input.keysNext.Add(key); else Input.keysNext.Remove(key); }
		public static void Run(float seconds) { for (int n = (int)Math.Round(seconds * 60f); n > 0; n--) Frame(); }
		public static IEnumerable<GameObject> ActiveObjects()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.activeInHierarchy) yield return go;
		}

		public static void Reset()
		{
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear();
			routines.Clear(); invokes.Clear(); pendingStarts.Clear(); overlaps.Clear();
			time = realtime = 0; Time.deltaTime = 0; frameCount = 0; Time.timeScale = 1f;
			Input.Clear(); quitCalled = false;
			platform = RuntimePlatform.Android; reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			AudioListener.volume = 1f; AudioListener.pause = false;
			Random.rng = new System.Random(0);
			PlayerPrefs.Load();
		}

		/// <summary>Calls OnApplicationPause(paused) on every active behaviour; pausing saves PlayerPrefs, as a phone build does.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live && Methods(mb).pause != null) Call(mb, Methods(mb).pause, paused);
			if (paused) PlayerPrefs.Save();
		}
		/// <summary>Calls OnApplicationQuit() on every active behaviour, then saves PlayerPrefs.</summary>
		public static void SendApplicationQuit()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live && Methods(mb).quit != null) Call(mb, Methods(mb).quit);
			PlayerPrefs.Save();
		}

		/// <summary>One frame: Starts, physics (timeScale above 0), triggers, Update, coroutines, Invokes, LateUpdate, end of frame.</summary>
		public static void Frame(float dt = 1f / 60f)
		{
			realtime += dt;
			Time.deltaTime = dt * Time.timeScale; time += Time.deltaTime;
			frameCount++;
			Input.NextFrame();
			RunStarts();
			MonoBehaviour[] all = behaviours.ToArray();
			if (Time.timeScale > 0)
			{
				foreach (Rigidbody rb in bodies.ToArray()) if (!rb.destroyed && rb.gameObject.activeInHierarchy) rb.Step(Time.deltaTime);
				Resume(0);
			}
			Triggers();
			foreach (MonoBehaviour mb in all) if (mb.live && mb.started && Methods(mb).update != null) Call(mb, Methods(mb).update);
			Resume(1);
			foreach (var inv in invokes.ToArray())
			{
				if (inv.at > time || !invokes.Remove(inv) || inv.mb.destroyed) continue;
				var m = FindMethod(inv.mb.GetType(), inv.name);
				if (m == null) Debug.LogError("Trying to Invoke method " + inv.name + " that does not exist");
				else Call(inv.mb, m);
			}
			foreach (MonoBehaviour mb in all) if (mb.live && mb.started && Methods(mb).lateUpdate != null) Call(mb, Methods(mb).lateUpdate);
			Resume(2);
			routines.RemoveAll(c => c.done);
		}

		// ---- engine state ----
		internal static double time, realtime;
		internal static int nextOrder, frameCount;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Collider> colliders = new List<Collider>();
		internal static List<Rigidbody> bodies = new List<Rigidbody>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<(MonoBehaviour mb, string name, double at)> invokes = new List<(MonoBehaviour, string, double)>();
		static List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
		static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

		internal static IEnumerable<T> Active<T>() where T : Object
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) if (c is T t) yield return t;
		}

		// ---- reflection (cached per type) ----
		internal sealed class Lifecycle
		{
			public MethodInfo awake, onEnable, start, update, lateUpdate, onDisable, trigger, pause, quit;
		}
		static Dictionary<Type, Lifecycle> lifecycles = new Dictionary<Type, Lifecycle>();
		static Dictionary<(Type, string), MethodInfo> named = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The method of that name on the type or its bases (the most derived one first); null if none.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (named.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(Flags))
					if (mi.Name == name && !mi.IsGenericMethodDefinition) { m = mi; break; }
			named[(type, name)] = m;
			return m;
		}
		static Lifecycle Methods(MonoBehaviour mb) => mb.lifecycle ?? (mb.lifecycle = Lookup(mb.GetType()));
		static Lifecycle Lookup(Type t)
		{
			if (lifecycles.TryGetValue(t, out Lifecycle l)) return l;
			l = new Lifecycle
			{
				awake = FindMethod(t, "Awake"), onEnable = FindMethod(t, "OnEnable"), start = FindMethod(t, "Start"),
				update = FindMethod(t, "Update"), lateUpdate = FindMethod(t, "LateUpdate"),
				onDisable = FindMethod(t, "OnDisable"), trigger = FindMethod(t, "OnTriggerEnter"), pause = FindMethod(t, "OnApplicationPause"),
				quit = FindMethod(t, "OnApplicationQuit")
			};
			lifecycles[t] = l;
			return l;
		}
		/// <summary>Calls the method; an exception is printed to standard error and the frame goes on (as Unity logs it).</summary>
		static object Call(MonoBehaviour mb, MethodInfo m, params object[] args)
		{
			try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
			catch (Exception e) { Console.Error.WriteLine("Exception in " + mb.GetType().Name + "." + m.Name + ": " + (e is TargetInvocationException ? e.InnerException : e)); }
			return null;
		}
		/// <summary>BroadcastMessage: calls the method by name on each behaviour that has it.</summary>
		internal static void CallByName(IEnumerable<Component> list, string name, object arg)
		{
			foreach (Component c in new List<Component>(list))
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), name);
				if (m != null) Call(mb, m, arg);
			}
		}

		// ---- activation ----
		static void CollectActive(Transform t, List<MonoBehaviour> l)
		{
			if (!t.gameObject.active) return;
			foreach (Component c in t.gameObject.components) if (c is MonoBehaviour mb) l.Add(mb);
			foreach (Transform ch in t.children) CollectActive(ch, l);
		}
		/// <summary>After SetActive or a new parent: wakes or puts to sleep the subtree whose state in the hierarchy changed.</summary>
		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now) return;
			var l = new List<MonoBehaviour>();
			bool self = go.active;
			go.active = true;
			CollectActive(go.transform, l);
			go.active = self;
			l.Sort((a, b) => a.order.CompareTo(b.order));
			if (now) { Activate(l); return; }
			foreach (MonoBehaviour mb in l)
			{
				StopRoutines(mb);
				if (mb.live) { mb.live = false; var m = Methods(mb).onDisable; if (m != null) Call(mb, m); }
			}
		}
		/// <summary>Every not yet awake behaviour gets Awake (all first, in creation order), then the enabled ones get OnEnable.</summary>
		internal static void Activate(List<MonoBehaviour> l)
		{
			foreach (MonoBehaviour mb in l)
			{
				if (mb.awake || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
				mb.awake = true;
				pendingStarts.Add(mb);
				var m = Methods(mb).awake;
				if (m != null) Call(mb, m);
			}
			foreach (MonoBehaviour mb in l) Enable(mb);
		}
		static void Enable(MonoBehaviour mb)
		{
			if (mb.live || !mb.awake || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) return;
			mb.live = true;
			var m = Methods(mb).onEnable;
			if (m != null) Call(mb, m);
		}
		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.enabled) Enable(mb);
			else if (mb.live) { mb.live = false; var m = Methods(mb).onDisable; if (m != null) Call(mb, m); }
		}
		static void RunStarts()
		{
			for (int i = 0; i < pendingStarts.Count; i++)
			{
				MonoBehaviour mb = pendingStarts[i];
				if (mb.destroyed) { pendingStarts.RemoveAt(i--); continue; }
				if (!mb.live) continue;
				pendingStarts.RemoveAt(i--);
				mb.started = true;
				var m = Methods(mb).start;
				if (m == null) continue;
				if (Call(mb, m) is IEnumerator e) StartRoutine(mb, e, null);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e, string name)
		{
			if (e == null) return null;
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = mb, name = name };
			c.stack.Push(e);
			routines.Add(c);
			Step(c);
			return c;
		}
		internal static void StopRoutines(MonoBehaviour mb) { foreach (Coroutine c in routines) if (c.owner == mb) c.done = true; }

		/// <summary>Runs the routine up to its next wait; a nested IEnumerator runs to its end before the outer one goes on.</summary>
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Console.Error.WriteLine("Exception in coroutine of " + c.owner.GetType().Name + ": " + e); c.done = true; return; }
				if (c.done) return;
				if (!moved) { c.stack.Pop(); if (c.stack.Count == 0) c.done = true; continue; }
				object y = top.Current;
				if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
				c.wait = y; c.frame = frameCount;
				if (y is WaitForSeconds w) c.until = time + w.seconds;
				else if (y is WaitForSecondsRealtime r) c.until = realtime + r.seconds;
				return;
			}
		}
		/// <summary>Phase 0: after physics (WaitForFixedUpdate); 1: after Update (frames, seconds); 2: end of frame.</summary>
		static void Resume(int phase)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				object w = c.wait;
				bool later = frameCount > c.frame, ready;
				if (w is WaitForFixedUpdate) ready = phase == 0 && later;
				else if (w is WaitForEndOfFrame) ready = phase == 2;
				else if (phase != 1) ready = false;
				else if (w is WaitForSeconds) ready = later && time >= c.until;
				else if (w is WaitForSecondsRealtime) ready = later && realtime >= c.until;
				else ready = later;
				if (ready) Step(c);
			}
		}

		// ---- triggers ----
		/// <summary>Pairs of enabled colliders on active objects, one a trigger and one with a Rigidbody up its chain, that start to overlap.</summary>
		static void Triggers()
		{
			var cs = new List<Collider>();
			foreach (Collider c in colliders) if (c.enabled && c.gameObject.activeInHierarchy) cs.Add(c);
			int n = cs.Count;
			var box = new Bounds[n];
			var rb = new Rigidbody[n];
			for (int i = 0; i < n; i++) { box[i] = cs[i].bounds; rb[i] = cs[i].attachedRigidbody; }
			var now = new HashSet<(Collider, Collider)>();
			var enter = new List<(int, int)>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					if (!cs[i].isTrigger && !cs[j].isTrigger) continue;
					if (rb[i] == null && rb[j] == null) continue;
					if (rb[i] == rb[j] || cs[i].gameObject == cs[j].gameObject) continue;
					if (!box[i].Intersects(box[j])) continue;
					now.Add((cs[i], cs[j]));
					if (!overlaps.Contains((cs[i], cs[j]))) enter.Add((i, j));
				}
			overlaps = now;
			foreach (var (i, j) in enter)
			{
				Collider a = cs[i], b = cs[j];
				if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
				SendTrigger(a, rb[i], b);
				SendTrigger(b, rb[j], a);
			}
		}
		/// <summary>OnTriggerEnter(other) on every behaviour of the collider's object, and of its Rigidbody's object when that is another one.</summary>
		static void SendTrigger(Collider self, Rigidbody body, Collider other)
		{
			SendTrigger(self.gameObject, other);
			if (body != null && body.gameObject != self.gameObject) SendTrigger(body.gameObject, other);
		}
		static void SendTrigger(GameObject go, Collider other)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && Methods(mb).trigger != null) Call(mb, Methods(mb).trigger, other);
		}
	}
}
