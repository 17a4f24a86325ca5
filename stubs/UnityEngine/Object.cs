// Stand-in for the engine (Unity): part of the plain stand-in written for this project from the game's callers.
// Object, GameObject, Component, Behaviour, MonoBehaviour and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;

// The namespaces only need to exist (a namespace is seen through a type in it).
namespace UnityEngine.SceneManagement { internal static class NamespaceMarker { } }
namespace UnityEngine.UI { internal static class NamespaceMarker { } }

namespace UnityEngine
{
	/// <summary>
	/// There is no == override here, so a destroyed object is still unequal to null. In Unity, ==
	/// on a destroyed object compares equal to null.
	/// </summary>
	public class Object
	{
		string _name = "";
		internal bool destroyed;
		public virtual string name { get { return _name; } set { _name = value; } }
		public override string ToString() => name + " (" + GetType().Name + ")";
	}

	public enum SendMessageOptions { DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		/// <summary>
		/// Any string is accepted here. Unity throws when a tag that is not defined in the project
		/// is assigned.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform { get; }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Host.objects.Add(this);
		}
		public bool activeSelf => active;
		public bool activeInHierarchy
		{
			get { for (Transform t = transform; t != null; t = t.parentT) if (!t.gameObject.active) return false; return true; }
		}
		public void SetActive(bool value)
		{
			if (value == active) return;
			bool was = activeInHierarchy;
			active = value;
			Host.ActiveChanged(this, was);
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			c.order = Host.nextOrder++;
			components.Add(c);
			if (c is MonoBehaviour mb) Host.behaviours.Add(mb);
			else if (c is Collider col) Host.colliders.Add(col);
			else if (c is Rigidbody rb) Host.bodies.Add(rb);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (c is MonoBehaviour mb && activeInHierarchy) Host.Activate(new List<MonoBehaviour> { mb });
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			Collect(transform, includeInactive, l, true);
			return l.Count > 0 ? l[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			Collect(transform, includeInactive, l, false);
			return l.ToArray();
		}
		static bool Collect<T>(Transform t, bool inactive, List<T> l, bool first)
		{
			if (!inactive && !t.gameObject.activeInHierarchy) return false;
			foreach (Component c in t.gameObject.components)
				if (c is T x) { l.Add(x); if (first) return true; }
			foreach (Transform ch in t.children.ToArray())
				if (Collect(ch, inactive, l, first)) return true;
			return false;
		}
		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive)
		{
			for (Transform t = transform; t != null; t = t.parentT)
				if (includeInactive || t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.components) if (c is T x) return x;
			return default(T);
		}

		/// <summary>
		/// options is ignored and each matching method gets a null argument. A missing receiver is
		/// skipped silently, while Unity with RequireReceiver logs an error.
		/// </summary>
		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			Host.CallByName(GetComponentsInChildren<MonoBehaviour>(), methodName, null);
		}
	}

	public class Component : Object
	{
		internal int order;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>(false);
		// The engine's old shortcuts.
		public AudioSource audio => GetComponent<AudioSource>();
		public Collider collider => GetComponent<Collider>();
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb) Host.EnabledChanged(mb); }
		}
	}

	/// <summary>Base of every script. The loop (Host) calls its lifecycle methods by name.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awake, started, live;
		internal Host.Lifecycle lifecycle;
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Host.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Host.StartRoutine(this, e, methodName);
		}
		public void StopCoroutine(string methodName) { foreach (var c in Host.routines) if (c.owner == this && c.name == methodName) c.done = true; }
		public void StopAllCoroutines() { Host.StopRoutines(this); }
		public void Invoke(string methodName, float time) { Host.invokes.Add((this, methodName, Host.time + time)); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }
}
