// Stand-in for the Unity engine's GameObject: name, tag, active state, components, lookups, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool dontDestroy;   // root marked DontDestroyOnLoad
		internal bool isAsset;       // root of a prefab asset (EngineHost.CreatePrefab)
		readonly Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			m_Name = name;
			m_Transform = new Transform { m_GameObject = this };
			components.Add(m_Transform);
			Engine.objects.Add(this);
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";

		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy
		{
			get
			{
				Transform p = m_Transform.parent;
				return activeSelfFlag && !destroyed && (p == null ? !isAsset : p.gameObject.activeInHierarchy);
			}
		}
		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			Engine.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb) { Engine.behaviours.Add(mb); Engine.UpdateState(mb); }
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.destroyed) return t; return default; }
		public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, list);
		}

		// Only active objects receive messages; disabled scripts do.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			if (!Broadcast(this, methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			if (!go.activeInHierarchy) return false;
			bool got = go.Deliver(methodName, parameter);
			foreach (Transform child in go.transform.children.ToArray()) got |= Broadcast(child.gameObject, methodName, parameter);
			return got;
		}
		bool Deliver(string methodName, object value)
		{
			bool got = false;
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
			{
				if (mb.destroyed) continue;
				MethodInfo m = Engine.FindMethod(mb.GetType(), methodName, value != null);
				if (m == null) continue;
				got = true;
				Engine.Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			return got;
		}

		/// <summary>
		/// Matches the whole name only; Unity's Find also reads a name containing '/' as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.m_Name == name && g.activeInHierarchy);
		/// <summary>
		/// A tag no object uses, defined or not, gives an empty array here; Unity throws a
		/// UnityException for a tag not defined in its tag manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}
}
